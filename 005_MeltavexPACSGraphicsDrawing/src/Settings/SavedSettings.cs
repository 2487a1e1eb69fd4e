/*
 * Serializable holder for a list of LayoutProperties. The list starts empty, though the setter can
 * replace it with anything, null included.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace Meltavex.PACS.Graphics.Drawing.Settings
{
    [Serializable]
    public class SavedSettings
    {
        private List<LayoutProperties> _layoutProperties = new List<LayoutProperties>();
        public List<LayoutProperties> LayoutProperties
        {
            get { return _layoutProperties; }
            set { _layoutProperties = value; }
        }
    }
}
