using System;

namespace DalvoNor
{
	/// <summary>
	/// This exception signifies that the message at hand has a body with an out-of-sync state.
	/// </summary>
	public class InvalidMessageStateException : Exception
	{
		/// <summary>
		/// Create a new sans-parameter exception.
		/// </summary>
		public InvalidMessageStateException()
		{}

		/// <summary>Creates an exception specific to the message content.</summary>
		/// <param name="message">Message to attach.</param>
		public InvalidMessageStateException(String message) : base(message) {}
	}
}
