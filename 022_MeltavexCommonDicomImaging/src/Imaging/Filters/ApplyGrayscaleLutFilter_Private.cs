using System;

namespace Meltavex.Common.DicomImaging.Imaging.Filters {
	/// <summary>
	/// The per-format work of the filter: each sample picks its LUT entry (sample minus the
	/// minimum of InputRange, held inside the LUT), and the entry's channels are written to a
	/// new stream from CreateOutputStream: the 8-bit LUT for 8-bit data, the 16-bit LUT
	/// otherwise.
	/// </summary>
	public partial class ApplyGrayscaleLutFilter {
		private PixelDataStream Apply8BitSigned(PixelDataStream stream) {
			byte[] buffer = stream.GetBuffer();
			return Apply(stream, i => (sbyte)buffer[i]);
		}

		private PixelDataStream Apply8BitUnsigned(PixelDataStream stream) {
			byte[] buffer = stream.GetBuffer();
			return Apply(stream, i => buffer[i]);
		}

		private PixelDataStream Apply16BitSigned(PixelDataStream stream) {
			byte[] buffer = stream.GetBuffer();
			return Apply(stream, i => BitConverter.ToInt16(buffer, i * 2));
		}

		private PixelDataStream Apply16BitUnsigned(PixelDataStream stream) {
			byte[] buffer = stream.GetBuffer();
			return Apply(stream, i => BitConverter.ToUInt16(buffer, i * 2));
		}

		private PixelDataStream ApplyToFloat(PixelDataStream stream) {
			byte[] buffer = stream.GetBuffer();
			return Apply(stream, i => (int)Math.Round(BitConverter.ToSingle(buffer, i * 4)));
		}

		private PixelDataStream Apply(PixelDataStream stream, Func<int, int> sample) {
			PixelDataStream output = CreateOutputStream(stream);
			byte[] target = output.GetBuffer();
			bool eightBit = output.PixelDataInfo.BitsAllocated == 8u;
			int entries = eightBit ? lut8Bit.GetLength(0) : lut16Bit.GetLength(0);
			int channels = eightBit ? lut8Bit.GetLength(1) : lut16Bit.GetLength(1);
			int count = (int)(stream.PixelDataInfo.Rows * stream.PixelDataInfo.Columns);
			for (int i = 0; i < count; i++) {
				int index = Math.Min(entries - 1, Math.Max(0, sample(i) - inputRange.Minimum));
				for (int c = 0; c < channels; c++) {
					int position = i * channels + c;
					if (eightBit) {
						target[position] = lut8Bit[index, c];
					}
					else {
						ushort value = lut16Bit[index, c];
						target[position * 2] = (byte)value;
						target[position * 2 + 1] = (byte)(value >> 8);
					}
				}
			}
			return output;
		}
	}
}
