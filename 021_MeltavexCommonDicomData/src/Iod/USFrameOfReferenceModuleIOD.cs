namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// The US Frame of reference data.
    /// </summary>
    /// <remarks>
    /// US Image Module Attributes pg701
    /// </remarks>
    public sealed class USFrameOfReferenceModuleIOD : IODLegacy
    {
        /// <summary>
        /// Initialize a new instance of the USFrameOfReferenceModuleIOD class.
        /// </summary>
        public USFrameOfReferenceModuleIOD() : base()
        {
        }

        /// <summary>
        /// Initialize a new instance of the USFrameOfReferenceModuleIOD class specifying
        /// an element list for this module.
        /// </summary>
        /// <param name="el">the element list containing the data for US Frame of reference.</param>
        public USFrameOfReferenceModuleIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Get or put the Region's minimum x0 value.
        /// </summary>
        public long RegionLocationMinX0
        {
            // The getter reads an unsigned long and returns it as a long, so every 32-bit unsigned
            // value fits without wrapping to a negative.
            get { return GetULong(VrDictionary.Tags.RegionLocationMinX0); }
            set { SetULong(VrDictionary.Tags.RegionLocationMinX0, value); }
        }

        /// <summary>
        /// Get or put the Region's minimum y0 value.
        /// </summary>
        public long RegionLocationMinY0
        {
            // Same unsigned read widened to long as the minimum x0; the y0 edge of the region is
            // kept as a separate tag.
            get { return GetULong(VrDictionary.Tags.RegionLocationMinY0); }
            set { SetULong(VrDictionary.Tags.RegionLocationMinY0, value); }
        }

        /// <summary>
        /// Get or put the Region's maximum x1 value.
        /// </summary>
        public long RegionLocationMaxX1
        {
            // Paired with RegionLocationMinX0; nothing here checks that the maximum is not below
            // the minimum.
            get { return GetULong(VrDictionary.Tags.RegionLocationMaxX1); }
            set { SetULong(VrDictionary.Tags.RegionLocationMaxX1, value); }
        }

        /// <summary>
        /// Get or put the Region's maximum y1 value.
        /// </summary>
        public long RegionLocationMaxY1
        {
            // Paired with RegionLocationMinY0; the region's height follows only from both values
            // together, and neither setter enforces an order.
            get { return GetULong(VrDictionary.Tags.RegionLocationMaxY1); }
            set { SetULong(VrDictionary.Tags.RegionLocationMaxY1, value); }
        }

        /// <summary>
        /// Get or put the physical units for the X axis.
        /// </summary>
        public int PhysicalUnitsXDirection
        {
            // The value is stored as an unsigned short, so only 0 to 65535 can be kept even though
            // the property is an int.
            get { return GetUShort(VrDictionary.Tags.PhysicalUnitsXDirection); }
            set { SetUShort(VrDictionary.Tags.PhysicalUnitsXDirection, value); }
        }

        /// <summary>
        /// Get or put the physical units for the Y axis.
        /// </summary>
        public int PhysicalUnitsYDirection
        {
            // Stored as an unsigned short like the X units; the two axes may carry different unit
            // codes.
            get { return GetUShort(VrDictionary.Tags.PhysicalUnitsYDirection); }
            set { SetUShort(VrDictionary.Tags.PhysicalUnitsYDirection, value); }
        }

        /// <summary>
        /// Get or put the physical delta in the X direction.
        /// </summary>
        public double PhysicalDeltaX
        {
            // PhysicalDeltaX is the size of one pixel in the X units, so a distance is pixels
            // times delta; 40 pixels at 0.05 gives 2.0.
            get { return GetDouble(VrDictionary.Tags.PhysicalDeltaX); }
            set { SetDouble(VrDictionary.Tags.PhysicalDeltaX, value); }
        }

        /// <summary>
        /// Get or put the physical delta in the Y direction.
        /// </summary>
        public double PhysicalDeltaY
        {
            // Y pixel size in the Y units; with a delta of 0.02, a run of 150 pixels spans 3.0.
            get { return GetDouble(VrDictionary.Tags.PhysicalDeltaY); }
            set { SetDouble(VrDictionary.Tags.PhysicalDeltaY, value); }
        }

        /// <summary>
        /// Get or put the reference pixel's physical position along the X axis.
        /// </summary>
        /// <remarks>
        /// Common use: (0,0) is the tip of the top transducer in the image.
        /// When directly measuring from the physical location, use the Reference Pixel X0 and
        /// Reference Pixel Y0. Indirect measurements (angles), the Reference Pixel Physical
        /// value X and Reference Pixel Physical value Y. for example, the angle between the
        /// probe tip and a point.
        /// </remarks>
        public int ReferencePixelX0
        {
            // Signed, unlike the region bounds, so the reference pixel may lie left of the image
            // origin or outside the region.
            get { return GetSignedLong(VrDictionary.Tags.ReferencePixelX0); }
            set { SetSignedLong(VrDictionary.Tags.ReferencePixelX0, value); }
        }

        /// <summary>
        /// Get or put the reference pixel's physical position along the Y axis.
        /// </summary>
        /// <remarks>
        /// Common use: (0,0) is the tip of the top transducer in the image.
        /// </remarks>
        public int ReferencePixelY0
        {
            // Signed like X0; a negative value places the reference above the first row.
            get { return GetSignedLong(VrDictionary.Tags.ReferencePixelY0); }
            set { SetSignedLong(VrDictionary.Tags.ReferencePixelY0, value); }
        }

        /// <summary>
        /// Get or put the reference pixel's physical position along the X axis.
        /// </summary>
        /// <remarks>
        /// Common use: (0,0) is the tip of the top transducer in the image.
        /// When directly measuring from the physical location, use the Reference Pixel X0 and
        /// Reference Pixel Y0. Indirect measurements (angles), the Reference Pixel Physical
        /// value X and Reference Pixel Physical value Y. for example, the angle between the
        /// probe tip and a point.
        /// </remarks>
        public double ReferencePixelPhysicalValueX
        {
            // Physical value assigned to the reference pixel; a pixel at x gives
            // ReferencePixelPhysicalValueX plus (x minus ReferencePixelX0) times PhysicalDeltaX.
            get { return GetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueX); }
            set { SetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueX, value); }
        }

        /// <summary>
        /// Get or put the reference pixel's physical position along the Y axis.
        /// </summary>
        /// <remarks>
        /// Common use: (0,0) is the tip of the top transducer in the image.
        /// </remarks>
        public double ReferencePixelPhysicalValueY
        {
            // Same mapping on the Y axis: value at row y is this plus (y minus ReferencePixelY0)
            // times PhysicalDeltaY.
            get { return GetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueY); }
            set { SetDouble(VrDictionary.Tags.ReferencePixelPhysicalValueY, value); }
        }
    }
}
