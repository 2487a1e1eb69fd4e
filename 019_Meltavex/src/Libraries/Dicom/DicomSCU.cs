/*
 * Base class for DICOM service users. It holds the calling AE title and a TcpClient that
 * subclasses open, and leaves the request exchange to SendRequest. Dispose closes that client.
 */
using System;
using System.Net.Sockets;

using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Storage;
using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom {
    public abstract class DicomSCU : IDisposable {
        public const string ImplementationVersionName = "MeltaVex 6.0";
        public const int ImplementationRoot = 114051;
        public const string ImplementationUID = "1.2.840.114051.6.0";
        protected string _callingAETitle;
        protected TcpClient _tcpClient;

        public abstract object SendRequest(string aeTitle, string ip, int port, DicomRequest request);

        // setup the AE title.
        protected DicomSCU(String callingAETitle) {
            _callingAETitle = callingAETitle;
        }


        public string CallingAETitle {
            get {
                return _callingAETitle;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The field is set to null after closing, so a second call skips the close.
        /// </summary>
        public virtual void Dispose() {
            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;
            }
        }


        #endregion
    }

}
