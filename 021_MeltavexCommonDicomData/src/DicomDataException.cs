using System;

namespace Meltavex.Common.DicomData
{
	/// <summary>
	/// Thrown when DICOM data, most often pixel data, cannot be read, decoded or converted; the
	/// error code tells the kind of failure.
	/// </summary>
	public class DicomDataException : Exception
	{
		public DicomDataException(string msg, DicomDataExceptionErrorCodes errorCode) : base(msg)
		{
			this.ErrorCode = errorCode;
		}

		public DicomDataExceptionErrorCodes ErrorCode { get; private set; }
	}
}
