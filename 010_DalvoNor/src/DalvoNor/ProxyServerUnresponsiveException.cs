using System;

namespace DalvoNor
{
	/// <summary>
	/// This exception signifies that the proxy server did not respond.
	/// </summary>
	public class ProxyServerUnresponsiveException : Exception
	{
		/// <summary>
		/// Create a new sans-parameter exception.
		/// </summary>
		public ProxyServerUnresponsiveException()
		{ }

		/// <summary>Creates an exception with the given message.</summary>
		/// <param name="message">Message to attach.</param>
		public ProxyServerUnresponsiveException(String message) : base(message) {}
	}
}
