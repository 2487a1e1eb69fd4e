using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Pixel Aspect Ratio
    /// </summary>
    public sealed class PixelAspectRatioIOD : IDisposable
    {
        #region Fields
        /// <summary>
        /// The underlying encapsulated Element
        /// </summary>
        private Element elem;
        /// <summary>
        /// Track Ownership
        /// </summary>
        private bool deleteme = false;
        /// <summary>
        /// Mantissa of Verticle Spacing of the Pixel
        /// </summary>
        private decimal verticleSize = decimal.One;
        /// <summary>
        /// Mantissa of Horizontal Spacing of the Pixel
        /// </summary>
        private decimal horizontalSize = decimal.One;
        #endregion // Fields

        #region Constructors
        /// <summary>
        /// Construct Pixel Spacing Macro
        /// </summary>
        public PixelAspectRatioIOD()
        {
            // This instance creates the element, so it owns it and Dispose releases it. The
            // default ratio is 1:1.
            this.deleteme = true;
            this.elem = new Element(VrDictionary.Tags.PixelAspectRatio, VR.IS);
            this.elem.Add("1");
            this.elem.Add("1");
        }

        /// <summary>
        /// Construct Pixel Spacing Macro
        /// </summary>
        /// <param name="verticle">Verticle Dimension</param>
        /// <param name="horizontal">Horizontal Dimension</param>
        public PixelAspectRatioIOD(decimal verticle, decimal horizontal)
        {
            // Vertical is stored as value 0 and horizontal as value 1. The element is owned, so
            // Dispose releases it.
            this.deleteme = true;
            this.elem = new Element(VrDictionary.Tags.PixelAspectRatio, VR.IS);
            this.elem.Add(verticle.ToString());
            this.elem.Add(horizontal.ToString());
        }

        /// <summary>
        /// Construct a Pixel Spacing macro for an existing Element
        /// </summary>
        /// <param name="e">Element which holds Pixel Spacing</param>
        public PixelAspectRatioIOD(Element e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            // Wraps the caller's element without taking ownership. Owned stays false unless set.
            this.elem = e;
            if (e.Tag != VrDictionary.Tags.PixelAspectRatio)
                throw new ApplicationException("Invalid Pixel Aspect Ration assignment");
            // An empty element is filled with 1 and 1, a 1:1 ratio. This writes into the caller's
            // element.
            if (e.VM == 0)
            {
                e.Add("1");
                e.Add("1");
            }
            // A single value is repeated, so "2" becomes "2" and "2", again a 1:1 ratio.
            if (e.VM == 1)
            {
                e.Add(this.elem.GetValue(0));
            }
            // After padding, any count other than two, such as three values, throws.
            if (e.VM != 2)
                throw new ApplicationException("Invalid VM for Pixel Aspect Ration");
            object o = e.GetValue(0);
            string temp = o as string;
            // Float style accepts surrounding white space, a sign, a decimal point and an exponent
            // such as "1E0". Thousands separators are not accepted, and the current culture
            // decides the decimal point.
            this.verticleSize = decimal.Parse(temp, System.Globalization.NumberStyles.Float);
            o = e.GetValue(1);
            temp = o as string;
            this.horizontalSize = decimal.Parse(temp, System.Globalization.NumberStyles.Float);
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Verticle Spacing of the Pixels
        /// </summary>
        /// <value>decimal</value>
        public decimal VerticleSize
        {
            get
            {
                return this.verticleSize;
            }
            set
            {
                // The cached field and element value 0 are updated together, so the getter and the
                // element agree.
                this.verticleSize = value;
                this.elem.SetValue(0, value.ToString());
            }
        }
        /// <summary>
        /// Horizontal Spacing of the Pixels
        /// </summary>
        /// <value>decimal</value>
        public decimal HorizontalSize
        {
            get
            {
                return this.horizontalSize;
            }
            set
            {
                // Same pairing as VerticleSize, for element value 1.
                this.horizontalSize = value;
                this.elem.SetValue(1, value.ToString());
            }
        }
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
                // An owned element is released before it is replaced. The new element is never
                // owned, so Dispose will not release it.
                if (this.deleteme)
                    this.elem.Dispose();
                this.deleteme = false;
                this.elem = value;
                if (this.elem.Tag != VrDictionary.Tags.PixelAspectRatio)
                    throw new ApplicationException("Invalid Pixel Aspect Ration assignment");
                // An empty element is taken as is. The cached sizes keep their previous values.
                if (this.elem.VM == 0)
                    return;
                if (this.elem.VM != 2)
                    throw new ApplicationException("Invalid VM for Pixel Aspect Ration");
                object o = this.elem.GetValue(0);
                string temp = o as string;
                this.verticleSize = decimal.Parse(temp, System.Globalization.NumberStyles.Float);
                o = this.elem.GetValue(1);
                temp = o as string;
                this.horizontalSize = decimal.Parse(temp, System.Globalization.NumberStyles.Float);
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
                return this.deleteme;
            }
            set
            {
                // Setting true makes Dispose release the current element. Set it only when nothing
                // else will use that element.
                this.deleteme = value;
            }
        }
        #endregion // Properties

        #region IDisposable Members
        /// <summary>
        /// Dispose of the PixelAspectRatioIOD instance.
        /// Note:  Do not call Dispose() if the BaseElement
        /// is going to be used for later accesses.
        /// </summary>
        public void Dispose()
        {
            // Releases the element only when this instance owns it.
            if (this.deleteme)
                this.elem.Dispose();
        }
        #endregion
    } // End Pixel Aspect Ration Macro
}
