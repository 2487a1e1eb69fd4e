/*
 * Pairs the command item being dragged with the item it was dropped on; the parameterless
 * constructor leaves both null.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    public class DragDropModel    
    {

        public OrbitalMenuCommandItem DraggedCommandItem { get; set; }
        public OrbitalMenuCommandItem DroppedCommandItem { get; set; }

        public DragDropModel()
        {
        }

        public DragDropModel(OrbitalMenuCommandItem dragged, OrbitalMenuCommandItem dropped)
        {
            DraggedCommandItem = dragged;
            DroppedCommandItem = dropped;   
        }
    }


}
