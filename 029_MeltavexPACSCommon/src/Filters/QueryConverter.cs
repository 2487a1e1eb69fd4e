/*
 * Converts the UI filter state, a FilterData keyed by StudyFilterType, into a PatientStudiesFilter
 * query object. Generate stores its argument in an instance field and then fills dates, text
 * boxes, check boxes and combo boxes, in that order; each step reads the input through that field,
 * so one instance should convert only one filter at a time. FillDates also writes back into the
 * caller's FilterData: it drops stale custom date ranges and resets the birth date value. Two
 * guards decide which entries count. HasFilter needs the entry to be present, visible and
 * non-empty. HasFilterDisplayingAll also rejects the All label.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;

namespace Meltavex.PACS.Common.Filters
{
    public sealed partial class QueryConverter : IQueryConverter
    {
        /// <summary>
        /// Holds the FilterData passed to the most recent Generate call; every Fill and Get helper
        /// reads from it rather than taking a parameter.
        /// </summary>
        private FilterData filter;

        /// <summary>
        /// This method will create a <see cref="PatientStudiesFilter"/> object based on a
        /// FilterData object.  A FilterData object is direct reflection of the UI 
        /// component for filtering patients.  Because the UI filtering structure is different
        /// than what the database uses, this method is necessary to converge from one
        /// format to another.
        /// </summary>
        /// <param name="filter">The filter to convert.</param>
        /// <returns>The converted object.</returns>
        public PatientStudiesFilter Generate(FilterData filter)
        {
            PatientStudiesFilter newFilter = new PatientStudiesFilter();
            // Must be assigned before the Fill calls, since they read this field instead of the
            // argument.
            this.filter = filter;
            this.FillDates(newFilter);
            this.FillTextBoxes(newFilter);
            this.FillCheckBoxes(newFilter);
            this.FillComboBoxes(newFilter);
            return newFilter;
        }

        private void FillDates(PatientStudiesFilter newFilter)
        {
            // Reset first, so a time frame that is absent, hidden, empty or All leaves an empty
            // value and the date range properties are not set.
            newFilter.StudyDateValue = string.Empty;
            if (HasFilterDisplayingAll(StudyFilterType.TimeFrames))
            {
                newFilter.StudyDateValue = filter[StudyFilterType.TimeFrames].FilterValue;

                // A custom range left over from an earlier selection is discarded unless the label
                // is still Custom, so the type check below only succeeds for a current custom
                // choice; this changes the caller's FilterData.
                if (filter[StudyFilterType.TimeFrames].FilterValue != CommonStrings.Custom)
                {
                    filter[StudyFilterType.TimeFrames].SetCustomFilterData(null);
                }

                ICustomFilterData customData = filter[StudyFilterType.TimeFrames].GetCustomFilterData();
                // A custom span supplies both bounds, and the display value is set to the literal
                // "Custom" whatever the localized label was.
                if (customData is CustomTimeSpan)
                {
                    CustomTimeSpan cts = customData as CustomTimeSpan;
                    newFilter.StudyDateRangeStart = cts.StartDateTime;
                    newFilter.StudyDateRangeEnd = cts.EndDateTime;

                    newFilter.StudyDateValue = "Custom";
                }
                else if (filter[StudyFilterType.TimeFrames].FilterValue == CommonStrings.ResourceManager.GetString(TimeSpanEnum.Yesterday.ToString()))
                {
                    // Yesterday gets both a start and an end from TimeSpanMap; every other preset
                    // below sets only a start.
                    newFilter.StudyDateRangeStart = TimeSpanMap.StartOfDayYesterday;
                    newFilter.StudyDateRangeEnd = TimeSpanMap.EndOfDayYesterday;
                }
                else
                {
                    // For the remaining preset labels, TimeSpanMap turns the localized label into
                    // a start date, and the end is left null, meaning no upper bound.
                    newFilter.StudyDateRangeStart = TimeSpanMap.ToDateTimeFromResource(filter[StudyFilterType.TimeFrames].FilterValue);
                    newFilter.StudyDateRangeEnd = null;
                }
            }

            // Follows the same pattern as the study date, but only one date is produced: a custom
            // span gives its start, and its end is ignored.
            newFilter.LastUpdatedValue = string.Empty;
            if (HasFilterDisplayingAll(StudyFilterType.StudyLastStatusUpdate))
            {
                newFilter.LastUpdatedValue = filter[StudyFilterType.StudyLastStatusUpdate].FilterValue;

                if (filter[StudyFilterType.StudyLastStatusUpdate].FilterValue != CommonStrings.Custom)
                {
                    filter[StudyFilterType.StudyLastStatusUpdate].SetCustomFilterData(null);
                }

                ICustomFilterData customData = filter[StudyFilterType.StudyLastStatusUpdate].GetCustomFilterData();
                if (customData is CustomTimeSpan)
                {
                    CustomTimeSpan cts = customData as CustomTimeSpan;
                    newFilter.StudyLastStatusUpdate = cts.StartDateTime;

                    newFilter.LastUpdatedValue = "Custom";
                }
                else
                {
                    newFilter.StudyLastStatusUpdate = TimeSpanMap.ToDateTimeFromResource(filter[StudyFilterType.StudyLastStatusUpdate].FilterValue);
                }
            }
            
            // Birth date records no display value and has no preset labels; only a custom span
            // narrows the query.
            if (HasFilterDisplayingAll(StudyFilterType.BirthDate))
            {
                if (filter[StudyFilterType.BirthDate].FilterValue != CommonStrings.Custom)
                {
                    filter[StudyFilterType.BirthDate].SetCustomFilterData(null);
                }
                
                ICustomFilterData customData = filter[StudyFilterType.BirthDate].GetCustomFilterData();
                if (customData is CustomTimeSpan)
                {
                    CustomTimeSpan cts = customData as CustomTimeSpan;
                    newFilter.BirthDateRangeStart = cts.StartDateTime;
                    newFilter.BirthDateRangeEnd = cts.EndDateTime;
                }
                else
                {
                    newFilter.BirthDateRangeStart = null;
                    newFilter.BirthDateRangeEnd = null;

                    // Without a custom span, both bounds are cleared and the caller's UI filter is
                    // set back to All, so any other birth date label is dropped.
                    filter[StudyFilterType.BirthDate].FilterValue = CommonStrings.All;
                }
            }
        }

        /// <summary>
        /// Each Yes/No filter is skipped when All is shown, which leaves that property at its
        /// default; otherwise it is true only when the value contains "Yes". IsTeachingFile is
        /// always assigned.
        /// </summary>
        private void FillCheckBoxes(PatientStudiesFilter newFilter)
        {
            if (HasFilterDisplayingAll(StudyFilterType.HasKeyImages))
            {
                // This is a substring test, so "Yes" gives true, "No" gives false, and any other
                // text containing "Yes" also gives true.
                newFilter.HasKeyImages = filter[StudyFilterType.HasKeyImages].FilterValue.Contains("Yes");
            }

            // Teaching file is handled apart from the other Yes/No filters because it is nullable
            // and uses YesText rather than the "Yes" substring.
            newFilter.IsTeachingFile = this.GetIsTeachingFile();

            if (HasFilterDisplayingAll(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.IsStudyOfInterest))
            {
                newFilter.IsStudyOfInterest = filter[StudyFilterType.IsStudyOfInterest].FilterValue.Contains("Yes");
            }
            
            if (HasFilterDisplayingAll(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.HasReport))
            {
                newFilter.HasReport = filter[StudyFilterType.HasReport].FilterValue.Contains("Yes");
            }

            if (HasFilterDisplayingAll(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.HasNotes))
            {
                newFilter.HasNotes = filter[StudyFilterType.HasNotes].FilterValue.Contains("Yes");
            }

            if (HasFilterDisplayingAll(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.IsAssigned))
            {
                newFilter.IsAssignedTo = filter[StudyFilterType.IsAssigned].FilterValue.Contains("Yes");
            }
        }

        /// <summary>
        /// Each text filter is trimmed and given a trailing "*" wildcard, making it a prefix match;
        /// for example, " Smi " becomes "Smi*". HasFilter is used here, so an All label is not
        /// rejected and would itself become a prefix.
        /// </summary>
        private void FillTextBoxes(PatientStudiesFilter newFilter)
        {
            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.PatientId))
            {
                newFilter.PatientID = filter[StudyFilterType.PatientId].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.LastName))
            {
                newFilter.PatientLastName = filter[StudyFilterType.LastName].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.FirstName))
            {
                newFilter.PatientFirstName = filter[StudyFilterType.FirstName].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.StudyID))
            {
                newFilter.StudyID = filter[StudyFilterType.StudyID].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.AccessionNumber))
            {
                newFilter.Accession = filter[StudyFilterType.AccessionNumber].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.Institution))
            {
                newFilter.Institution = filter[StudyFilterType.Institution].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.AnatomicalArea))
            {
                // Anatomical area gets a wildcard on both sides, so it matches anywhere in the
                // value; for example, "knee" becomes "*knee*".
                newFilter.StudyAnatomicalArea = "*" + filter[StudyFilterType.AnatomicalArea].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.Radiologist))
            {
                newFilter.StudyRadiologistLastNameOrUserName = filter[StudyFilterType.Radiologist].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.Physician))
            {
                newFilter.StudyPhysicianLastNameOrUserName = filter[StudyFilterType.Physician].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.PathologicEntity))
            {
                newFilter.PathologicEntity = filter[StudyFilterType.PathologicEntity].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.AssignedTo))
            {
                // The assigned-to text is sent as CurrentUserName.
                newFilter.CurrentUserName = filter[StudyFilterType.AssignedTo].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.Custom1))
            {
                newFilter.Custom1 = filter[StudyFilterType.Custom1].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.Custom2))
            {
                newFilter.Custom2 = filter[StudyFilterType.Custom2].FilterValue.Trim() + "*";
            }

            if (HasFilter(Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.StudyFilterType.Custom3))
            {
                newFilter.Custom3 = filter[StudyFilterType.Custom3].FilterValue.Trim() + "*";
            }
        }

        /// <summary>
        /// Unlike the Yes/No filters, these use HasFilter, so an All value gets through the guard;
        /// GetCheckedValues then turns it into an empty array rather than leaving the property
        /// unset.
        /// </summary>
        private void FillComboBoxes(PatientStudiesFilter newFilter)
        {
            // Each multi-choice filter gives its checked values; hidden or absent ones are skipped.
            if (HasFilter(StudyFilterType.Modalities))
                newFilter.StudyModalities = GetCheckedValues(filter[StudyFilterType.Modalities]);
            if (HasFilter(StudyFilterType.PatientGroup))
                newFilter.PatientGroup = GetCheckedValues(filter[StudyFilterType.PatientGroup]);
            if (HasFilter(StudyFilterType.Facilities))
                newFilter.FacilityID = GetCheckedValues(filter[StudyFilterType.Facilities]);
            if (HasFilter(StudyFilterType.OrganSystem))
                newFilter.OrganSystems = GetCheckedValues(filter[StudyFilterType.OrganSystem]);
            if (HasFilter(StudyFilterType.AnatomicLocation))
                newFilter.AnatomicLocations = GetCheckedValues(filter[StudyFilterType.AnatomicLocation]);
            if (HasFilter(StudyFilterType.PathologicCategory))
                newFilter.PathologicCategories = GetCheckedValues(filter[StudyFilterType.PathologicCategory]);
            if (HasFilter(StudyFilterType.Quality))
                newFilter.Qualities = GetCheckedValues(filter[StudyFilterType.Quality]);
            if (HasFilter(StudyFilterType.Difficulty))
                newFilter.Difficulties = GetCheckedValues(filter[StudyFilterType.Difficulty]);
            if (HasFilter(StudyFilterType.PreliminaryReadResult))
                newFilter.PreliminaryResults = GetCheckedValues(filter[StudyFilterType.PreliminaryReadResult]);

            // Status and priority labels are shown localized and mapped back to the service enums.
            if (HasFilter(StudyFilterType.Statuses))
                newFilter.StudyStatus = Array.ConvertAll(GetCheckedValues(filter[StudyFilterType.Statuses]), text => default(StudyStatus).FromResourceString(text));
            if (HasFilter(StudyFilterType.ProcedureStatus))
                newFilter.ProcedureStatus = Array.ConvertAll(GetCheckedValues(filter[StudyFilterType.ProcedureStatus]), text => default(ProcedureStatus).FromResourceString(text));
            if (HasFilter(StudyFilterType.Priority))
                newFilter.StudyPriority = Array.ConvertAll(GetCheckedValues(filter[StudyFilterType.Priority]), text => default(StudyPriority).FromResourceString(text));
        }

        /// <summary>
        /// Present, visible and non-empty; the All label is accepted here, so callers must deal
        /// with it themselves.
        /// </summary>
        private bool HasFilter(StudyFilterType type)
        {
            return 
                filter.ContainsKey(type) && 
                filter[type].Visible &&
                !String.IsNullOrEmpty(filter[type].FilterValue);
        }

        /// <summary>
        /// The same checks as HasFilter, plus rejecting FieldName_All, so an unrestricted selection
        /// leaves the query property untouched.
        /// </summary>
        private bool HasFilterDisplayingAll(StudyFilterType type)
        {
            return
                filter.ContainsKey(type) &&
                filter[type].Visible &&
                !String.IsNullOrEmpty(filter[type].FilterValue) &&
                filter[type].FilterValue != CommonStrings.FieldName_All;
        }

        /// <summary>
        /// Three-way result: null only when the filter is visible and shows FieldName_All, and true
        /// only when it is visible and equals YesText. It is false when the filter is absent,
        /// hidden, or holds any other value.
        /// </summary>
        private bool? GetIsTeachingFile()
        {
            if (!filter.ContainsKey(StudyFilterType.IsTeachingFile))
            {
                return false;
            }

            FilterInfo info = filter[StudyFilterType.IsTeachingFile];
            if (info.Visible)
            {
                if (info.FilterValue == CommonStrings.FieldName_All)
                {
                    return null;
                }
                else if (info.FilterValue == CommonStrings.YesText)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private string[] GetCheckedValues(FilterInfo info)
        {
            // An empty value, or one containing the All text anywhere, gives an empty array.
            if (string.IsNullOrEmpty(info.FilterValue) || info.FilterValue.Contains(CommonStrings.All)) return new string[] { };
            char[] delimiter = { '|' };
            // Values are pipe-separated and empty pieces are dropped; for example, "CT|MR||US"
            // gives ["CT", "MR", "US"].
            var returned = info.FilterValue.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
            return returned;
        }
    }
}
