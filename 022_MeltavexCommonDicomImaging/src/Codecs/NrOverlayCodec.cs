using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Codecs
{
	/// <summary>
	/// Encode and decode functions designed to support the Meltavex overlay formatting for lossless
	/// pixel data overlays.
	/// </summary>
	public class NrOverlayCodec : IDicomDataCodec
	{
		#region IDicomComponentConverter-Functions

		/// <summary>
		/// Validates its arguments and then always returns null; no overlay data is produced.
		/// </summary>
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

			return null;
		}

		/// <summary>
		/// Validates its arguments and then always returns null.
		/// </summary>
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
		#endregion IDicomComponentConverter-Functions
	}
}
