/*
 * Relays the capture callbacks of the imaging component to its own events. OnBeginCapture and
 * OnEndCapture bracket a capture and raise BeginCapture and EndCapture. Each OnAcceptImage call in
 * between makes sure the bytes carry the DICM marker at offset 128 and then passes them to
 * ImageCaptured subscribers. SelectionStateInformation supplies a series number and UID derived
 * from the current UTC time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.Libraries.Viewer.Extensions.Resources;
using Voxar3D_ActiveX_Client;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    internal class CaptureManager : IPvCaptureEvents
    {
        #region fields

        /// <summary>
        /// Empty means no directory has been chosen; OnBeginCapture then replaces it with the
        /// application startup folder.
        /// </summary>
        private string _captureDirectory = string.Empty;

        #endregion

        #region constructors / destructors

        internal CaptureManager() { }

        #endregion

        #region events

        public event ImageCapturedHandler ImageCaptured;
        public event CaptureHandler BeginCapture;
        public event CaptureHandler EndCapture;

        #endregion

        #region methods

        /// <summary>
        /// With no subscribers nothing happens, and OnAcceptImage still reports the image as
        /// accepted.
        /// </summary>
        protected void OnImageCaptured(byte[] dicomImage)
        {
            if (ImageCaptured != null)
                ImageCaptured(dicomImage);
        }

        #endregion

        #region IPvCaptureEvents Members

        #region properties

        internal string CaptureDirectory
        {
            set
            {
                _captureDirectory = value;
                // Trims every trailing backslash and then adds exactly one, so "out", "out\" and
                // "out\\" are all stored as "out\". An empty value becomes a lone backslash, and a
                // null value throws.
                _captureDirectory = _captureDirectory.TrimEnd("\\".ToCharArray());
                _captureDirectory += "\\";
            }
            get
            {
                return _captureDirectory;
            }
        }

        #endregion

        #region methods

        public void SelectionStateInformation(string studyUid, out string seriesUid, out int seriesNum)
        {
            DateTime dateTimeNow = DateTime.UtcNow;
            int id = 0;
            // Builds a mixed-radix count: each step multiplies by the size of the next smaller
            // unit and then adds that unit. Two calls one second apart differ by 1, and two calls
            // one minute apart differ by 60. Calls within the same second get the same value.
            id = dateTimeNow.Year - 2000;
            id *= 12;
            id += dateTimeNow.Month;
            id *= 31;
            id += dateTimeNow.Day;
            id *= 24;
            id += dateTimeNow.Hour;
            id *= 60;
            id += dateTimeNow.Minute;
            id *= 60;
            id += dateTimeNow.Second;

            // This value must always be incremented to produce new instances
            seriesNum = id;

            seriesUid = "2.16.124.113543.6003" +
                        id.ToString();
        }

        public void OnAcceptImage(
            Object dicomImage,
            bool includesMetaHeader,
            bool isSelectionStateFile,
            eEndian endian,
            eDicomEncoding dicomEncoding,
            out bool cancelOperation)
        {
            // The cast requires the caller to pass a byte array; any other type throws
            // InvalidCastException.
            byte[] image = (byte[])dicomImage;

            // Check to see if the 'DICM' tag is in the right spot
            if (image[128] != 'D' ||
                image[129] != 'I' ||
                image[130] != 'C' ||
                image[131] != 'M')
            {
                // Prepends 132 bytes, a zero-filled 128-byte preamble followed by "DICM", so a
                // 1000-byte image becomes 1132 bytes with the original bytes starting at offset
                // 132.
                byte[] newArray = new byte[image.Length + 132];
                newArray[128] = (byte)'D';
                newArray[129] = (byte)'I';
                newArray[130] = (byte)'C';
                newArray[131] = (byte)'M';
                image.CopyTo(newArray, 132);
                image = newArray;
            }

            if (includesMetaHeader)
            {
                try
                {
                    OnImageCaptured(image);
                    cancelOperation = false;
                }
                catch (Exception e)
                {
                    // A throwing subscriber cancels the operation and shows the formatted failure
                    // message, instead of letting the exception reach the caller.
                    cancelOperation = true;
                    MessageBox.Show(string.Format(Strings.CaptureManager_CaptureFailed, e.Message));
                }
            }
            else
            {
                // Images without a meta header never reach subscribers, and the operation is
                // cancelled.
                cancelOperation = true;
            }
        }

        public void OnBeginCapture(int numberOfImages)
        {
            if (BeginCapture != null)
                BeginCapture();

            if (_captureDirectory == string.Empty)
            {
                _captureDirectory = string.Format(@"{0}\\",
                                                  System.Windows.Forms.Application.StartupPath);
            }
        }

        public void OnEndCapture(eCaptureOperationStatus endStatus)
        {
            if (EndCapture != null)
                EndCapture();
        }

        #endregion

        #endregion
    }
}
