/*
 * Query/retrieve identifier at PATIENT level. The blank constructor fills in a template with the
 * level and empty patient keys, while the list constructor wraps existing elements. The properties
 * expose a patient-module view and the three patient-related counts as integers.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    public sealed class PatientIOD : QueryRetrieveIOD
    {
        public PatientIOD()
        {
            // The level is set to PATIENT, and the other patient attributes are added with no
            // value, as keys to fill in or to have returned.
            BaseElementList.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, "PATIENT"));
            BaseElementList.Add(new Element(VrDictionary.Tags.PatientsName, VR.PN));
            BaseElementList.Add(new Element(VrDictionary.Tags.PatientId, VR.LO));
            BaseElementList.Add(new Element(VrDictionary.Tags.PatientsBirthDate, VR.DA));
            BaseElementList.Add(new Element(VrDictionary.Tags.PatientsBirthTime, VR.TM));
            BaseElementList.Add(new Element(VrDictionary.Tags.PatientsSex, VR.CS));

            // The list is sorted once after all the additions so that its elements are in tag
            // order.
            BaseElementList.Sort();
        }

        public PatientIOD(ElementList el)
            :base(el)
        {
        }
        
        #region PatientModule
        public PatientModuleIOD PatientModule
        {
            get
            {
                // A new PatientModuleIOD is built over elist on every read; nothing is cached.
                return new PatientModuleIOD(elist);
            }
        }
        #endregion


        #region Patient Related Counts

        public int NumberOfPatientRelatedStudies
        {
            get
            {
                // All three counts are read and written as integers through GetInteger and
                // SetInteger rather than as text.
                return GetInteger(VrDictionary.Tags.NumberOfPatientRelatedStudies);
            }
            set
            {
                SetInteger(VrDictionary.Tags.NumberOfPatientRelatedStudies, value);
            }
        }

        public int NumberOfPatientRelatedSeries
        {
            get
            {
                return GetInteger(VrDictionary.Tags.NumberOfPatientRelatedSeries);
            }
            set
            {
                SetInteger(VrDictionary.Tags.NumberOfPatientRelatedSeries, value);
            }
        }

        public int NumberOfPatientRelatedInstances
        {
            get
            {
                return GetInteger(VrDictionary.Tags.NumberOfPatientRelatedInstances);
            }
            set
            {
                SetInteger(VrDictionary.Tags.NumberOfPatientRelatedInstances, value);
            }
        }

        #endregion

    }

} //Meltavex.Common.DicomCommunications.QueryRetrieve
