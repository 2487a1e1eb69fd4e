/*
 * Turns the text of a time-span choice into a TimeSpanEnum, and then into the earliest DateTime
 * that the choice covers. The text can be either the choice's localized resource string or its raw
 * enum name. ToDateTimeFromResource always goes through ToEnumFromResource, so both forms give the
 * same result.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.Helpers
{
    static class BrowserHelpers
    {
        /// <summary>
        /// Time-window choices. Each value's name is also the resource key that ToEnumFromResource
        /// looks up.
        /// </summary>
        public enum TimeSpanEnum
        {
            None,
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
        };

        /// <summary>
        /// Checks each value in declaration order against both its localized string and its plain
        /// name, and returns the first match. Text that matches neither gives None. For example,
        /// "Last7Days" matches by name even when the resource text differs.
        /// </summary>
        public static TimeSpanEnum ToEnumFromResource(string resourceString)
        {
            foreach (TimeSpanEnum t in Enum.GetValues(typeof(TimeSpanEnum)))
                if (resourceString == Strings.GetString(t.ToString())|| resourceString == t.ToString())
                    return t;
            return TimeSpanEnum.None;
        }

        #region ComboboxTimeSpan

        /// <summary>
        /// Rolling windows count back from DateTime.Now, so at 14:30 Last3Hours yields 11:30 today.
        /// Yesterday and Today start at midnight through DateTime.Today. None, All and Custom all
        /// return the same fixed date far in the past.
        /// </summary>
        public static DateTime ToDateTimeFromResource(string resourceString)
        {
            var resourceEnum = ToEnumFromResource(resourceString);
            switch (resourceEnum)
            {
                case TimeSpanEnum.None: return new DateTime(1776, 7, 4);
                case TimeSpanEnum.All: return new DateTime(1776, 7, 4);
                case TimeSpanEnum.Yesterday: return DateTime.Today.AddDays(-1);
                case TimeSpanEnum.Today: return DateTime.Today;
                case TimeSpanEnum.Last3Hours: return DateTime.Now.AddHours(-3);
                case TimeSpanEnum.Last12Hours: return DateTime.Now.AddHours(-12);
                case TimeSpanEnum.Last18Hours: return DateTime.Now.AddHours(-18);
                case TimeSpanEnum.Last24Hours: return DateTime.Now.AddHours(-24);
                case TimeSpanEnum.Last2Days: return DateTime.Now.AddDays(-2);
                case TimeSpanEnum.Last3Days: return DateTime.Now.AddDays(-3);
                case TimeSpanEnum.Last7Days: return DateTime.Now.AddDays(-7);
                case TimeSpanEnum.Last15Days: return DateTime.Now.AddDays(-15);
                case TimeSpanEnum.Last30Days: return DateTime.Now.AddDays(-30);
                case TimeSpanEnum.Last90Days: return DateTime.Now.AddDays(-90);
                case TimeSpanEnum.Custom: return new DateTime(1776, 7, 4);
                default:
                    return DateTime.Now;
            }
        }
        #endregion
    }
}
