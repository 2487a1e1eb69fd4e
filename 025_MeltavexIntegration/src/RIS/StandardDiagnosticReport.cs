using System;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    [Serializable]
    [DataContract]
    public class StandardDiagnosticReport
    {
        /// <summary>
        /// The title of the report.
        /// </summary>
        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// Backing field, also filled lazily from ReportHTML by the getter below.
        /// </summary>
        private string _reportText;
        /// <summary>
        /// The text of the report with formatting stripped out.
        /// </summary>
        [DataMember]
        public string ReportText
        {
            get
            {
                // Derived once and cached. Later ReportHTML changes are not picked up unless
                // ReportText is first cleared. Serialization reads this getter, so it triggers the
                // derivation too.
                if (string.IsNullOrEmpty(_reportText) && !string.IsNullOrEmpty(ReportHTML))
                {
                    _reportText = HTML2Text(ReportHTML);
                }
                return _reportText;
            }
            set { _reportText = value; }
        }

        /// <summary>
        /// The report text with original HTML formatting
        /// </summary>
        [DataMember]
        public string ReportHTML { get; set; }


        private const string REMOVE_HTML_REGEX_PATTERN = @"<.*?>";

        /// <summary>
        /// Matches only &lt;/p&gt;, &lt;/P&gt;, &lt;br&gt;, &lt;br/&gt;, &lt;br /&gt; and their
        /// all-upper-case forms. A mixed-case tag such as &lt;Br&gt; is stripped as an ordinary
        /// tag, with no line break.
        /// </summary>
        private const string REPLACE_HTML_LINE_BREAK_PATTERN = @"(<((/P)|(/p)|(BR ?/?)|(br ?/?))>)";

        private const string REPLACE_HTML_SPACE_PATTERN = "&nbsp;";

        private const string REPLACE_HTML_GREATER_PATTERN = "&gt;";
        private const string REPLACE_HTML_LESS_PATTERN = "&lt;";
        private const string REPLACE_HTML_AND_PATTERN = "&amp;";

        private string HTML2Text(string source)
        {
            try
            {
                var regEx = new Regex(REMOVE_HTML_REGEX_PATTERN);
                var lineBreakRegEx = new Regex(REPLACE_HTML_LINE_BREAK_PATTERN);
                var spaceRegEx = new Regex(REPLACE_HTML_SPACE_PATTERN);
                var greaterRegEx = new Regex(REPLACE_HTML_GREATER_PATTERN);
                var lessRegEx = new Regex(REPLACE_HTML_LESS_PATTERN);
                var andRegEx = new Regex(REPLACE_HTML_AND_PATTERN);

                var returnText = string.Empty;

                // Line breaks have to be replaced before the generic tag strip, which would
                // otherwise delete them. Example: "<p>A &amp; B</p>C" gives "A & B", a newline,
                // then "C".
                returnText = lineBreakRegEx.Replace(source, Environment.NewLine);
                returnText = regEx.Replace(returnText, string.Empty);
                returnText = spaceRegEx.Replace(returnText, " ");
                returnText = andRegEx.Replace(returnText, "&");
                returnText = greaterRegEx.Replace(returnText, ">");
                returnText = lessRegEx.Replace(returnText, "<");

                return returnText;
            }
            catch
            {
                // Any failure returns the input unchanged, with its markup.
                return source;
            }
        }
    }
}
