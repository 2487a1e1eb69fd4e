/*
 * Converts localized display text for study status, procedure status, study priority and time
 * windows back into enum values, and turns a time window into the earliest moment it covers. The
 * extension methods compare text with CommonStrings resources, ignoring case under the current
 * culture, and fall back to a fixed default when nothing matches. TimeSpanMap accepts either the
 * localized resource text or the enum name. That lets ToDateTimeFromEnum go from enum to resource
 * text, back to enum, then to a date. Relative windows are read from the clock at call time, so
 * repeated calls give different results.
 */
using System;
using System.Text;

namespace Meltavex.PACS.Common.Filters
{
    public static class EnumExtensions
    {
	    /// <summary>
	    /// The extended value is ignored; only fromText decides the result, and a null fromText
	    /// throws because Equals is called on it. Text matching none of the six resources yields
	    /// New.
	    /// </summary>
	    public static Services.StudyStatus FromResourceString(this Services.StudyStatus studyStatus, string fromText)
        {
            if(fromText.Equals(CommonStrings.StudyStatus_Checked_Out, StringComparison.CurrentCultureIgnoreCase))
                return Meltavex.PACS.Services.StudyStatus.Checked_Out;
	
	        if(fromText.Equals(CommonStrings.StudyStatus_New, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.StudyStatus.New;
		
	        if(fromText.Equals(CommonStrings.StudyStatus_Reviewed, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.StudyStatus.Reviewed;
		
	        if(fromText.Equals(CommonStrings.StudyStatus_Verified, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.StudyStatus.Verified;
		
	        if(fromText.Equals(CommonStrings.StudyStatus_Imported, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.StudyStatus.Imported;
		
	        if(fromText.Equals(CommonStrings.StudyStatus_LockedForEdit, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.StudyStatus.LockedForEdit;
		
	        // default status is new.
	        return Meltavex.PACS.Services.StudyStatus.New;

        }

        /// <summary>
        /// Eight resource strings are checked; unmatched text yields Unknown, the same as an
        /// explicit Unknown match.
        /// </summary>
        public static Services.ProcedureStatus FromResourceString(this Services.ProcedureStatus procedureStatus, string fromText)
        {
	        if(fromText.Equals(CommonStrings.ProcedureStatus_Scan_Started, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Scan_Started;
		
	        if(fromText.Equals(CommonStrings.ProcedureStatus_Scan_Complete, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Scan_Complete;
		
	        if(fromText.Equals(CommonStrings.ProcedureStatus_Report_Dictated, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Report_Dictated;
		
	        if(fromText.Equals(CommonStrings.ProcedureStatus_Report_Transcribed, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Report_Transcribed;
		
	        if (fromText.Equals(CommonStrings.ProcedureStatus_Report_NeedsCorrection, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Report_Needs_Correction;
		
	        if(fromText.Equals(CommonStrings.ProcedureStatus_Report_Signed, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Report_Signed;
		
	        if(fromText.Equals(CommonStrings.ProcedureStatus_Report_Finalized, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Report_Finalized;
		
	        if(fromText.Equals(CommonStrings.ProcedureStatus_Unknown, StringComparison.CurrentCultureIgnoreCase))
		        return Meltavex.PACS.Services.ProcedureStatus.Unknown;
		
	        // default status is unknown.
	        return Meltavex.PACS.Services.ProcedureStatus.Unknown;
        }

	    /// <summary>
	    /// Unmatched text yields High rather than Routine or Medium.
	    /// </summary>
	    public static Services.StudyPriority FromResourceString(this Services.StudyPriority studyPriority, string fromText)
	    { 
	        if(fromText.Equals(CommonStrings.StudyPriority_Stat, StringComparison.CurrentCultureIgnoreCase))
		        return Services.StudyPriority.Stat;
		
	        if(fromText.Equals(CommonStrings.StudyPriority_High, StringComparison.CurrentCultureIgnoreCase))
		        return Services.StudyPriority.High;
		
	        if(fromText.Equals(CommonStrings.StudyPriority_Medium, StringComparison.CurrentCultureIgnoreCase))
		        return Services.StudyPriority.Medium;
		
	        if(fromText.Equals(CommonStrings.StudyPriority_Low, StringComparison.CurrentCultureIgnoreCase))
		        return Services.StudyPriority.Low;
		
	        if(fromText.Equals(CommonStrings.StudyPriority_Routine, StringComparison.CurrentCultureIgnoreCase))
		        return Services.StudyPriority.Routine;
		
	        // default priority is high
	        return Services.StudyPriority.High;
	    }
    }

    /// <summary>
    /// Declaration order matters, because ToEnumFromResource walks these values in order and
    /// returns the first match.
    /// </summary>
    public enum TimeSpanEnum
    {
        All,
        Yesterday,
        Today,
        Last3Hours,
        Last12Hours,
        Last18Hours,
        Last24Hours,
        Last2Days,
        Last3Days,
        Last7Days,
        Last15Days,
        Last30Days,
        Last90Days,
        Custom
    }

    public static class TimeSpanMap
    {
        public static DateTime EndOfDayYesterday
        {
            get
            {
                // Truncating to the date gives midnight today, and one second earlier is the last
                // whole second of yesterday. For example, now 14:30 on the 10th gives 23:59:59 on
                // the 9th.
                var time = DateTime.Now;
                time = time.Date;
                return time.AddSeconds(-1);
            }
        }

        public static DateTime StartOfDayYesterday
        {
            get
            {
                // Today is already midnight, so stepping back one day gives 00:00:00 yesterday.
                var time = DateTime.Today;
                time = time.AddDays(-1);
                return time.Date;
            }
        }

        public static TimeSpanEnum ToEnumFromResource(string resourceString)
        {
            foreach ( TimeSpanEnum value in Enum.GetValues(typeof(TimeSpanEnum)) )
            {
                // Comparison is exact and case-sensitive, against both the localized text for this
                // value's name and the bare name. For example, "Last7Days" matches even if the
                // resource text differs.
                if (resourceString == CommonStrings.ResourceManager.GetString(value.ToString()) || resourceString == value.ToString())
                    return value;
            }

            // A null or unrecognized string yields All.
            return TimeSpanEnum.All;
        }

        public static string ToResourceFromEnum(TimeSpanEnum timeEnum)
        {
            // The resource key is the enum name, so every TimeSpanEnum member needs a
            // CommonStrings entry with the same name for the round trip to work.
            return CommonStrings.ResourceManager.GetString(timeEnum.ToString());
        }

        public static DateTime ToDateTimeFromEnum(TimeSpanEnum timeEnum )
        {
            // The round trip relies on ToEnumFromResource recognizing the text that
            // ToResourceFromEnum produced.
            return ToDateTimeFromResource( ToResourceFromEnum(timeEnum) );
        }

        public static DateTime ToDateTimeFromResource(string resourceString)
        {
            var enumTimeStamp = ToEnumFromResource(resourceString);
            // Each case returns the start of its window. For example, Last3Hours called at 14:00
            // returns 11:00 the same day, and Last2Days at 14:00 on the 10th returns 14:00 on the
            // 8th.
            switch (enumTimeStamp)
            {
                // All and Custom both return the same fixed early date, so neither restricts
                // results by a lower bound.
                case TimeSpanEnum.All:                return new DateTime(1776,07,04);
                case TimeSpanEnum.Custom: return new DateTime(1776,07,04);
                case TimeSpanEnum.Yesterday:          return StartOfDayYesterday;
                case TimeSpanEnum.Today:              return DateTime.Today;
                case TimeSpanEnum.Last3Hours:         return DateTime.Now.AddHours(-3);
                case TimeSpanEnum.Last12Hours:        return DateTime.Now.AddHours(-12);
                case TimeSpanEnum.Last18Hours:        return DateTime.Now.AddHours(-18);
                case TimeSpanEnum.Last24Hours:        return DateTime.Now.AddHours(-24);
                case TimeSpanEnum.Last2Days:          return DateTime.Now.AddDays(-2);
                case TimeSpanEnum.Last3Days:          return DateTime.Now.AddDays(-3);
                case TimeSpanEnum.Last7Days:          return DateTime.Now.AddDays(-7);
                case TimeSpanEnum.Last15Days:         return DateTime.Now.AddDays(-15);
                case TimeSpanEnum.Last30Days:         return DateTime.Now.AddDays(-30);
                case TimeSpanEnum.Last90Days:         return DateTime.Now.AddDays(-90);
            }

            // default: return now
            return DateTime.Now;
        }
    }

}
