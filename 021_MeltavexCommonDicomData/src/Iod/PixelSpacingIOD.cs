using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Pixel Spacing Information Object Description
    /// </summary>
    public class PixelSpacingIOD : IDisposable
    {
        #region Fields
        /// <summary>
        /// The underlying encapsulated Element
        /// </summary>
        private Element elem;
        /// <summary>
        /// Track Ownership
        /// </summary>
        private bool owned = false;
        #endregion // Fields

        #region Properties
        /// <summary>
        /// Element from which the macro was derived
        /// </summary>
        /// <value>Element</value>
        public Element BaseElement
        {
            get
            {
                return this.elem;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Only PixelSpacing is accepted here, while the constructor also accepts the other
                // spacing tags.
                if (value.Tag != VrDictionary.Tags.PixelSpacing)
                    throw new ApplicationException("Invalid Element for Pixel Spacing");
                // Ownership is left unchanged, and the previous element is not released.
                this.elem = value;
            }
        }
        /// <summary>
        /// True if this macro owns the underlying element such
        /// that when this macro is disposed the underlying element
        /// will also be disposed.
        /// </summary>
        /// <value>bool</value>
        public bool Owned
        {
            get
            {
                return this.owned;
            }
            set
            {
                this.owned = value;
            }
        }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// Construct a Pixel Spacing macro for an existing Element
        /// </summary>
        /// <param name="e">Element which holds Pixel Spacing</param>
        public PixelSpacingIOD(Element e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            // All of these tags are read through the same two-value layout: row spacing first,
            // then column spacing.
            if (e.Tag != VrDictionary.Tags.PixelSpacing
                && e.Tag != VrDictionary.Tags.ImagerPixelSpacing
                && e.Tag != VrDictionary.Tags.NominalScannedPixelSpacing
                && e.Tag != VrDictionary.Tags.ImagePlanePixelSpacing
                && e.Tag != VrDictionary.Tags.CompensatorPixelSpacing
                && e.Tag != VrDictionary.Tags.DetectorElementSpacing
                && e.Tag != VrDictionary.Tags.PresentationPixelSpacing
                && e.Tag != VrDictionary.Tags.PrinterPixelSpacing
                && e.Tag != VrDictionary.Tags.ObjectPixelSpacingInCenterOfBeam
                )
                throw new ApplicationException("Invalid element for Pixel Spacing");
            // Not owned by default, so Dispose leaves the caller's element alone.
            this.elem = e;
        }

        #endregion // Constructors

        #region Property Wrappers
        /// <summary>
        /// Vertical Spacing of the Pixels in mm
        /// </summary>
        /// <value>decimal</value>
        public decimal RowSpacing
        {
            get
            {
                // A missing value reads as zero rather than throwing.
                if (this.elem.VM == 0)
                    return decimal.Zero;
                string s = this.elem.GetValue(0) as string;
                // Parsed with the invariant culture, so "0.5" reads as 0.5 whatever the thread
                // culture. An empty first value reads as zero.
                if (s.Length > 0)
                    return decimal.Parse(s, System.Globalization.NumberStyles.Any,
                        System.Globalization.NumberFormatInfo.InvariantInfo);
                else
                    return decimal.Zero;
            }
            set
            {
                // Overwrites value 0 when it exists, otherwise appends it as the first value.
                if (this.elem.VM > 0)
                    this.elem.SetValue(0, value.ToString());
                else
                    this.elem.Add(value.ToString());
            }
        }
        /// <summary>
        /// Horizontal Spacing of the Pixels in mm
        /// </summary>
        /// <value>decimal</value>
        public decimal ColumnSpacing
        {
            get
            {
                // Both values are needed: with only a row spacing stored, the column spacing reads
                // as zero.
                if (this.elem.VM < 2)
                    return decimal.Zero;
                string s = this.elem.GetValue(1) as string;
                if (s.Length > 0)
                    return decimal.Parse(s, System.Globalization.NumberStyles.Any,
                        System.Globalization.NumberFormatInfo.InvariantInfo);
                else
                    return decimal.Zero;
            }
            set
            {
                // Overwrites value 1 when two values exist, otherwise appends.
                if (this.elem.VM > 1)
                    this.elem.SetValue(1, value.ToString());
                else
                    this.elem.Add(value.ToString());
            }
        }
        #endregion // Property Wrappers

        #region IDisposable Members
        /// <summary>
        /// Dispose of the PixelSpacingIOD instance.
        /// Note:  Do not call Dispose() if the BaseElement
        /// is going to be used for later accesses.
        /// </summary>
        public void Dispose()
        {
            // Releases the element only when Owned was set to true.
            if (this.owned)
                this.elem.Dispose();
        }
        #endregion
    } // End PixelSpacingIOD class
}
