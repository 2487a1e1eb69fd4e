using System;

namespace Meltavex.Pacs.Plugins.Interfaces
{
	/// <summary>
	/// PluginExceptions designate an exception within the Plugin code.  NonRecoverablePluginExceptions are thrown
	///  when there is no good way of recovering from an exception.
	/// </summary>
	[Serializable]
	public class NonRecoverablePluginException : Exception
	{
		/// <summary>
		/// Serializable so it can cross AppDomain boundaries back to the host.
		/// </summary>
		public NonRecoverablePluginException() { }
		public NonRecoverablePluginException(string message) : base(message) { }
		/// <summary>
		/// The format overloads run string.Format, so braces in a literal message must be doubled.
		/// </summary>
		public NonRecoverablePluginException(string format, params object[] args) : base(string.Format(format, args)) { }
		public NonRecoverablePluginException(string message, Exception innerException) : base(message, innerException) { }
		public NonRecoverablePluginException(string format, Exception innerException, params object[] args) : base(string.Format(format, args), innerException) { }
	}
}
