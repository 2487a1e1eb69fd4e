/*
 * Pairs a name and an Active flag with an Execute action that is assigned after construction.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class AnnotationCommand
    {
        public string Name { get; set; }
        public bool Active { get; set; }
        
		public System.Action Execute { get; set; }

        public AnnotationCommand(string name)
        {
            Name = name;
        }
    }
}
