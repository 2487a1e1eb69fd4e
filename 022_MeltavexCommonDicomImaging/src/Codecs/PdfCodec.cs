/*
 * Handles PDF encapsulation under the IDicomDataCodec interface. Decode and Encode each throw
 * ArgumentNullException when either argument is null. Otherwise they return null without reading
 * the dataset or stream.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Codecs
{
	/// <summary>
	/// Encode and decode functions designed to support the PDF encapsulation.
	/// </summary>
	public class PdfCodec : IDicomDataCodec
	{
		#region IDicomDataCodec-Functions

		public Stream Decode(DicomFile dataset, DicomDataCodecIOD parameters)
		{
			if (dataset == null)
			{
				throw new ArgumentNullException("dataset");
			}
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			// A null return is the only outcome other than an exception, so callers must handle a
			// missing result stream.
			return null;
		}

		public Stream Encode(Stream stream, DicomDataCodecIOD parameters)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			return null;
		}
		#endregion IDicomDataCodec-Functions
	}
}
