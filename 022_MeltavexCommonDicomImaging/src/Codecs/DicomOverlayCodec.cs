/*
 * Implements the codec interface with a Decode that takes a DicomFile and an Encode that takes a
 * Stream, each also taking codec parameters. Each method throws ArgumentNullException when either
 * argument is null and otherwise returns null, so callers receive no result stream from either
 * call.
 */
using System;
using System.IO;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomImaging.Codecs
{
    public class DicomOverlayCodec : IDicomDataCodec
    {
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

            Stream result = null;

            return result;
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

            Stream result = null;

            return result;
        }
    }
}
