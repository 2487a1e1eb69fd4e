using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIODs
{
    /// <summary>
    /// NRGeneralSeriesModuleIOD
    /// </summary>
    [Serializable()]
    public sealed class NRGeneralSeriesModuleIOD : GeneralSeriesModuleIOD
    {

        #region " Constructors "

        /// <summary>
        /// Create a new sop with it's own Element List.
        /// </summary>
        public NRGeneralSeriesModuleIOD( )
        {

        }


        /// <summary>
        /// Construct a NRGeneralSeriesModuleIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>
		public NRGeneralSeriesModuleIOD( ElementList elist ) : base( elist )
		{ }


        #endregion

        #region " Public Class Level Interfaces"

        /// <summary>
        /// Gets if element iod exists
        /// </summary>
        public bool HasMeltavexOriginalSeriesUID
        {
            get
            {
                // The private tag is cast to the standard tag enum so the shared element list can
                // look it up; this only tests presence and never reads the value.
                return BaseElementList.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID );
            }
        }

        /// <summary>
        /// Gets and Sets the original series UID.
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID, VR.UI )]
        public Uid NovardOriginalSeriesUID
        {
            get
            {
                // Read this only after checking HasMeltavexOriginalSeriesUID, since what GetUid
                // returns for an absent element is decided by the base class.
                return GetUid( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID );
            }
            set
            {
                // The value is written as given, with no equality check and no null check in this
                // setter.
                SetUid( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID, value );
            }
        }

        #endregion
    }
}
