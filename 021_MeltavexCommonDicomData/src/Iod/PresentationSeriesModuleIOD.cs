using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Presentation Series Module
    /// </summary>
    public sealed class PresentationSeriesModuleIOD : IODLegacy
    {
        #region Constructors
        /// <summary>
        /// Construct a Presentation Series Module 
        /// </summary>
        public PresentationSeriesModuleIOD()
        {
        }

        /// <summary>
        /// Construct a Presentation Series Module 
        /// </summary>
        /// <param name="el">Element List</param>
        public PresentationSeriesModuleIOD(ElementList el)
            : base(el)
        {
        }
        #endregion // Constructors

        #region Public Properties
        /// <summary>
        /// Modality.
        /// </summary>
        /// <value>string</value>
        public string Modality
        {
            get
            {
                return GetString(VrDictionary.Tags.Modality);
            }
            set
            {
                // Null is rejected, so the modality cannot be cleared through this setter.
                if (value == null)
                    throw new ArgumentNullException("value");
                // CS, so the modality is a short upper-case code.
                SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }
        #endregion
    }
}
