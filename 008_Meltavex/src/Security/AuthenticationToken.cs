using System;
using System.Runtime.Remoting.Messaging;

namespace Meltavex.Security
{
    /// <summary>
    /// The session a PACS server gives a user at login. Once attached with
    /// <see cref="AuthenticationHelper.Attach"/> it travels with every remoting call of the thread,
    /// so the server knows who calls.
    /// </summary>
    [Serializable]
    public class AuthenticationToken : ILogicalThreadAffinative
    {
        /// <summary>
        /// The server's id of the session.
        /// </summary>
        public Guid TokenID { get; set; }

        /// <summary>
        /// The user logged in.
        /// </summary>
        public UserInfo UserInformation { get; set; }

        /// <summary>
        /// When the session ends unless activity is reported (UTC).
        /// </summary>
        public DateTime Expires { get; set; }

        [NonSerialized]
        private string _hostName;

        [NonSerialized]
        private int _port;

        /// <summary>
        /// The server that gave the token.
        /// </summary>
        public string HostName
        {
            get { return _hostName; }
            set { _hostName = value; }
        }

        /// <summary>
        /// The remoting port of the server that gave the token.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
    }
}
