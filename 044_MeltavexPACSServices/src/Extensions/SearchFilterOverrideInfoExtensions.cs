/*
 * Applies a stored search filter override to a patient studies filter and decides whether studies
 * may be shown at a given time. The override's Filter text is split into a key-to-values
 * dictionary, and typed handlers copy each recognised key into the matching filter property,
 * leaving properties whose keys are absent untouched. After the filter is changed in place, at
 * most one after-hours rule from the same dictionary is checked against the caller's time, and the
 * verdict, the allowed times and any error or blocked reason come back in a
 * SearchFilterOverrideResults. The caller supplies the clock, so the decision can be checked with
 * any time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services.Extensions
{
    public static class SearchFilterOverrideInfoExtensions
    {
        #region Public Static Methods

        /// <summary>
        /// Mutates filter in place and returns only the after-hours verdict; the handlers write to
        /// separate properties, so their order does not change the result, but all of them run
        /// before the policy check. A null or empty Filter string gives an empty dictionary, which
        /// leaves filter unchanged and allows studies.
        /// </summary>
        public static SearchFilterOverrideResults ApplyOverrideToFilter(this SearchFilterOverrideInfo overrideInfo, PatientStudiesFilter filter, DateTime dateTimeNow)
        {
            // The dictionary built here is the one input for every handler and for the policy
            // check below.
            Dictionary<string, string[]> filterCollection = ParseFilterString(overrideInfo.Filter);

            HandleAllEnumFilters(filter, filterCollection);

            HandleAllStringFilters(filter, filterCollection);

            HandleAllStringArrayFilters(filter, filterCollection);

            HandleAllIntArrayFilters(filter, filterCollection);

            HandleAllNullableBoolFilters(filter, filterCollection);

            HandleAllDateTimeFilters(filter, filterCollection);

            return EvaluateAfterHoursPolicy(filterCollection, dateTimeNow);
        }

        #endregion Public Static Methods

        #region Private Static Methods

        /// <summary>
        /// Only one rule is applied, chosen by precedence: AllowStudiesBetween, then
        /// AfterHoursRestrictedWeekend, then AfterHoursFullWeekend, so a filter holding several of
        /// these keys uses just the first found. The first two both apply the window on weekends
        /// too. With none present, AllowStudies is true and the other result fields keep their
        /// defaults.
        /// </summary>
        private static SearchFilterOverrideResults EvaluateAfterHoursPolicy(Dictionary<string, string[]> filterCollection, DateTime dateTimeNow)
        {
            SearchFilterOverrideResults results = new SearchFilterOverrideResults();

            if (filterCollection.ContainsKey(SearchFilterConstants.AllowStudiesBetween))
            {
                ApplyAfterHoursPolicy(SearchFilterConstants.AllowStudiesBetween, false, filterCollection, results, dateTimeNow);
            }
            else
                if (filterCollection.ContainsKey(SearchFilterConstants.AfterHoursRestrictedWeekend))
                {
                    ApplyAfterHoursPolicy(SearchFilterConstants.AfterHoursRestrictedWeekend, false, filterCollection, results, dateTimeNow);
                }
                else
                    if (filterCollection.ContainsKey(SearchFilterConstants.AfterHoursFullWeekend))
                    {
                        ApplyAfterHoursPolicy(SearchFilterConstants.AfterHoursFullWeekend, true, filterCollection, results, dateTimeNow);
                    }
                    else
                    {
                        results.AllowStudies = true; //Otherwise this search doesn't fixed after hour restrictions so it is allowed.
                    }

            return results;
        }

        /// <summary>
        /// Parses the key's values into two times of day and picks the weekend mode; AllowedTimes
        /// is set even when parsing fails, in which case it is null.
        /// </summary>
        private static void ApplyAfterHoursPolicy(string timeSpanRestrictionKey, bool fullWeekendAccess, Dictionary<string, string[]> filterCollection, SearchFilterOverrideResults results, DateTime dateTimeNow)
        {
            TimeSpan[] timeSpans = ConvertStringArrayToTimeSpans(filterCollection[timeSpanRestrictionKey]);

            results.AllowedTimes = timeSpans;
            if ((timeSpans != null) && (timeSpans.Count() == 2))
            {
                if (fullWeekendAccess)
                {
                    ApplyStudyAccessUnrestrictedWeekends(timeSpans, dateTimeNow, results);
                }
                else
                    ApplyStudyAccessRestrictedWeekends(timeSpans, dateTimeNow, results);
            }
            else
            {
                // A value list that is not two parseable times records the raw values in Error and
                // allows studies instead of blocking them; e.g. AllowStudiesBetween=7:00 AM has
                // one value and lands here.
                results.Error = string.Format("Malformed Filter Override detected for '{0}' with filter value: '{1}'\r\nFilter Override will be ignored.",
                                              timeSpanRestrictionKey,
                                              string.Join(",", filterCollection[timeSpanRestrictionKey]));
                results.AllowStudies = true;
            }
        }

        /// <summary>
        /// Weekend days, judged by DayOfWeek alone, are always allowed; on weekdays the window
        /// decides. Being public, it expects timeSpans to hold at least two entries, start first
        /// and end second.
        /// </summary>
        public static void ApplyStudyAccessUnrestrictedWeekends(TimeSpan[] timeSpans, DateTime dateTimeNow, SearchFilterOverrideResults results)
        {
            TimeSpan start = timeSpans[0];
            TimeSpan end = timeSpans[1];

            // IsWeekday is recorded in the results whichever branch runs.
            results.IsWeekday = DateTimeExtensions.IsTodayWeekday(dateTimeNow);
            if (results.IsWeekday) //Weekday Restrictions Apply Only
            {
                results.AllowStudies = DoesDateTimeFallBetweenTimeSpans(start, end, dateTimeNow);
                if (results.AllowStudies == false)
                {
                    // The message shows the current time in the culture's short time format and
                    // the bounds in TimeSpan's default form, e.g. 19:00:00.
                    results.BlockedReason = string.Format("Studies not allowed because *** week day *** time of '{0}' is not between '{1}' and '{2}' times",
                                                           dateTimeNow.ToShortTimeString(),
                                                           start,
                                                           end);
                }
            }
            else
            {
                results.AllowStudies = true; //Weekends are wide open!
            }
        }

        /// <summary>
        /// Applies the same window on every day; IsWeekday is still filled in for the caller but
        /// does not affect AllowStudies.
        /// </summary>
        public static void ApplyStudyAccessRestrictedWeekends(TimeSpan[] timeSpans, DateTime dateTimeNow, SearchFilterOverrideResults results)
        {
            TimeSpan start = timeSpans[0];
            TimeSpan end = timeSpans[1];

            //Restrictions for the Week Apply to Weekday and Weekend
            results.IsWeekday = DateTimeExtensions.IsTodayWeekday(dateTimeNow);

            results.AllowStudies = DoesDateTimeFallBetweenTimeSpans(start, end, dateTimeNow);
            if (results.AllowStudies == false)
            {
                results.BlockedReason = string.Format("Studies not allowed because *** any day of week *** time of '{0}' is not between '{1}' and '{2}' times",
                                                       dateTimeNow.ToShortTimeString(),
                                                       start,
                                                       end);
            }
        }

        /// <summary>
        /// Compares only the time of day of dateTimeNow. When start is before end the window is
        /// inclusive at both ends. Otherwise the window wraps midnight and the inclusive stretch
        /// from end to start is what gets blocked: with 19:00 to 07:00, 23:00 and 02:00 pass while
        /// 12:00, 07:00 and 19:00 fail. Equal start and end also take the wrap branch, blocking
        /// only that exact instant.
        /// </summary>
        private static bool DoesDateTimeFallBetweenTimeSpans(TimeSpan start, TimeSpan end, DateTime dateTimeNow)
        {
            // TimeOfDay keeps seconds and fractions, so 19:00:30 lies past a 19:00 bound.
            TimeSpan now = dateTimeNow.TimeOfDay;

            if (start < end)
            {
                //Range wholly within a day e.g. 7:00 AM->7:00 PM
                return start <= now && now <= end;
            }
            //Range spans midnight e.g. 7:00 PM -> 7:00 AM
            return !(end <= now && now <= start);
        }

        /// <summary>
        /// Each present date key sets its property from the first value parsed by DateTime.TryParse
        /// under the current culture; an unparseable or empty value writes null instead of keeping
        /// the earlier value.
        /// </summary>
        private static void HandleAllDateTimeFilters(PatientStudiesFilter filter, Dictionary<string, string[]> filterCollection)
        {
            if (filterCollection.ContainsKey(SearchFilterConstants.PatientBirthDate))
            {
                filter.PatientBirthDate = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.PatientBirthDate]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyLastStatusUpdate))
            {
                filter.StudyLastStatusUpdate = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.StudyLastStatusUpdate]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyDateRangeStart))
            {
                filter.StudyDateRangeStart = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.StudyDateRangeStart]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyDateRangeEnd))
            {
                filter.StudyDateRangeEnd = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.StudyDateRangeEnd]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.LastUpdatedDate))
            {
                filter.LastUpdatedDate = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.LastUpdatedDate]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.AssignedToDate))
            {
                filter.AssignedToDate = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.AssignedToDate]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.BirthDateRangeStart))
            {
                filter.BirthDateRangeStart = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.BirthDateRangeStart]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.BirthDateRangeEnd))
            {
                filter.BirthDateRangeEnd = ConvertStringArrayToDateTime(filterCollection[SearchFilterConstants.BirthDateRangeEnd]);
            }
        }

        /// <summary>
        /// Each present flag key takes its first value through Boolean.TryParse, which accepts true
        /// or false in any letter case; anything else, such as yes or 1, writes null to the
        /// property.
        /// </summary>
        private static void HandleAllNullableBoolFilters(PatientStudiesFilter filter, Dictionary<string, string[]> filterCollection)
        {
            if (filterCollection.ContainsKey(SearchFilterConstants.HasKeyImages))
            {
                filter.HasKeyImages = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.HasKeyImages]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.HasCriticalFindings))
            {
                filter.HasCriticalFindings = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.HasCriticalFindings]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.IsTeachingFile))
            {
                filter.IsTeachingFile = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.IsTeachingFile]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.IsStudyOfInterest))
            {
                filter.IsStudyOfInterest = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.IsStudyOfInterest]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.HasReport))
            {
                filter.HasReport = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.HasReport]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.HasNotes))
            {
                filter.HasNotes = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.HasNotes]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.IsAssignedTo))
            {
                filter.IsAssignedTo = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.IsAssignedTo]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.IsValid))
            {
                filter.IsValid = ConvertStringArrayToBool(filterCollection[SearchFilterConstants.IsValid]);
            }

        }

        /// <summary>
        /// Unparseable entries are dropped rather than reported: StudyRadiologistID=4,x,9 yields
        /// [4, 9], and a list with no valid numbers yields an empty array, not null.
        /// </summary>
        private static void HandleAllIntArrayFilters(PatientStudiesFilter filter, Dictionary<string, string[]> filterCollection)
        {
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyRadiologistID))
            {
                filter.StudyRadiologistID = ConvertStringArrayToIntArray(filterCollection[SearchFilterConstants.StudyRadiologistID]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyPhysicianID))
            {
                filter.StudyPhysicianID = ConvertStringArrayToIntArray(filterCollection[SearchFilterConstants.StudyPhysicianID]);
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyCurrentUserID))
            {
                filter.StudyCurrentUserID = ConvertStringArrayToIntArray(filterCollection[SearchFilterConstants.StudyCurrentUserID]);
            }
        }

        /// <summary>
        /// Value arrays from the parsed dictionary are assigned directly, keeping the order and any
        /// duplicates from the filter text, e.g. StudyModalities=CT,MR gives [CT, MR].
        /// </summary>
        private static void HandleAllStringArrayFilters(PatientStudiesFilter filter, Dictionary<string, string[]> filterCollection)
        {
            if (filterCollection.ContainsKey(SearchFilterConstants.PatientGroup))
            {
                filter.PatientGroup = filterCollection[SearchFilterConstants.PatientGroup];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyModalities))
            {
                filter.StudyModalities = filterCollection[SearchFilterConstants.StudyModalities];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.FacilityID))
            {
                filter.FacilityID = filterCollection[SearchFilterConstants.FacilityID];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.OrganSystems))
            {
                filter.OrganSystems = filterCollection[SearchFilterConstants.OrganSystems];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.AnatomicLocations))
            {
                filter.AnatomicLocations = filterCollection[SearchFilterConstants.AnatomicLocations];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.PathologicCategories))
            {
                filter.PathologicCategories = filterCollection[SearchFilterConstants.PathologicCategories];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.Qualities))
            {
                filter.Qualities = filterCollection[SearchFilterConstants.Qualities];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.Difficulties))
            {
                filter.Difficulties = filterCollection[SearchFilterConstants.Difficulties];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.PreliminaryResults))
            {
                filter.PreliminaryResults = filterCollection[SearchFilterConstants.PreliminaryResults];
            }
        }

        /// <summary>
        /// Only the first comma-separated value is used, so each key present needs at least one
        /// value; most values get a trailing % appended, e.g. PatientLastName=Smi becomes Smi%.
        /// </summary>
        private static void HandleAllStringFilters(PatientStudiesFilter filter, Dictionary<string, string[]> filterCollection)
        {
            if (filterCollection.ContainsKey(SearchFilterConstants.PatientID))
            {
                filter.PatientID = filterCollection[SearchFilterConstants.PatientID][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.PatientLastName))
            {
                filter.PatientLastName = filterCollection[SearchFilterConstants.PatientLastName][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.PatientFirstName))
            {
                filter.PatientFirstName = filterCollection[SearchFilterConstants.PatientFirstName][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyID))
            {
                filter.StudyID = filterCollection[SearchFilterConstants.StudyID][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyUID))
            {
                filter.StudyUID = filterCollection[SearchFilterConstants.StudyUID][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.Accession))
            {
                filter.Accession = filterCollection[SearchFilterConstants.Accession][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyAnatomicalArea))
            {
                filter.StudyAnatomicalArea = filterCollection[SearchFilterConstants.StudyAnatomicalArea][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyRadiologistLastNameOrUserName))
            {
                filter.StudyRadiologistLastNameOrUserName = filterCollection[SearchFilterConstants.StudyRadiologistLastNameOrUserName][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyPhysicianLastNameOrUserName))
            {
                filter.StudyPhysicianLastNameOrUserName = filterCollection[SearchFilterConstants.StudyPhysicianLastNameOrUserName][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.CurrentUserName))
            {
                filter.CurrentUserName = filterCollection[SearchFilterConstants.CurrentUserName][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.Custom1))
            {
                filter.Custom1 = filterCollection[SearchFilterConstants.Custom1][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.Custom2))
            {
                filter.Custom2 = filterCollection[SearchFilterConstants.Custom2][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.Custom3))
            {
                filter.Custom3 = filterCollection[SearchFilterConstants.Custom3][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.AssignedTo))
            {
                filter.AssignedTo = filterCollection[SearchFilterConstants.AssignedTo][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.PathologicEntity))
            {
                filter.PathologicEntity = filterCollection[SearchFilterConstants.PathologicEntity][0] + "%";
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.InstitutionalDepartmentName))
            {
                // InstitutionalDepartmentName and AdmissionID are copied as given, with no %
                // appended.
                filter.InstitutionalDepartmentName = filterCollection[SearchFilterConstants.InstitutionalDepartmentName][0];
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.AdmissionID))
            {
                filter.AdmissionID = filterCollection[SearchFilterConstants.AdmissionID][0];
            }
        }

        /// <summary>
        /// Each enum list keeps only the values that Enum.TryParse accepts; as with the int lists,
        /// the rest are dropped without notice.
        /// </summary>
        private static void HandleAllEnumFilters(PatientStudiesFilter filter, Dictionary<string, string[]> filterCollection)
        {
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyPriority))
            {
                StudyPriority[] priorities = ConvertStringArrayToEnums<StudyPriority>(filterCollection[SearchFilterConstants.StudyPriority]);
                filter.StudyPriority = priorities;
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.StudyStatus))
            {
                StudyStatus[] statuses = ConvertStringArrayToEnums<StudyStatus>(filterCollection[SearchFilterConstants.StudyStatus]);
                filter.StudyStatus = statuses;
            }
            if (filterCollection.ContainsKey(SearchFilterConstants.ProcedureStatus))
            {
                ProcedureStatus[] statuses = ConvertStringArrayToEnums<ProcedureStatus>(filterCollection[SearchFilterConstants.ProcedureStatus]);
                filter.ProcedureStatus = statuses;
            }
        }

        /// <summary>
        /// Returns the first value as a DateTime, or null for a null or empty array or a failed
        /// parse; later values are ignored.
        /// </summary>
        private static Nullable<DateTime> ConvertStringArrayToDateTime(string[] stringValuesToConvert)
        {
            if (stringValuesToConvert != null && stringValuesToConvert.Length > 0)
            {
                DateTime parsedDateTime;
                if (DateTime.TryParse(stringValuesToConvert[0], out parsedDateTime))
                {
                    return parsedDateTime;
                }
            }
            return null;
        }

        /// <summary>
        /// Requires exactly two values; each is parsed as a full DateTime and only its TimeOfDay is
        /// kept, so 7:00 PM becomes 19:00:00 and a date part, if given, is discarded. One bad value
        /// makes the whole result null.
        /// </summary>
        private static TimeSpan[] ConvertStringArrayToTimeSpans(string[] stringValuesToConvert)
        {
            if ((stringValuesToConvert == null) || (stringValuesToConvert.Length != 2))
            {
                return null;
            }

            List<TimeSpan> parsedDateTimes = new List<TimeSpan>();
            foreach (String timeString in stringValuesToConvert)
            {
                DateTime parsedDateTime;
                if (!DateTime.TryParse(timeString, out parsedDateTime))
                {
                    return null; //Invalid time format -> no time spans for you
                }
                else
                {
                    parsedDateTimes.Add(parsedDateTime.TimeOfDay);
                }
            }

            return parsedDateTimes.ToArray();
        }

        /// <summary>
        /// Returns the first value parsed as a bool, or null when the array is null or empty or the
        /// text is not true or false.
        /// </summary>
        private static Nullable<bool> ConvertStringArrayToBool(string[] stringValuesToConvert)
        {
            if (stringValuesToConvert != null && stringValuesToConvert.Length > 0)
            {
                Boolean parsedBool;
                if (Boolean.TryParse(stringValuesToConvert[0], out parsedBool))
                {
                    return parsedBool;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks every value and keeps the valid numbers in their original order; the arrays passed
        /// in come from string.Split, so they are never null here.
        /// </summary>
        private static int[] ConvertStringArrayToIntArray(string[] stringValuesToConvert)
        {
            List<int> parsedInts = new List<int>();
            foreach (String intString in stringValuesToConvert)
            {
                int parsedInt;
                if (int.TryParse(intString, out parsedInt))
                {
                    parsedInts.Add(parsedInt);
                }
            }
            return parsedInts.ToArray();
        }

        /// <summary>
        /// This Enum.TryParse overload is case-sensitive and also accepts numeric text even when no
        /// member has that value, so 99 becomes (T)99.
        /// </summary>
        private static T[] ConvertStringArrayToEnums<T>(string[] stringValuesToConvert) where T : struct
        {
            List<T> parsedEnums = new List<T>();
            foreach (String enumString in stringValuesToConvert)
            {
                T parsedEnum;
                if (Enum.TryParse(enumString, out parsedEnum))
                {
                    parsedEnums.Add(parsedEnum);
                }
            }
            return parsedEnums.ToArray();
        }

        /// <summary>
        /// Format is key=value[,value...] segments joined by semicolons, e.g.
        /// PatientID=123;StudyModalities=CT,MR gives PatientID to [123] and StudyModalities to [CT,
        /// MR]. Empty segments are skipped, and a segment that does not split into exactly two
        /// non-empty parts around = is ignored, so key= and a=b=c are dropped while a==b is kept as
        /// a to [b]. A repeated key keeps its last value, key=,, is kept with an empty value array,
        /// and nothing is trimmed, so spaces stay part of keys and values.
        /// </summary>
        private static Dictionary<string, string[]> ParseFilterString(string filterString)
        {
            Dictionary<string, string[]> filterKeyValuePairs = new Dictionary<string, string[]>();
            if (!String.IsNullOrEmpty(filterString))
            {
                string[] rawKeyValuePairs = filterString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String rawKeyValuePair in rawKeyValuePairs)
                {
                    string[] filterKeyValuePair = rawKeyValuePair.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (filterKeyValuePair.Count() == 2)
                    {
                        filterKeyValuePairs[filterKeyValuePair[0]] = filterKeyValuePair[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
            }
            return filterKeyValuePairs;
        }

        #endregion Private Static Methods

        #region Public Structs

        /// <summary>
        /// Key names recognised in the filter text; matching is exact and case-sensitive because
        /// the dictionary uses the default string comparer.
        /// </summary>
        public struct SearchFilterConstants
        {
            public const string StudyPriority = "StudyPriority";
            public const string StudyStatus = "StudyStatus";
            public const string ProcedureStatus = "ProcedureStatus";
            public const string PatientID = "PatientID";
            public const string PatientLastName = "PatientLastName";
            public const string PatientFirstName = "PatientFirstName";
            public const string StudyID = "StudyID";
            public const string StudyUID = "StudyUID";
            public const string Accession = "Accession";
            public const string StudyAnatomicalArea = "StudyAnatomicalArea";
            public const string StudyRadiologistLastNameOrUserName = "StudyRadiologistLastNameOrUserName";
            public const string StudyPhysicianLastNameOrUserName = "StudyPhysicianLastNameOrUserName";
            public const string CurrentUserName = "CurrentUserName";
            public const string Custom1 = "Custom1";
            public const string Custom2 = "Custom2";
            public const string Custom3 = "Custom3";
            public const string AssignedTo = "AssignedTo";
            public const string PathologicEntity = "PathologicEntity";
            public const string InstitutionalDepartmentName = "InstitutionalDepartmentName";
            public const string AdmissionID = "AdmissionID";
            public const string PatientGroup = "PatientGroup";
            public const string StudyModalities = "StudyModalities";
            public const string FacilityID = "FacilityID";
            public const string OrganSystems = "OrganSystems";
            public const string AnatomicLocations = "AnatomicLocations";
            public const string PathologicCategories = "PathologicCategories";
            public const string Qualities = "Qualities";
            public const string Difficulties = "Difficulties";
            public const string PreliminaryResults = "PreliminaryResults";
            public const string PatientBirthDate = "PatientBirthDate";
            public const string StudyLastStatusUpdate = "StudyLastStatusUpdate";
            public const string StudyDateRangeStart = "StudyDateRangeStart";
            public const string StudyDateRangeEnd = "StudyDateRangeEnd";
            public const string LastUpdatedDate = "LastUpdatedDate";
            public const string AssignedToDate = "AssignedToDate";
            public const string BirthDateRangeStart = "BirthDateRangeStart";
            public const string BirthDateRangeEnd = "BirthDateRangeEnd";
            public const string HasKeyImages = "HasKeyImages";
            public const string HasCriticalFindings = "HasCriticalFindings";
            public const string IsTeachingFile = "IsTeachingFile";
            public const string IsStudyOfInterest = "IsStudyOfInterest";
            public const string HasReport = "HasReport";
            public const string HasNotes = "HasNotes";
            public const string IsAssignedTo = "IsAssignedTo";
            public const string IsValid = "IsValid";
            public const string MaxStudies = "MaxStudies";
            public const string StudyRadiologistID = "StudyRadiologistID";
            public const string StudyPhysicianID = "StudyPhysicianID";
            public const string StudyCurrentUserID = "StudyCurrentUserID";
            /// <summary>
            /// These three keys select the after-hours rule in EvaluateAfterHoursPolicy; each
            /// expects two times, start then end.
            /// </summary>
            public const string AllowStudiesBetween = "AllowStudiesBetween";
            public const string AfterHoursFullWeekend = "AfterHoursFullWeekend";
            public const string AfterHoursRestrictedWeekend = "AfterHoursRestrictedWeekend";
        }

        #endregion Public Structs
    }
}
