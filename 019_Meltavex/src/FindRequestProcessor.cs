/*
 * Translates a query request into filter strings for a registered callback, and builds a response
 * dataset for one result. ProcessFindRequest reads the query level and takes that element out of
 * the template. It turns each remaining non-sequence element that has a value into a
 * FilterAttribute, then puts the level back. It hands the filters to the callback through
 * FindEventArgs and returns the callback's responses. BuildResponseDataset copies the requested
 * fields of one response into a new element list, adds empty elements for the other requested
 * tags, and adds two file-set defaults.
 */
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Dicom;
using System;
using System.Collections;

internal class FindRequestProcessor
{
    /// <summary>
    /// Raw tag ids with no named entry, cast to the tag enum. They are used both to test whether an
    /// attribute was requested and as the tag written into the response.
    /// </summary>
    private const VrDictionary.Tags PatientGroupTag = (VrDictionary.Tags)0x00500065;
    private const VrDictionary.Tags SiteCodeTag = (VrDictionary.Tags)0x0005000B;
    private const VrDictionary.Tags LengthToEndTag = (VrDictionary.Tags)0x00080001;

    /// <summary>
    /// When this is null, ProcessFindRequest returns an empty array without reading the template.
    /// </summary>
    private DicomSCPManager.FindEventHandler _callback = null;

    public FindRequestProcessor(DicomSCPManager.FindEventHandler callback)
    {
        _callback = callback;
    }

    /// <summary>
    /// The ref flag starts true. It turns false if any filtered element has a VR this code cannot
    /// convert, or if the callback reports that it did not filter on every attribute.
    /// </summary>
    public DicomFindMoveResponse[] ProcessFindRequest(string calledAE, string callerAE,
                                                      ElementList templateAttributes, ref bool filteredByAllRequestedAttributes)
    {
        DicomFindMoveResponse[] responses;
        if (_callback == null)
            return new DicomFindMoveResponse[] { };

        Level queryLevel;
        string strQL = (string)templateAttributes.Get(VrDictionary.Tags.QueryRetrieveLevel).GetValue(0);

        // Enum.Parse is case-sensitive here. It throws if the string is not a Level member name,
        // so the request stops before any filter is built.
        queryLevel = (Level)Enum.Parse(typeof(Level), strQL);

        // The level element is kept so it can be re-added at the end of the loop. Removing it
        // first stops it from becoming a filter.
        Element contextElement = templateAttributes.Get(VrDictionary.Tags.QueryRetrieveLevel);
        templateAttributes.Remove(VrDictionary.Tags.QueryRetrieveLevel);

        filteredByAllRequestedAttributes = true;
        ArrayList filterAttributes = new ArrayList(templateAttributes.Count);
        foreach (Element e in templateAttributes)
        {
            // Elements with no value (VM 0) are only return keys and produce no filter. Sequences
            // are skipped entirely.
            if (e.VM > 0 && e.VR != VR.SQ)
            {
                // Only value 0 is read. For string VRs the default branch splits it on backslash,
                // so one value listing several entries gives several filter strings.
                object val = e.GetValue(0); // get value 0 out of e
                string[] strarray = null;
                bool range = false;
                switch (e.VR)
                {
                    case VR.SL:
                        strarray = new string[1];
                        strarray[0] = ((int)val).ToString();
                        break;
                    case VR.UL:
                        strarray = new string[1];
                        strarray[0] = ((uint)val).ToString();
                        break;
                    case VR.SS:
                        strarray = new string[1];
                        strarray[0] = ((short)val).ToString();
                        break;
                    case VR.US:
                        strarray = new string[1];
                        strarray[0] = ((ushort)val).ToString();
                        break;
                    case VR.FL:
                    case VR.FD:
                        strarray = new string[1];
                        strarray[0] = ((float)val).ToString();
                        break;
                    // A date such as 20240101-20240131 splits into two parts, and range becomes
                    // true. Each part of at least 8 characters is cut into year (4), month (2) and
                    // day (2) and reformatted. A single date with no dash gives one part and range
                    // stays false.
                    case VR.DA:
                        strarray = ((string)val).Split('-');
                        for (int i = 0; i < strarray.Length; i++)
                        {
                            if (strarray[i].Length >= 8)
                            {
                                string year = strarray[i].Substring(0, 4);
                                string month = strarray[i].Substring(4, 2);
                                string day = strarray[i].Substring(6, 2);
                                strarray[i] = String.Format(Strings.QueryProcessorDateFormatDashes, year, month, day);
                            }
                            else
                            {
                                // An empty or short side becomes an open bound. "-20240131" gives
                                // DateTime.MinValue (year 1, month 1, day 1) at index 0.
                                // "20240101-" gives DateTime.MaxValue (9999-12-31) at index 1.
                                DateTime dt = (i == 0) ? DateTime.MinValue : DateTime.MaxValue;
                                strarray[i] = String.Format(Strings.QueryProcessorDateFormatDashes, dt.Year, dt.Month, dt.Day);
                            }
                        }
                        range = (strarray.Length > 1);
                        break;
                    // Times follow the date rules. Only the first six characters (hours, minutes,
                    // seconds) are kept, so fractional seconds are dropped.
                    case VR.TM:
                        strarray = ((string)val).Split('-');
                        for (int i = 0; i < strarray.Length; i++)
                        {
                            if (strarray[i].Length >= 6)
                            {
                                strarray[i] = String.Format(Strings.QueryProcessor0003, strarray[i].Substring(0, 2),
                                    strarray[i].Substring(2, 2), strarray[i].Substring(4, 2));
                            }
                            else
                            {
                                // Open bounds become 0:0:0 for the start and 23:59:59 for the end.
                                // Any spaces the format yields are replaced with zeros.
                                DateTime dt = (i == 0) ? DateTime.MinValue : DateTime.MaxValue;
                                strarray[i] = String.Format(Strings.QueryProcessor0004, dt.Hour, dt.Minute, dt.Second).Replace(' ', '0');
                            }
                        }
                        range = (strarray.Length > 1);
                        break;
                    // These VRs leave strarray null. The element is still added as a filter with
                    // null values, and the flag is cleared below.
                    case VR.DT:
                    case VR.OB:
                    case VR.OW:
                    case VR.SQ:
                    case VR.UN:
                        // Not supported values
                        break;
                    default:
                        strarray = ((string)val).Split('\\');
                        break;
                }
                // One unconvertible element is enough to make the flag false for the whole
                // request.
                filteredByAllRequestedAttributes = (filteredByAllRequestedAttributes && strarray != null);
                filterAttributes.Add(new DicomSCPManager.FilterAttribute((uint)e.Tag, strarray, range));
            }
        } // end foreach
        // This restores the level element so the caller's template again holds everything it sent.
        templateAttributes.Add(contextElement);

        DicomSCPManager.FindEventArgs ev = new DicomSCPManager.FindEventArgs(calledAE, callerAE, queryLevel, filterAttributes);
        // The callback runs synchronously with a null sender. It is expected to fill ev.Responses
        // and may clear ev.FilteredByAllRequestedAttributes.
        _callback(null, ev);
        filteredByAllRequestedAttributes = (filteredByAllRequestedAttributes && ev.FilteredByAllRequestedAttributes);
        // ArrayList.ToArray(Type) throws InvalidCastException if any entry in Responses is not a
        // DicomFindMoveResponse.
        responses = (DicomFindMoveResponse[])ev.Responses.ToArray(typeof(DicomFindMoveResponse));

        return responses;
    }

    /// <summary>
    /// didataset wraps resp, so every Set call and Dataset.Add below fills the list that is
    /// returned. Each level's block runs only when that part of the response is non-null.
    /// </summary>
    public ElementList BuildResponseDataset(DicomFindMoveResponse evr, ElementList requestedAttributes)
    {
        ElementList resp = new ElementList();
        DicomDataset didataset = new DicomDataset(resp);
        // In the query method we're guaranteed to have certain attributes since
        // these are stored in the database.

        VrDictionary VD = new VrDictionary();

        // The patient id is written even when it was not requested. The study, series and instance
        // UIDs are likewise written whenever their levels are present.
        didataset.SetString(DicomDataset.Tag.PATIENT_ID, evr.Patient.PatientID);

        if (requestedAttributes.Exists(PatientGroupTag))
            didataset.SetString((DicomDataset.Tag)PatientGroupTag, evr.Patient.PatientGroup);

        // Retrieval Level: patient
        if (requestedAttributes.Exists(VrDictionary.Tags.PatientsName))
            didataset.SetString(DicomDataset.Tag.PATIENT_NAME, evr.Patient.LastName + "^" + evr.Patient.FirstName);

        if (!evr.Patient.IsBirthTimeNull() && requestedAttributes.Exists(VrDictionary.Tags.PatientsBirthDate))
            didataset.SetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, evr.Patient.BirthTime);

        if (!evr.Patient.IsGenderNull() && requestedAttributes.Exists(VrDictionary.Tags.PatientsSex))
            didataset.SetString(DicomDataset.Tag.PATIENT_GENDER, evr.Patient.Gender);

        if (!evr.Patient.IsEthnicGroupNull() && requestedAttributes.Exists(VrDictionary.Tags.EthnicGroup))
            didataset.SetString((DicomDataset.Tag)VrDictionary.Tags.EthnicGroup, evr.Patient.EthnicGroup);

        if (!evr.Patient.IsPatientCommentsNull() && requestedAttributes.Exists(VrDictionary.Tags.PatientComments))
            didataset.SetString((DicomDataset.Tag)VrDictionary.Tags.PatientComments, evr.Patient.PatientComments);

        if (!evr.Patient.IsNumStudiesNull() && requestedAttributes.Exists(VrDictionary.Tags.NumberOfPatientRelatedStudies))
            didataset.SetInteger((DicomDataset.Tag)VrDictionary.Tags.NumberOfPatientRelatedStudies, evr.Patient.NumStudies);

        if (!evr.Patient.IsNumSeriesNull() && requestedAttributes.Exists(VrDictionary.Tags.NumberOfPatientRelatedSeries))
            didataset.SetInteger((DicomDataset.Tag)VrDictionary.Tags.NumberOfPatientRelatedSeries, evr.Patient.NumSeries);

        if (!evr.Patient.IsNumImagesNull() && requestedAttributes.Exists(VrDictionary.Tags.NumberOfPatientRelatedInstances))
            didataset.SetInteger((DicomDataset.Tag)VrDictionary.Tags.NumberOfPatientRelatedInstances, evr.Patient.NumImages);

        // Retrieval Level: STUDY
        if (evr.Study != null)
        {
            didataset.SetString(DicomDataset.Tag.STUDY_INSTANCE_UID, evr.Study.StudyUID);

            if (!evr.Study.IsStudyIDNull() && requestedAttributes.Exists(VrDictionary.Tags.StudyId))
                didataset.SetString(DicomDataset.Tag.STUDY_ID, evr.Study.StudyID);

            if (requestedAttributes.Exists(VrDictionary.Tags.StudyDate))
            {
                // Both date and time come from StudyDate, and only when StudyDate was requested. A
                // StudyTime request on its own ends up as an empty element in the fill loop.
                didataset.SetDate(DicomDataset.Tag.STUDY_DATE, evr.Study.StudyDate);
                didataset.SetDate(DicomDataset.Tag.STUDY_TIME, evr.Study.StudyDate);
            }

            if (requestedAttributes.Exists(VrDictionary.Tags.InstitutionName))
                didataset.SetString(DicomDataset.Tag.INSTITUTION_NAME, evr.Study.Institution);

            if (requestedAttributes.Exists(SiteCodeTag))
                didataset.SetString((DicomDataset.Tag)SiteCodeTag, evr.Study.SiteCode);

            if (!evr.Study.IsAccessionNull() && requestedAttributes.Exists(VrDictionary.Tags.AccessionNumber))
                didataset.SetString(DicomDataset.Tag.ACCESSION_NUMBER, evr.Study.Accession);

            if (!evr.Study.IsAnatomicalAreaNull() && requestedAttributes.Exists(VrDictionary.Tags.StudyDescription))
                didataset.SetString(DicomDataset.Tag.STUDY_DESCRIPTION, evr.Study.AnatomicalArea);

            if (!evr.Study.IsModalitiesNull() && requestedAttributes.Exists(VrDictionary.Tags.ModalitiesInStudy))
                didataset.SetString(DicomDataset.Tag.MODALITIES_IN_STUDY, evr.Study.Modalities);

            // The study's modality list stands in for Modality only when there is no series. With
            // a series present, the series block sets Modality instead.
            if (evr.Series == null && !evr.Study.IsModalitiesNull() && requestedAttributes.Exists(VrDictionary.Tags.Modality))
                didataset.SetString(DicomDataset.Tag.MODALITY, evr.Study.Modalities);

            if (!evr.Study.IsNumSeriesNull() && requestedAttributes.Exists(VrDictionary.Tags.NumberOfStudyRelatedSeries))
                didataset.SetInteger((DicomDataset.Tag)VrDictionary.Tags.NumberOfStudyRelatedSeries, evr.Study.NumSeries);

            if (!evr.Study.IsNumSeriesNull() && requestedAttributes.Exists(VrDictionary.Tags.NumberOfStudyRelatedInstances))
                didataset.SetInteger((DicomDataset.Tag)VrDictionary.Tags.NumberOfStudyRelatedInstances, evr.Study.NumImages);
        } // end study != null

        // Retrieval Level: SERIES
        if (evr.Series != null)
        {
            didataset.SetString(DicomDataset.Tag.SERIES_INSTANCE_UID, evr.Series.SeriesUID);

            // When requested, this overwrites the study UID set earlier with the series record's
            // own StudyUID.
            if (requestedAttributes.Exists(VrDictionary.Tags.StudyInstanceUid))
                didataset.SetString(DicomDataset.Tag.STUDY_INSTANCE_UID, evr.Series.StudyUID);

            if (requestedAttributes.Exists(VrDictionary.Tags.SeriesDescription))
                didataset.SetString(DicomDataset.Tag.SERIES_DESCRIPTION, evr.Series.Description);

            if (requestedAttributes.Exists(VrDictionary.Tags.Modality))
                didataset.SetString(DicomDataset.Tag.MODALITY, evr.Series.Modality);

            if (requestedAttributes.Exists(VrDictionary.Tags.SeriesNumber))
                didataset.SetString(DicomDataset.Tag.SERIES_NUMBER, evr.Series.SeriesID);

            if (!evr.Series.IsNumImagesNull() && requestedAttributes.Exists(VrDictionary.Tags.NumberOfSeriesRelatedInstances))
                didataset.SetInteger((DicomDataset.Tag)VrDictionary.Tags.NumberOfSeriesRelatedInstances, evr.Series.NumImages);
        } // end Series !=null

        // Retrieval Level: IMAGE
        if (evr.Image != null)
        {
            didataset.SetString(DicomDataset.Tag.SOP_INSTANCE_UID, evr.Image.InstanceUID);

            if (requestedAttributes.Exists(VrDictionary.Tags.InstanceNumber))
                didataset.SetInteger(DicomDataset.Tag.INSTANCE_NUMBER, evr.Image.ImageNumber);
        }

        // Fill out retrun types
        foreach (Element e in requestedAttributes)
        {
            // Every requested tag not yet filled is added as an empty element with the requested
            // VR, so the peer sees each key it asked for. Tags whose element number (low 16 bits)
            // is 0000 are skipped, because these are group lengths; for example, 0x00080000 is
            // skipped. The length-to-end, query level and retrieve AE title tags are also left
            // out.
            if (!didataset.Exists((DicomDataset.Tag)e.Tag))
            {
                // don't include group length elements, length to end,
                // the QueryRetrieve level or the Retrieve AE Title
                if (((uint)e.Tag & 0x0000FFFF) != 0x0000 &&
                    e.Tag != LengthToEndTag &&
                    e.Tag != VrDictionary.Tags.QueryRetrieveLevel &&
                    e.Tag != VrDictionary.Tags.RetrieveAETitle)
                    didataset.Dataset.Add(new Element(e.Tag, e.VR));
            }
        }

        // These two defaults are added to any response that lacks them, whether or not they were
        // requested.
        if (!didataset.Exists((DicomDataset.Tag)VrDictionary.Tags.StorageMediaFileSetId))
        {
            didataset.Dataset.Add(
                new Element(VrDictionary.Tags.StorageMediaFileSetId, VR.SH, "NovaPACS Archive"));
        }
        if (!didataset.Exists((DicomDataset.Tag)VrDictionary.Tags.StorageMediaFileSetUid))
        {
            didataset.Dataset.Add(new Element(VrDictionary.Tags.StorageMediaFileSetUid, VR.UI,
                "1.2.840.10008.114051.966277.774914408.353089555.1792346492"));
        }
        // resp is returned and not didataset, so the caller receives the plain element list.
        return resp;
    }
}
