/*
 * Placeholder for unrecognised annotations: keeps raw XML, reports a fixed name and always asks to
 * be saved.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class UnknownModel : DummyModel
    {
        public string XML { get; set; }

        public override string Name
        {
            get { return "Unrecognized Annotation"; }
        }

        public override bool ShouldSave
        {
            get { return true; }
        }
    }
}
