/*
 * Represents a named volume of interest as a set of 3D integer points and answers membership
 * queries against either those points or a separately held transformed copy. The transformed copy
 * is excluded from XML serialization, and its getter creates an empty set on first access.
 * CloseTransformedPoints rebuilds the transformed copy by converting it to a BitStream over the
 * grid's pixel region and back.
 */
using System;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
    [Serializable]
    public class VoiMap
    {
        string _name = string.Empty;
        BitStreamSystem _points;
        BitStreamSystem _transformedPoints;

        /// <summary>
        /// XmlIgnore keeps transformed points out of the serialized form, so they must be rebuilt
        /// after loading.
        /// </summary>
        [XmlIgnore]
        public BitStreamSystem TransformedPoints
        {
            get
            {
                if (_transformedPoints == null)
                    _transformedPoints = new BitStreamSystem();

                return _transformedPoints;
            }
            set
            {
                _transformedPoints = value;
            }
        }

        /// <summary>
        /// The parameterless constructor also serves XML deserialization, starting with an empty
        /// point set.
        /// </summary>
        public VoiMap()
        {
            _points = new BitStreamSystem();
        }

        /// <summary>
        /// Points are stored as given, with no null check, so ContainsPoint fails if null is
        /// passed.
        /// </summary>
        public VoiMap(string name, BitStreamSystem points)
        {
            _name = name;
            _points = points;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public HighlightColor Color { get; set; }

        public BitStreamSystem Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }

        public bool ContainsPoint(Vector3s pt)
        {
            return _points[pt];
        }

        /// <summary>
        /// Returns false without allocating when no transformed set exists, unlike the
        /// TransformedPoints getter, which would create an empty one.
        /// </summary>
        public bool ContainsPointTransformed(Vector3s pt)
        {
            if (_transformedPoints != null)
                return _transformedPoints[pt];
            return false;
        }

        /// <summary>
        /// Replaces the field with a new instance, so a reference obtained earlier from
        /// TransformedPoints keeps the unprocessed points. Nothing happens if no transformed set
        /// exists.
        /// </summary>
        public void CloseTransformedPoints(Image3DGrid i3dGrid)
        {
            if (_transformedPoints != null)
            {
                BitStream bs = _transformedPoints.ConvertToBitStream((Region3i)i3dGrid.PixelRegion);
                bs.Close(1);
                _transformedPoints = BitStreamSystem.ConvertFromBitStream(bs);
            }
        }
    }
}
