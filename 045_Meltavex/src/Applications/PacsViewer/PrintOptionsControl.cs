using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Base of the print-wizard option pages (paper and DICOM film). The wizard sets the number of
    /// images to print and asks the page to copy its choices into the print job; the page tells
    /// whether the wizard may move on through EnableNextButton.
    /// </summary>
    public abstract class PrintOptionsControl : UserControl
    {
        private int _numImagesToPrint;

        /// <summary>
        /// Setting the count lets the page refresh its image and page totals.
        /// </summary>
        public int NumImagesToPrint
        {
            get { return _numImagesToPrint; }
            set
            {
                _numImagesToPrint = value;
                NumImagesToPrintChanged();
            }
        }

        /// <summary>
        /// Whether the wizard's Next button may be used with the page's current choices.
        /// </summary>
        public bool EnableNextButton { get; set; }

        /// <summary>
        /// Copies the page's choices into the job.
        /// </summary>
        public abstract void UpdatePrintJob(PrintJob pj);

        protected virtual void NumImagesToPrintChanged()
        {
        }
    }
}
