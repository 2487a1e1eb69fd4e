/*
 * Wraps an image center point coordinates sequence element and exposes its X, Y and Z offsets in
 * the slide coordinate system as decimal properties. Each offset maps to its own tag and is read
 * and written through the base's GetDecimal and SetDecimal helpers.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;

	/// <summary>
	/// Summary description for ImageCenterPointCoordinatesSequenceIOD.
	/// </summary>
    public sealed class ImageCenterPointCoordinatesSequenceIOD : SQIOD
	{
        public ImageCenterPointCoordinatesSequenceIOD()
            : base(VrDictionary.Tags.ImageCenterPointCoordinatesSequence)
		{}

        /// <summary>
        /// Hands e to the base, then rejects a null element with ArgumentNullException and an
        /// element under any other tag with ApplicationException.
        /// </summary>
        public ImageCenterPointCoordinatesSequenceIOD(Element e)
            : base(e)
		{
			if (e==null)
			{
                throw new ArgumentNullException("e");
			}
			if (e.Tag!=VrDictionary.Tags.ImageCenterPointCoordinatesSequence)
			{
				throw new ApplicationException("Invalid parent sequence element for IMAGE_CENTER_POINT_COORDINATES_SEQUENCE");
			}

			

		}

        /// <summary>
        /// type 1
        /// </summary>
        public decimal XOffsetInSlideCoordinateSystem
        {
            get
            {
                // Decimal keeps decimal digits exact, so a value such as 0.1 is not rounded the
                // way a binary double would be.
                return GetDecimal(VrDictionary.Tags.XOffsetInSlideCoordinateSystem);
            }

            set
            {
                SetDecimal(VrDictionary.Tags.XOffsetInSlideCoordinateSystem, value);
            }
        }

        /// <summary>
        /// type 1
        /// </summary>
        public decimal YOffsetInSlideCoordinateSystem
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.YOffsetInSlideCoordinateSystem);
            }

            set
            {
                SetDecimal(VrDictionary.Tags.YOffsetInSlideCoordinateSystem, value);
            }
        }

        /// <summary>
        /// type 1
        /// </summary>
        public decimal ZOffsetInSlideCoordinateSystem
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.ZOffsetInSlideCoordinateSystem);
            }

            set
            {
                SetDecimal(VrDictionary.Tags.ZOffsetInSlideCoordinateSystem, value);
            }
        }

	}

}
