/*
 * Maps ReportDistributionMethod enum names to the RIS display strings in the five constants, and
 * back. Both converters use ==, which is ordinal and case-sensitive, and test one pair at a time.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Meltavex.Integration.Shared
{
    [Serializable]
    [DataContract]
    public class ReportDistributionMethodType
    {
        public const string EMAIL_REPORT = "Email Report";
        public const string EMAIL_REPORT_WITH_KEY_IMAGES = "Email Report with Key Images";
        public const string EMAIL_NOTIFICATION = "Email Notification";
        public const string FAX_REPORT = "Fax Report";
        public const string FAX_REPORT_WITH_KEY_IMAGES = "Fax Report with Key Images";

        /// <summary>
        /// Returns one entry for each value Enum.GetValues reports for ReportDistributionMethod, in
        /// a new array on each call.
        /// </summary>
        public static ReportDistributionMethod[] GetReportDistributionMethods()
        {
            return Enum.GetValues(typeof(ReportDistributionMethod)).Cast<ReportDistributionMethod>().ToArray();
        }

        /// <summary>
        /// Example: "EmailLink" gives "Email Notification". Blank, whitespace-only or unrecognised
        /// input returns null, and so does a different casing such as "emaillink".
        /// </summary>
        public static string ReportDistributionMethodEnumStrToRisStr(string enumValueStr)
        {
            if (string.IsNullOrWhiteSpace(enumValueStr))
                return null;

            if(enumValueStr == ReportDistributionMethod.EmailReport.ToString())
                return EMAIL_REPORT;

            if(enumValueStr == ReportDistributionMethod.EmailReportWithKeyImages.ToString())
                return EMAIL_REPORT_WITH_KEY_IMAGES;

            if(enumValueStr == ReportDistributionMethod.EmailLink.ToString())
                return EMAIL_NOTIFICATION;

            if(enumValueStr == ReportDistributionMethod.FaxReport.ToString())
                return FAX_REPORT;

            if(enumValueStr == ReportDistributionMethod.FaxReportWithKeyImages.ToString())
                return FAX_REPORT_WITH_KEY_IMAGES;

            return null;
        }

        /// <summary>
        /// Inverse of the method above; for example, "Fax Report" gives "FaxReport". Unlike that
        /// method, it returns string.Empty for blank or unrecognised input, so the two directions
        /// signal a miss differently.
        /// </summary>
        public static string ReportDistributionMethodRisStrToEnumStr(string risStr)
        {
            if (string.IsNullOrWhiteSpace(risStr))
                return string.Empty;

            if (risStr == EMAIL_REPORT)
                return ReportDistributionMethod.EmailReport.ToString();

            if (risStr == EMAIL_REPORT_WITH_KEY_IMAGES)
                return ReportDistributionMethod.EmailReportWithKeyImages.ToString();

            if (risStr == EMAIL_NOTIFICATION)
                return ReportDistributionMethod.EmailLink.ToString();

            if (risStr == FAX_REPORT)
                return ReportDistributionMethod.FaxReport.ToString();

            if (risStr == FAX_REPORT_WITH_KEY_IMAGES)
                return ReportDistributionMethod.FaxReportWithKeyImages.ToString();

            return string.Empty;
        }
    }
}
