using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIODs
{
    /// <summary>
    /// NRSOPCommonModuleIOD
    /// </summary>
    [Serializable()]
    public sealed class NRSOPCommonModuleIOD : SOPCommonModuleIOD
    {

        #region " Constructors "

        /// <summary>
        /// Create a new sop with it's own Element List.
        /// </summary>
        public NRSOPCommonModuleIOD( )
        {

        }


        /// <summary>
        /// Construct a NRSOPCommonModuleIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>

		public NRSOPCommonModuleIOD( ElementList elist ) : base( elist )
		{ }


        #endregion

        #region " Public Class Level Interfaces"

        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasMeltavexFileVersion
        {
            get
            {
                // A true result means the element is present; the getter below cannot tell a
                // missing element apart from a stored value.
                return BaseElementList.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION );
            }
        }

        /// <summary>
        /// Gets and Sets MeltavexFileVersion
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION, VR.US )]
        public int MeltavexFileVersion
        {
            get
            {
                return GetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION );
            }
            set
            {
                // The setter writes only on a change, so assigning the current version again
                // leaves the list untouched.
                if ( value != MeltavexFileVersion )
                {
                    this.SetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION, value );
                }
            }
        }


        /// <summary>
        /// Gets if MeltavexOriginalSOPInstanceUID exists
        /// </summary>
        public bool HasMeltavexOriginalSOPInstanceUID
        {
            get
            {
                // The original UID and the key image original UID share one private tag, so this
                // returns the same result as HasMeltavexKeyImageOriginalSOPInstanceUID.
                return this.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID );
            }
        }

        /// <summary>
        /// Gets and Sets MeltavexOriginalSOPInstanceUID
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID, VR.PN )]
        public Uid MeltavexOriginalSOPInstanceUID
        {
            get
            {
                // check for MeltavexOriginalSOPInstanceUID
                if ( this.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID ) && ( !MeltavexKeyImageFlag ) )
                {
                    return GetUid( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID );
                }
                // else return SOPInstanceUID if nothing else found
                return SOPInstanceUID;
            }
            set
            {
                // For a key image, writes are dropped silently so that
                // MeltavexKeyImageOriginalSOPInstanceUID keeps ownership of the shared tag.
                if ( MeltavexKeyImageFlag )
                {
                    // Do not change the orininal UID of a key image
                    return;
                }
                // The comparison uses the getter, which falls back to SOPInstanceUID; so assigning
                // a value equal to SOPInstanceUID when no element exists writes nothing.
                if ( value != MeltavexOriginalSOPInstanceUID )
                {
                    SetUid( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID, value );
                }
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasMeltavexKeyImageOriginalSOPInstanceUID
        {
            get
            {
                // The tag tested here is the same MeltavexOriginalSOPInstanceUID tag; it is read
                // as a key image original only when MeltavexKeyImageFlag is set.
                return this.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID );
            }
        }

        /// <summary>
        /// Gets or Sets MeltavexKeyImageOriginalSOPInstanceUID
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID, VR.UI )]
        public Uid MeltavexKeyImageOriginalSOPInstanceUID
        {
            get
            {
                // This returns null for any image that is not a key image, even when the shared
                // tag holds a value.
                if ( MeltavexKeyImageFlag && this.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID ) )
                {
                    return GetUid( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID );
                }
                return null;
            }
            set
            {
                // For an image that is not a key image, writes are dropped silently, which mirrors
                // the guard in the MeltavexOriginalSOPInstanceUID setter.
                if ( !MeltavexKeyImageFlag )
                {
                    // Do nothing if not a key image
                    return;
                }
                // For a key image the comparison getter returns SOPInstanceUID, so a value equal
                // to SOPInstanceUID is not written.
                if ( value != MeltavexOriginalSOPInstanceUID )
                {
                    SetUid( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID, value );
                }
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasMeltavexKeyImageFlag
        {
            get
            {
                return this.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_KEY_IMAGE_FLAG );
            }
        }

        
        /// <summary>
        /// Gets or Sets MeltavexKeyImageFlag
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_KEY_IMAGE_FLAG, VR.IS )]
        public bool MeltavexKeyImageFlag
        {
            get
            {
                // Only a stored integer of exactly 1 reads as true; a missing element, 0, or any
                // other number reads as false.
                return ( HasMeltavexKeyImageFlag && ( GetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_KEY_IMAGE_FLAG ) == 1 ) );
            }
            set
            {
                if ( value != MeltavexKeyImageFlag )
                {
                    // Stored as 1 or 0. Setting false on an image with no flag writes nothing,
                    // because the getter already returns false, so no element is created.
                    SetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_KEY_IMAGE_FLAG, value ? 1 : 0 );
                }
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasTeachingFileFlag
        {
            get
            {
                return this.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_TEACHING_FILE_FLAG );
            }
        }


        /// <summary>
        /// Gets or Sets TeachingFileFlag
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_TEACHING_FILE_FLAG, VR.IS )]
        public bool TeachingFileFlag
        {
            get
            {
                // Only a stored 1 counts as true; a missing element or any other value counts as
                // false.
                return ( HasTeachingFileFlag && ( GetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_TEACHING_FILE_FLAG ) == 1 ) );
            }
            set
            {
                if ( value != TeachingFileFlag )
                {
                    // Stored as 1 or 0; setting false while the element is absent creates no
                    // element.
                    SetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_TEACHING_FILE_FLAG, value ? 1 : 0 );
                }
            }
        }


        /// <summary>
        /// Gets if this element exists
        /// </summary>
        public bool HasStudyOfInterestFlag
        {
            get
            {
                return this.Exists( (VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_STUDY_OF_INTEREST_DEPRECATED );
            }
        }


        /// <summary>
        /// Gets or Sets StudyOfInterestFlag
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_STUDY_OF_INTEREST_DEPRECATED, VR.IS )]
        public bool StudyOfInterestFlag
        {
            get
            {
                // Only a stored 1 counts as true; a missing element or any other value counts as
                // false.
                return ( HasStudyOfInterestFlag && ( GetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_STUDY_OF_INTEREST_DEPRECATED ) == 1 ) );
            }
            set
            {
                if ( value != StudyOfInterestFlag )
                {
                    // Stored as 1 or 0; setting false while the element is absent creates no
                    // element.
                    SetInteger( (VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_STUDY_OF_INTEREST_DEPRECATED, value ? 1 : 0 );
                }
            }
        }

        #endregion

    }
}
