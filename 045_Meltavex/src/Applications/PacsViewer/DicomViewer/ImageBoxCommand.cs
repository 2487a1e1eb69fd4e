namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Command object for image box
    /// </summary>
    public class ImageBoxCommand
    {
        /// <summary>
        /// Status of a command processed by an image box.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Command was successful.
            /// </summary>
            Success,

            /// <summary>
            /// Unable to process command because of an error.
            /// </summary>
            Error,

            /// <summary>
            /// Command was canceled in the middle by the user.
            /// </summary>
            Canceled,

            /// <summary>
            /// Command was not recognized.
            /// </summary>
            UnknownCommand
        }

        #region Member Variables

        /// <summary>
        /// Command
        /// </summary>
        private uint _command;

        /// <summary>
        /// Parameters
        /// </summary>
        private object[] _parameters;

        /// <summary>
        /// Status of the command ( return value from a command process )
        /// </summary>
        private ImageBoxCommand.Status _status;

        /// <summary>
        /// Message describing the status of the command; default contents is an empty string.
        /// </summary>
        private string _message = string.Empty;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ImageBoxCommand class. 
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameters"></param>
        public ImageBoxCommand(uint command, object[] parameters)
        {
            // The command code is a bare number; HPEditImageBox reads 1 as the format chooser and
            // 7 as a layout rebuild.
            _command = command;
            _parameters = parameters;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Command
        /// </summary>
        public uint Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Parameters
        /// </summary>
        public object[] Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// The status of the command execution.  
        /// This result is only valid after the execution of the command 
        /// and before it is handed off to another.
        /// </summary>
        public ImageBoxCommand.Status CommandStatus
        {
            // Defaults to Success, the first value of the enum, until a handler sets it.
            get { return _status; }
            internal set { _status = value; }
        }

        /// <summary>
        /// The status message of the command execution.  
        /// This result is only valid after the execution of the command 
        /// and before it is handed off to another.
        /// </summary>
        public string CommandMessage
        {
            get { return _message; }
            internal set { _message = value; }
        }
        #endregion
    }
}
