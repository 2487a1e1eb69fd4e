using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
    [Serializable]
    public class VoiMapResource
    {
        List<VoiMap> _maps;

        // we want to implement an "on the fly" method of setting the color of
        // the voi maps. and for this to work we assume that any non-null color 
        // setting of the voiMapResource is the one we want to use.
        bool _colorSet = false;

        public VoiMapResource()
        {
            _maps = new List<VoiMap>();
        }

        public HighlightColor Color { get; set; }

        /// <summary>
        /// The first read pushes this resource's Color to every map, and only once. Later Color
        /// changes, or a list assigned through the setter afterwards, are not recoloured.
        /// </summary>
        public List<VoiMap> Maps
        {
            get
            {
                if (_colorSet == false)
                {
                    _colorSet = true;
                    // color not set - set it now for all children
                    foreach (VoiMap map in _maps)
                    {
                        map.Color = Color;
                    }
                }
                return _maps;
            }
            set
            {
                _maps = value;
            }
        }

        /// <summary>
        /// Colours the map immediately, so maps added after the first Maps read still match.
        /// </summary>
        public void Add(VoiMap map)
        {
            map.Color = this.Color;
            _maps.Add(map);
        }
    }
}
