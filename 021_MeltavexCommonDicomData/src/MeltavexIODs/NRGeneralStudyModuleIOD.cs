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
                return BaseElementList.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_SITE_CODE );
            }
        }

        /// <summary>
        /// Gets and Sets SiteCode
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_SITE_CODE, VR.LO )]
        public string SiteCode
        {
            get
            {
                return GetString( (VrDictionary.Tags)PrivateDictionary.Tags.NR_SITE_CODE );
            }
            set
            {
                // The setter writes only when the value differs from the current one, so assigning
                // the same site code again leaves the element list untouched.
                if ( value != SiteCode )
                {
                    SetString( (VrDictionary.Tags)PrivateDictionary.Tags.NR_SITE_CODE, VR.LO, value );
                }
            }
        }

        #endregion
    }
}
