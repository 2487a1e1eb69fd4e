using System;

namespace Meltavex.Common.DicomData
{
	/// <summary>
	/// Thrown when an element other than the expected one is encountered.
	/// </summary>
	public sealed class UnexpectedElementException: Exception
	{
		private VrDictionary.Tags expectedElement;
		public UnexpectedElementException(string msg, VrDictionary.Tags expected) : base(msg)
		{
			this.ExpectedElement = expected;
		}

		public VrDictionary.Tags ExpectedElement
		{
			get
			{
				return expectedElement;
			}
			// The private setter means the expected tag can only be set through the constructor.
			private set
			{
				expectedElement = value;
			}
		}
	}
}
