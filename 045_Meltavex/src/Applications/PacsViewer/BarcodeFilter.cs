/*
 * Watches keyboard messages across the application for text framed by a preamble and a postamble,
 * as a keyboard barcode scanner types it, and opens the study whose accession number lies between
 * them. PreFilterMessage runs a small state machine. A key matching the preamble's first character
 * starts a capture, later keys are appended and swallowed, and the postamble ends the capture and
 * calls OpenStudy. The frame strings are loaded lazily from the primary archive's barcode service,
 * and until that succeeds no message is filtered.
 */
using System;
using System.Text;
using System.Windows.Forms;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Captures bar code scans from a keyboard scanner and adds the resulting study to the viewer.
    /// </summary>
    public class BarcodeFilter : IMessageFilter
    {
        /// <summary>
        /// Holds the last constructed filter, exposed through Instance; each new construction
        /// replaces it.
        /// </summary>
        private static BarcodeFilter instance;

        public BarcodeFilter()
        {
            instance = this;
            // Initialize also runs again on every message, so an archive that is unreachable here
            // is retried later.
            Initialize();
        }

        public static BarcodeFilter Instance
        {
            get { return instance; }
        }

        public bool FilteringBarcode
        {
            get { return filteringBarcode; }
        }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            // Until the frame strings have been loaded, every message passes through untouched.
            if (!Initialize())
            {
                return false;
            }

            // 0x0100 is the Windows key-down message, and the virtual key code arrives in WParam.
            if (m.Msg == 0x0100)
            {
                char c = GetCharFromKeyCode((int)m.WParam.ToInt64());

                // A space stands for Shift or an unmapped key; such keys never enter the buffer
                // and are passed on.
                if (c == ' ')
                {
                    return false;
                }

                // The unsigned subtraction keeps the gap right across a TickCount wraparound. For
                // example, lastTick 1000 and now 3500 gives 2500, which is over 2000 ms and
                // abandons the stalled capture.
                uint tickDiff = (uint)(Environment.TickCount - (int)lastTick);

                if (tickDiff > 2000)
                {
                    capturedText.Length = 0;
                    filteringBarcode = false;
                }

                if (filteringBarcode)
                {
                    capturedText.Append(c);

                    // This is checked after every character, so capture ends on the keystroke that
                    // completes the postamble.
                    if (capturedText.ToString().IndexOf(postamble) >= 0)
                    {
                        string s = capturedText.ToString();
                        capturedText.Length = 0;

                        // The preamble is searched again because capture started on its first
                        // character alone, which an ordinary keystroke could also match.
                        int i1 = s.IndexOf(preamble);
                        int i2 = s.IndexOf(postamble);

                        if (i1 >= 0 && i2 >= 0)
                        {
                            // With the defaults, a captured "$$A123\r" gives i1 = 2 after the skip
                            // and i2 = 6, so Substring(2, 4) yields "A123".
                            i1 += preamble.Length;
                            s = s.Substring(i1, i2 - i1).Trim();

                            try
                            {
                                OpenStudy(s);
                            }
                            catch (Exception ex)
                            {
                                App.Instance.ShowError((DataSource)null, Strings.BarcodeFilter0003, new StudyContext { Accession = s }, ex);
                            }
                        }
                        filteringBarcode = false;
                        // Returning true swallows the final keystroke too, so the focused control
                        // never sees the scanned text.
                        return true;
                    }

                    // The timeout is measured from the last accepted character, so only a pause
                    // between keystrokes ends a capture.
                    lastTick = (uint)Environment.TickCount;
                }
                else if (c == preamble[0])
                {
                    // Only the preamble's first character is needed to begin; the full preamble is
                    // checked once the postamble arrives.
                    filteringBarcode = true;
                    capturedText.Length = 0;
                    capturedText.Append(c);
                    lastTick = (uint)Environment.TickCount;
                }

                // While capturing, each keystroke is swallowed, including the one that started it;
                // otherwise keys pass through.
                return filteringBarcode;
            }
            else if (m.Msg == 0x0101)
            {
                // Key-up (0x0101) is watched only to clear the Shift state that GetCharFromKeyCode
                // set.
                int keyCode = (int)m.WParam.ToInt64();

                if (keyCode == (int)Keys.ShiftKey)
                {
                    shiftDown = false;
                }
            }

            return false;
        }

        private bool Initialize()
        {
            if (!initialized)
            {
                // Exceptions from the service are swallowed, leaving initialized false so a later
                // message retries the load.
                try
                {
                    if (App.Instance.DataSources.IsPrimaryArchiveAvailable)
                    {
                        IBarcodeData baseService = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<IBarcodeData>();

                        preamble = baseService.BarcodePreamble;

                        // An empty string from the service falls back to the default preamble, and
                        // the same is done below for the postamble.
                        if (preamble.Length == 0)
                        {
                            preamble = "$$";
                        }

                        postamble = baseService.BarcodePostamble;

                        if (postamble.Length == 0)
                        {
                            postamble = "\r";
                        }

                        initialized = true;
                    }
                }
                catch
                {
                }
            }

            return initialized;
        }


        /// <summary>
        /// Builds a patient-studies filter holding only the accession and hands it to MainForm.Open
        /// with all connected data sources.
        /// </summary>
        private void OpenStudy(string accession)
        {
            PatientStudiesFilter filter = new PatientStudiesFilter();
            filter.Accession = accession;
            MainForm.Open(App.Instance.DataSources.ConnectedDataSources, filter);
        }

        private bool initialized;
        private bool filteringBarcode;
        private bool shiftDown;
        private StringBuilder capturedText = new StringBuilder(50);
        private string preamble = "$$";
        private string postamble = "\r";
        private uint lastTick;

        /// <summary>
        /// Maps a key code to a character and applies the tracked Shift state to letters and the
        /// digit row. Shift itself and unmapped keys yield a space, which the caller ignores.
        /// </summary>
        private char GetCharFromKeyCode(int keyCode)
        {
            Keys keyEnum = (Keys)keyCode;

            if (keyEnum == Keys.ShiftKey)
            {
                shiftDown = true;
                return ' ';
            }

            if (keyEnum == Keys.Return)
            {
                return '\r';
            }
            else if ((keyEnum == Keys.Subtract) || (keyEnum == Keys.OemMinus))
            {
                return '-';
            }
            else if ((keyEnum == Keys.Add) || (keyEnum == Keys.Oemplus))
            {
                return '+';
            }
            else if (keyEnum == Keys.Multiply)
            {
                return '*';
            }
            else if ((keyCode >= (int)Keys.A) && (keyCode <= (int)Keys.Z))
            {
                // Letter codes are contiguous, so Keys.C becomes 'a' + 2 = 'c', or 'C' while Shift
                // is held.
                char c = (char)(keyCode - (int)Keys.A + (int)'a');

                if (shiftDown)
                {
                    c = Char.ToUpper(c);
                }

                return c;
            }
            else if ((keyCode >= (int)Keys.D0) && (keyCode <= (int)Keys.D9))
            {
                if (shiftDown)
                {
                    switch (keyEnum)
                    {
                        case Keys.D0: return ')';
                        case Keys.D1: return '!';
                        case Keys.D2: return '@';
                        case Keys.D3: return '#';
                        case Keys.D4: return '$';
                        case Keys.D5: return '%';
                        case Keys.D6: return '^';
                        case Keys.D7: return '&';
                        case Keys.D8: return '*';
                        case Keys.D9: return '(';
                    }
                }

                // Without Shift, Keys.D7 gives '0' + 7 = '7'.
                return (char)((int)'0' + (keyCode - (int)Keys.D0));
            }

            return ' ';
        }
    }
}
