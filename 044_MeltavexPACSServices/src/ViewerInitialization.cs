/*
 * Serializable settings bag that carries the server address and port, an optional authentication
 * ticket, a patient and study filter, an indirect user name, and Guid and Salt strings. Every
 * property only stores and returns its value, with no checks.
 */
using System;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Serializable object to be used when invoking the viewer exe.
    /// </summary>
    [Serializable]
    public class ViewerInitialization
    {
        /// <summary>
        /// Null when no authentication ticket has been supplied.
        /// </summary>
        private Guid? _ticket;
        private PatientStudiesFilter _patientStudiesFilterCriteria;
        private string _server;
        private UInt16 _port;
        private string _indirectUserName;

        /// <summary>
        /// Public field that is separate from the PatientStudiesFilterCriteria property and its
        /// private backing field; setting one leaves the other unchanged.
        /// </summary>
        public PatientStudiesFilter PatientStudiesFilter;

        public string IndirectUserName
        {
            get
            {
                return _indirectUserName;
            }
            set
            {
                _indirectUserName = value;
            }
        }

        public UInt16 Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        public string Server
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
            }
        }

        public PatientStudiesFilter PatientStudiesFilterCriteria
        {
            get
            {
                return _patientStudiesFilterCriteria;
            }
            set
            {
                _patientStudiesFilterCriteria = value;
            }
        }

        public Guid? AuthenticationTicket
        {
            get
            {
                return _ticket;
            }
            set
            {
                _ticket = value;
            }
        }

        #region TMS-172

        /// <summary>
        /// Guid and Salt are auto-properties of type string.
        /// </summary>
        public string Guid { get; set; }

        public string Salt { get; set; }

        #endregion
    }
}
