/*
 * Adds to PatientModuleIOD accessors for the institution name and for two private elements, a
 * patient group and an original patient name, all read and written through the inherited
 * element-list helpers. The two string setters write only when the value differs from the stored
 * one, and then they raise OnPropertyChanged. The person-name setter stores value.FullName as a PN
 * string with no change check and no notification. The Has properties test whether an element is
 * present without reading it.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.MeltavexIODs
{
    /// <summary>
    /// NRPatientModuleIOD
    /// </summary>
    [Serializable()]
    public sealed class NRPatientModuleIOD : PatientModuleIOD
    {

        #region " Constructors "

        /// <summary>
        /// Create a new sop with it's own Element List.
        /// </summary>
        public NRPatientModuleIOD( )
        {

        }


        /// <summary>
        /// Construct a NRPatientModuleIOD instance with the specified element list.
        /// </summary>
        /// <param name="elist"></param>

		public NRPatientModuleIOD( ElementList elist ) : base( elist )
		{ }


        #endregion

        #region " Public Class Level Interfaces"

        /// <summary>
        /// Gets and Sets the InstitutionName
        /// </summary>
        [VRAttribute( VrDictionary.Tags.InstitutionName, VR.LO )]
        public string InstitutionName
        {
            get
            {
                return GetString( VrDictionary.Tags.InstitutionName );
            }
            set
            {
                // A null institution name is rejected with ArgumentNullException instead of being
                // written. The PatientGroup setter has no such guard and passes null on to
                // SetString.
                if ( value == null )
                {
                    throw new System.ArgumentNullException( "value" );
                }
                // The current value is read back through the getter, and an equal value skips both
                // the write and the change notification.
                if ( value != InstitutionName )
                {
                    SetString( VrDictionary.Tags.InstitutionName, VR.LO, value );
                    // This is raised only after SetString has stored the new value, so a listener
                    // that reads InstitutionName sees the updated text.
                    OnPropertyChanged( "InstitutionName" );
                }
            }
        }

        /// <summary>
        /// Gets if PatientGrouop exists
        /// </summary>
        public bool HasPatientGroup
        {
            get
            {
                // The private tag is cast to uint here, while the accessor below casts the same
                // tag to VrDictionary.Tags. The numeric value is the same either way.
                return BaseElementList.Exists( (uint)PrivateDictionary.Tags.NR_PATIENT_GROUP );
            }
        }

        /// <summary>
        /// Gets and Sets PatientGroup
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_PATIENT_GROUP, VR.LO )]
        public string PatientGroup
        {
            get
            {
                return GetString( (VrDictionary.Tags)PrivateDictionary.Tags.NR_PATIENT_GROUP );
            }
            set
            {
                // This uses the same change test as InstitutionName but has no null guard, so null
                // reaches SetString whenever the stored value differs.
                if ( value != PatientGroup )
                {
                    SetString( (VrDictionary.Tags)PrivateDictionary.Tags.NR_PATIENT_GROUP, VR.LO, value );
                    OnPropertyChanged( "PatientGroup" );
                }
            }
        }

        /// <summary>
        /// Gets if OriginalPatient exists
        /// </summary>
        public bool HasOriginalPatient
        {
            get
            {
                return BaseElementList.Exists( (uint)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME );
            }
        }

        /// <summary>
        /// Gets and Sets the OriginalPatient
        /// </summary>
        [VRAttribute( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME, VR.PN )]
        public PersonName OriginalPatient
        {
            get
            {
                return GetPersonName( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME );
            }
            set
            {
                if ( value == null )
                {
                    throw new System.ArgumentNullException( "value" );
                }
                // Only FullName is stored, as a PN string. There is no comparison or
                // OnPropertyChanged here, so every assignment writes, even when the value is
                // unchanged.
                SetString( (VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME, VR.PN, value.FullName );
            }
        }

        #endregion

    }
}
