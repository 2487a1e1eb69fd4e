/*
 * Holds the paper print preferences that the options page reads on load and writes back when it
 * updates a job: the company lines, the grid size, the label and overlay flags, and the zoom type.
 */
namespace Meltavex.Applications.PacsViewer
{
    public class PaperPrintSettings
    {
        #region Fields

        /// <summary>
        /// Company strings are null until assigned. The options page assigns each one from a text
        /// box.
        /// </summary>
        private string companyName;
        private string companyVoiceNumber;
        private string companyFaxNumber;
        private string companyWebsite;
        /// <summary>
        /// A new instance defaults to a 1 x 1 grid with labels and overlays printed.
        /// </summary>
        private uint numRows = 1;
        private uint numColumns = 1;
        private bool printLabels = true;
        private bool printOverlays = true;
        #endregion

        #region Properties
        public string CompanyName
        {
            get { return this.companyName; }
            set { this.companyName = value; }
        }

        public string CompanyVoiceNumber
        {
            get { return this.companyVoiceNumber; }
            set { this.companyVoiceNumber = value; }
        }

        public string CompanyFaxNumber
        {
            get { return this.companyFaxNumber; }
            set { this.companyFaxNumber = value; }
        }

        public string CompanyWebsite
        {
            get { return this.companyWebsite; }
            set { this.companyWebsite = value; }
        }

        public uint NumRows
        {
            get { return this.numRows; }
            set { this.numRows = value; }
        }

        public uint NumColumns
        {
            get { return this.numColumns; }
            set { this.numColumns = value; }
        }

        public bool PrintLabels
        {
            get { return this.printLabels; }
            set { this.printLabels = value; }
        }

        public bool PrintOverlays
        {
            get { return this.printOverlays; }
            set { this.printOverlays = value; }
        }

        /// <summary>
        /// Left at the enum's default value until the options page stores fill or fit.
        /// </summary>
        public Meltavex.Dicom.ZoomType ZoomType { get; set; }
        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public PaperPrintSettings()
        {
        }
        #endregion
    } // PaperPrintSettings
} // Meltavex.Applications.PacsViewer
