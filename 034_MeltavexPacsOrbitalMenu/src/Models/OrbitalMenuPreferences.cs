/*
 * Holds an integer mode and the list of orbital menu categories.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    using System.Collections.Generic;

    public class OrbitalMenuPreferences
    {
        #region Public Fields
        public int Mode;
        public List<OrbitalMenuCategory> OrbitalMenuCategories;
        #endregion
    }
}
