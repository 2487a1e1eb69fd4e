using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIODs
{
    /// <summary>
    /// NRGeneralStudyModuleIOD
    /// </summary>
    [Serializable()]
    public sealed class NRGeneralStudyModuleIOD : GeneralStudyModuleIOD
    {

        #region " Constructors "

        /// <summary>
        /// Create a new sop with it's own Element List.
        /// </summary>
        public NRGeneralStudyModuleIOD( )
        {

        }


        /// <summary>
        /// Construct a NRGeneralStudyModuleIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>

		public NRGeneralStudyModuleIOD( ElementList elist ) : base( elist )
		{ }


        #endregion

        #region " Public Class Level Interfaces"

        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasSiteCode
        {
            get
            {
                // A true result means the element is present, even if it holds an empty string.
                return BaseElementList.Exists( (VrDictionary.Tags)MeltavexVRDictionary.Tags.MeltavexSiteCode );
            }
        }

        /// <summary>
        /// Gets and Sets SiteCode
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)MeltavexVRDictionary.Tags.MeltavexSiteCode, VR.LO )]
        public string SiteCode
        {
            get
            {
                return GetString( (VrDictionary.Tags)MeltavexVRDictionary.Tags.MeltavexSiteCode );
            }
            set
            {
                // The setter writes only when the value differs from the current one, so assigning
                // the same site code again leaves the element list untouched.
                if ( value != SiteCode )
                {
                    SetString( (VrDictionary.Tags)MeltavexVRDictionary.Tags.MeltavexSiteCode, VR.LO, value );
                }
            }
        }

        #endregion
    }
}
