/*
 * Holds what a right-click needs: the GenericButton clicked, an untyped parent object and the
 * click location as a Point.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    #region Usings

    using System.Windows;

    using Meltavex.Pacs.OrbitalMenu.DrawElements;
    using Meltavex.Pacs.OrbitalMenu.Helpers;
    #endregion

    public class RightClickData
    {
        #region Public Properties

      
        public GenericButton Button { get; set; }
       
        public object Parent { get; set; }

       
        public Point Location { get; set; }
        #endregion
    }
}
