/*
 * Splits a single-valued PixelData element into one value per frame and sets NumberOfFrames to the
 * resulting value count. For compressed transfer syntaxes it reads a table of 32-bit frame lengths
 * and then each frame's bytes. For uncompressed data it derives a fixed frame size from the image
 * attributes and cuts the stream into equal pieces. PixelData that already holds more than one
 * value is left alone, so running the repairer again changes nothing.
 */
using System.Collections.Generic;
using System.IO;

namespace Meltavex.Common.DicomData
{
    public sealed class EncapsulatedPixelDataRepairer : IDicomFileRepairer
    {
        public void Repair(DicomFile df) {
            Element pixData = df.DataSet.Get(VrDictionary.Tags.PixelData);
            Element numFrames = df.DataSet.Get(VrDictionary.Tags.NumberOfFrames);
            // Without NumberOfFrames one frame is assumed; a compressed one-frame file is then
            // left untouched, while uncompressed data is still rewritten as a single frame value.
            uint nf = 1;

            if (numFrames != null) {
                nf = (uint)numFrames.GetValue(0);
            }

            if (pixData != null) {
                if (df.MetaData.Tsn.Compressed) {
                    if (!this.AlreadyExplodedEncapsulatedPixelData(df)) {
                        if (nf > 1) {
                            BinaryReader reader = new BinaryReader(pixData.GetValue(0) as Stream);

                            // Each length takes 4 bytes, so the bytes left divided by 4 caps the
                            // frame count; with 10 bytes left, at most 2 frames pass.
                            if (nf > (reader.BaseStream.Length - reader.BaseStream.Position) / 4) {
                                throw new InvalidDataException("NumberOfFrames exceeds the available pixel data.");
                            }

                            uint[] lens = new uint[nf];
                            for (int i = 0; i < nf; ++i) {
                                lens[i] = reader.ReadUInt32();
                            }

                            Element newPixData = new Element(pixData.Tag, pixData.VR);
                            for (int i = 0; i < nf; ++i) {
                                // Checked before the int cast and ReadBytes, so a length larger
                                // than the remaining data fails here instead of yielding a short
                                // frame.
                                if (lens[i] > reader.BaseStream.Length - reader.BaseStream.Position) {
                                    throw new InvalidDataException("Frame length exceeds the available pixel data.");
                                }
                                newPixData.Add(reader.ReadBytes((int)lens[i]));
                            }

                            df.DataSet.Remove(VrDictionary.Tags.PixelData);
                            df.DataSet.Add(newPixData);
                            // NumberOfFrames is created as an IS element when missing and
                            // overwritten otherwise, so it ends up equal to the number of split
                            // values.
                            if (numFrames == null) {
                                numFrames = new Element(VrDictionary.Tags.NumberOfFrames, VR.IS, newPixData.VM);
                                df.DataSet.Add(numFrames);
                            } else {
                                numFrames.SetValue(0, newPixData.VM);
                            }
                        }
                    }
                } else {
                    if (!this.AlreadyExplodedEncapsulatedPixelData(df)) {
                        int cols = (int)df.DataSet.Get(VrDictionary.Tags.Columns).GetValue(0);
                        int rows = (int)df.DataSet.Get(VrDictionary.Tags.Rows).GetValue(0);
                        int bitsAlloc = (int)df.DataSet.Get(VrDictionary.Tags.BitsAllocated).GetValue(0);
                        int samplesPerPixel = (int)df.DataSet.Get(VrDictionary.Tags.SamplesPerPixel).GetValue(0);

                        // Bits are rounded up to whole bytes per sample before multiplying: 512
                        // columns x 512 rows x ((12+7)/8 = 2) x 1 sample gives 524288 bytes per
                        // frame. The long cast keeps the product from wrapping before the range
                        // check.
                        long frameLength = (long)cols * rows * ((bitsAlloc + 7) / 8 * samplesPerPixel);

                        Stream s = pixData.GetValue(0) as Stream;
                        // Rejects sizes that can't be an array length, zero-sized frames when
                        // several are claimed, and frame totals longer than the stream.
                        if (frameLength < 0 || frameLength > int.MaxValue || (frameLength == 0 && nf > 1) || nf * frameLength > s.Length) {
                            throw new InvalidDataException("Image dimensions or NumberOfFrames exceed the available pixel data.");
                        }
                        int singlePixDataLength = (int)frameLength;
                        // Rewinds so frames are cut from byte 0 whatever position earlier reads
                        // left the stream at.
                        s.Position = 0;
                        Element newPixData = new Element(pixData.Tag, pixData.VR);
                        for (uint i = 0; i < nf; ++i) {
                            byte[] data = new byte[singlePixDataLength];
                            s.Read(data, 0, data.Length);
                            newPixData.Add(data);
                        }
                        df.DataSet.Remove(VrDictionary.Tags.PixelData);
                        df.DataSet.Add(newPixData);
                        if (numFrames == null) {
                            numFrames = new Element(VrDictionary.Tags.NumberOfFrames, VR.IS, newPixData.VM);
                            df.DataSet.Add(numFrames);
                        } else {
                            numFrames.SetValue(0, newPixData.VM);
                        }
                    }
                }
            }
        }

        bool AlreadyExplodedEncapsulatedPixelData(DicomFile df)
        {
            return df.DataSet.Exists(VrDictionary.Tags.PixelData) && df.DataSet.Get(VrDictionary.Tags.PixelData).VM > 1;
        }
    }
}
