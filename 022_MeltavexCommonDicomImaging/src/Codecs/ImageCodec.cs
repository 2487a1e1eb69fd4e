/*
 * Defines the shared base for pixel-data codecs: Decode checks its arguments, wraps the dataset in
 * an ImagePixelModuleIOD and fetches the requested frame's pixel stream. It rewinds that stream,
 * rejects it if it is missing or empty, then passes it to the subclass's DecodePixelData with the
 * module and the transfer syntax from the file meta data. Encode checks its arguments and forwards
 * to EncodePixelData. The explicit IDicomDataCodec members adapt the general interface by casting
 * with "as", and ClonePixelModule lets subclasses copy image-pixel attributes between modules.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Codecs
{
    /// <summary>
    /// Subclasses supply only the two abstract hooks; argument checks, frame lookup and stream
    /// rewinding happen here before either hook runs.
    /// </summary>
    public abstract class ImageCodec : IDicomDataCodec
    {
        #region Private-Variables

        /// <summary>
        /// Backing fields for DecodeFilters and EncodeFilters; the setters store any value,
        /// including null, without checks.
        /// </summary>
        private IPixelDataFilter m_DecodeFilters;
        private IPixelDataFilter m_EncodeFilters;
        #endregion Private-Variables
        #region Public-Properties

        public IPixelDataFilter DecodeFilters
        {
            get
            {
                return m_DecodeFilters;
            }
            set
            {
                m_DecodeFilters = value;
            }
        }

        public IPixelDataFilter EncodeFilters
        {
            get
            {
                return m_EncodeFilters;
            }
            set
            {
                m_EncodeFilters = value;
            }
        }
        #endregion Public-Properties
        #region Public-Functions

        public PixelDataStream Decode(DicomFile dataset, PixelDataDecoderIOD parameters)
        {
            if (dataset == null)
            {
                throw new ArgumentNullException("dataset");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            ImagePixelModuleIOD pixelModule = new ImagePixelModuleIOD(dataset.DataSet);
            pixelModule.Owned = false;
            //
            // Extract the pixel-data of the requested frame; an exception is
            // thrown when it is missing or empty.
            bool rawBufferValid = false;
            Stream pixelDataStream = null;
            if (pixelModule.Exists(Tags.PixelData))
            {
				// FrameNumber is narrowed to Int32 before the lookup, so the module returns the
				// stream for that single frame rather than for all pixel data.
				pixelDataStream = pixelModule.PixelData((Int32)parameters.FrameNumber);
                if (pixelDataStream != null)
                {
					// Rewinding matters because subclasses read Length bytes from the current
					// position; a stream left part-way through would give a short or misaligned
					// read.
					pixelDataStream.Position = 0;
                    rawBufferValid = pixelDataStream.Length > 0;
                }
            }
            if (!rawBufferValid)
            {
                throw new DicomDataException("Pixel-data not found.", DicomDataExceptionErrorCodes.MissingRequiredAttribute);
            }

            // The transfer syntax comes from the file meta data, not the dataset, and subclasses
            // use it to reject syntaxes they cannot decode.
            return DecodePixelData(pixelDataStream, pixelModule, dataset.MetaData.Tsn, parameters);
        }

        public PixelDataStream Encode(PixelDataStream pixelDataStream, PixelDataEncoderIOD parameters)
        {
            if (pixelDataStream == null)
            {
                throw new ArgumentNullException("pixelDataStream");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            return EncodePixelData(pixelDataStream, parameters);
        }
        #endregion Public-Functions
        #region IDicomDataCodec-Members

        Stream IDicomDataDecoder.Decode(DicomFile dataset, DicomDataCodecIOD parameters)
        {
            // If parameters is not a PixelDataDecoderIOD, the "as" cast yields null and Decode
            // throws ArgumentNullException for "parameters", not an invalid-cast error.
            return Decode(dataset, parameters as PixelDataDecoderIOD);
        }

        Stream IDicomDataEncoder.Encode(Stream stream, DicomDataCodecIOD parameters)
        {
            // A stream that is not a PixelDataStream becomes null here, so Encode reports
            // ArgumentNullException for "pixelDataStream" even though a stream was passed.
            return Encode(stream as PixelDataStream, parameters as PixelDataEncoderIOD);
        }
        #endregion IDicomDataCodec-Members
        #region Protected-Functions

        /// <summary>
        /// The scalar attributes are assigned directly. Each optional element (the red, green and
        /// blue palette data and descriptors, the ICC profile and the pixel aspect ratio) is copied
        /// only when src has it. Any dst copy is removed first, and a clone of src's element is
        /// then added, so dst holds its own copy of src's value. When src lacks an element, dst
        /// keeps whatever it already had.
        /// </summary>
        protected void ClonePixelModule(ImagePixelModuleIOD src, ImagePixelModuleIOD dst)
        {
            dst.BitsAllocated = src.BitsAllocated;
            dst.BitsStored = src.BitsStored;
            dst.Columns = src.Columns;
            dst.HighBit = src.HighBit;
            dst.LargestImagePixelValue = src.LargestImagePixelValue;
            dst.PhotometricInterpretation = src.PhotometricInterpretation;
            dst.PixelDataProviderURL = src.PixelDataProviderURL;
            dst.PixelRepresentation = src.PixelRepresentation;
            dst.PlanarConfiguration = src.PlanarConfiguration;
            dst.Rows = src.Rows;
            dst.SamplesPerPixel = src.SamplesPerPixel;
            dst.SmallestImagePixelValue = src.SmallestImagePixelValue;
            if (src.BaseElementList.Exists(Tags.BluePaletteColorLookupTableData))
            {
                if (dst.BaseElementList.Exists(Tags.BluePaletteColorLookupTableData))
                {
                    dst.BaseElementList.Remove(Tags.BluePaletteColorLookupTableData);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.BluePaletteColorLookupTableData).Clone());
            }
            if (src.BaseElementList.Exists(Tags.BluePaletteColorLookupTableDescriptor))
            {
                if (dst.BaseElementList.Exists(Tags.BluePaletteColorLookupTableDescriptor))
                {
                    dst.BaseElementList.Remove(Tags.BluePaletteColorLookupTableDescriptor);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.BluePaletteColorLookupTableDescriptor).Clone());
            }
            if (src.BaseElementList.Exists(Tags.GreenPaletteColorLookupTableData))
            {
                if (dst.BaseElementList.Exists(Tags.GreenPaletteColorLookupTableData))
                {
                    dst.BaseElementList.Remove(Tags.GreenPaletteColorLookupTableData);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.GreenPaletteColorLookupTableData).Clone());
            }
            if (src.BaseElementList.Exists(Tags.GreenPaletteColorLookupTableDescriptor))
            {
                if (dst.BaseElementList.Exists(Tags.GreenPaletteColorLookupTableDescriptor))
                {
                    dst.BaseElementList.Remove(Tags.GreenPaletteColorLookupTableDescriptor);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.GreenPaletteColorLookupTableDescriptor).Clone());
            }
            if (src.BaseElementList.Exists(Tags.RedPaletteColorLookupTableData))
            {
                if (dst.BaseElementList.Exists(Tags.RedPaletteColorLookupTableData))
                {
                    dst.BaseElementList.Remove(Tags.RedPaletteColorLookupTableData);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.RedPaletteColorLookupTableData).Clone());
            }
            if (src.BaseElementList.Exists(Tags.RedPaletteColorLookupTableDescriptor))
            {
                if (dst.BaseElementList.Exists(Tags.RedPaletteColorLookupTableDescriptor))
                {
                    dst.BaseElementList.Remove(Tags.RedPaletteColorLookupTableDescriptor);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.RedPaletteColorLookupTableDescriptor).Clone());
            }
            if (src.BaseElementList.Exists(Tags.ICCProfile))
            {
                if (dst.BaseElementList.Exists(Tags.ICCProfile))
                {
                    dst.BaseElementList.Remove(Tags.ICCProfile);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.ICCProfile).Clone());
            }
            if (src.BaseElementList.Exists(Tags.PixelAspectRatio))
            {
                if (dst.BaseElementList.Exists(Tags.PixelAspectRatio))
                {
                    dst.BaseElementList.Remove(Tags.PixelAspectRatio);
                }
                dst.BaseElementList.Add(src.BaseElementList.Get(Tags.PixelAspectRatio).Clone());
            }
        }

        /// <summary>
        /// Called only with a non-null, non-empty stream rewound to position 0; the shown
        /// implementations may return null when their library produces no image.
        /// </summary>
        protected abstract PixelDataStream DecodePixelData(Stream pixelData, ImagePixelModuleIOD pixelModule, TransferSyntax tsn, PixelDataDecoderIOD parameters);

        /// <summary>
        /// Called only after both arguments pass their null checks; implementations return a new
        /// stream rather than changing the input in place.
        /// </summary>
        protected abstract PixelDataStream EncodePixelData(PixelDataStream pixelData, PixelDataEncoderIOD parameters);
        #endregion Protected-Functions
    }
}
