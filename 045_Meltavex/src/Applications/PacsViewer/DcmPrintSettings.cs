/*
 * Holds the print dialog settings: the last selected printer, label and overlay switches, the zoom
 * type, and one PrinterSettings record per printer. The records live in a Hashtable keyed by
 * printer ID. The SettingsForPrinters array property copies them in and out, and
 * GetPrinterSettings and SetPrinterSettings read and write one record at a time.
 */
using Meltavex.PACS.Services;
using System.Collections;
using Meltavex.Dicom;

namespace Meltavex.Applications.PacsViewer
{
    public class DcmPrintSettings
    {
        public DcmPrintSettings()
        {
        }

        #region Public Properties

        /// <summary>
        /// Starts at -1, the same value a PrinterSettings record uses as its default printer ID.
        /// </summary>
        private int printerID = -1;

        /// <summary>
        /// The ID of the printer that was last selected
        /// </summary>
        public int SelectedPrinterID
        {
            get { return this.printerID; }
            set { this.printerID = value; }
        }

        private bool printLabels = true;

        /// <summary>
        /// Include image labels with print job
        /// </summary>
        public bool PrintLabels
        {
            get { return this.printLabels; }
            set { this.printLabels = value; }
        }
        
        private bool printOverlays = true;

        /// <summary>
        /// Include image overlays with print job
        /// </summary>
        public bool PrintOverlays
        {
            get { return this.printOverlays; }
            set { this.printOverlays = value; }
        }

        public ZoomType ZoomType { get; set; }

        /// <summary>
        /// Maps a printer ID to its PrinterSettings; initial capacity 4 and load factor 1.
        /// </summary>
        private Hashtable printerSettings = new Hashtable(4, 1);

        public PrinterSettings[] SettingsForPrinters
        {
            set
            {
                // Setting the array replaces all stored records, and when two records share an ID
                // the later one wins. A null array throws when foreach starts.
                printerSettings.Clear();
                foreach (PrinterSettings setting in value)
                {
                    this.SetPrinterSettings(setting);
                }
            }

            // Returns the records in the Hashtable's enumeration order, which need not match the
            // order they were set in; an empty table gives an empty array.
            get
            {
                PrinterSettings[] settings = new PrinterSettings[this.printerSettings.Count];
                IDictionaryEnumerator enumerator = this.printerSettings.GetEnumerator();
                int i = 0;

                while (enumerator.MoveNext())
                {
                    settings[i] = (PrinterSettings)enumerator.Value;
                    i++;
                }

                return settings;
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// A printer with no stored record gets a new record with default values and the given ID;
        /// that record is not stored until SetPrinterSettings is called.
        /// </summary>
        public PrinterSettings GetPrinterSettings(int printerID)
        {
            PrinterSettings retVal = (PrinterSettings)this.printerSettings[printerID];

            if (retVal == null)
            {
                retVal = new PrinterSettings(printerID);
            }

            return retVal;
        }

        /// <summary>
        /// Stores the settings for the printer with the ID given in the settings
        /// </summary>
        /// <remarks>
        /// If the printer already has some settings, then these settings
        /// will be overwritten.
        /// </remarks>
        /// <param name="settings">The settings to store for the printer</param>
        public void SetPrinterSettings(PrinterSettings settings)
        {
            // The key is the record's own printerID field, so changing that field after storing
            // does not move the record.
            this.printerSettings[settings.printerID] = settings;
        }

        #endregion
        #region Helper Classes

        /// <summary>
        /// Per-printer film options with public fields; the defaults below are what
        /// GetPrinterSettings hands back for an unknown printer.
        /// </summary>
        public class PrinterSettings
        {
            public PrinterSettings()
            {
            }

            public PrinterSettings(int printerID)
            {
                this.printerID = printerID;
            }

            /// <summary>
            /// Stays -1 when the parameterless constructor is used, which makes it the Hashtable
            /// key -1 once stored.
            /// </summary>
            public int printerID = -1;
            public bool trueSize;
            public PrinterOptions.FilmOrientations filmOrientation = PrinterOptions.FilmOrientations.Portrait;
            public PrinterOptions.PrintPriorities priority = PrinterOptions.PrintPriorities.Med;
            public PrinterOptions.BorderDensities borderDensity = PrinterOptions.BorderDensities.Black;
            public PrinterOptions.SmoothingTypes smoothingType = PrinterOptions.SmoothingTypes.None;
            public PrinterOptions.MagnificationTypes magType = PrinterOptions.MagnificationTypes.None;
            public PrinterOptions.MediumTypes mediumType = PrinterOptions.MediumTypes.Blue_Film;
            public PrinterOptions.FilmSizes filmSize = PrinterOptions.FilmSizes._14inX17in;
            public bool print8Bit = true;
            public uint numRows = 1;
            public uint numColumns = 1;
            public PrinterOptions.FilmDestinations filmDestination = PrinterOptions.FilmDestinations.PROCESSOR;
        }

        #endregion
    }
}
