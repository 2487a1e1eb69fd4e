using System;

namespace Meltavex.Pacs.Plugins.Interfaces
{
	/// <summary>
	/// PluginExceptions designate an exception within the Plugin code.  RecoverablePluginExceptions are thrown
	///  when there is a good way of recovering from an exception, for example if the exception is a network exception.
	/// </summary>
	[Serializable]
	public class RecoverablePluginException : Exception
	{
		/// <summary>
		/// Callers can tell this type apart from NonRecoverablePluginException to decide whether to
		/// retry.
		/// </summary>
		public RecoverablePluginException() { }
		public RecoverablePluginException(string message) : base(message) { }
		public RecoverablePluginException(string format, params object[] args) 
			: base(string.Format(format, args)) { }
		public RecoverablePluginException(string message, Exception innerException) 
			: base(message, innerException) { }
		public RecoverablePluginException(string format, Exception innerException, params object[] args) 
			: base(string.Format(format, args), innerException) { }
	}
}
