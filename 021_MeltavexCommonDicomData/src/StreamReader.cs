namespace Meltavex.Common.DicomData
{
	using System;
	using System.IO;
	using System.IO.Compression;
	using System.Text;
	using System.Net;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary> 
	/// This class knows how to read DICOM data from I/O streams.  Data read becomes part
	/// of an ElementList.  An instance of VrDictionary is required in order to make
	/// sense of the data.  Different character set encodings are managed automatically 
	/// and don't require intervention by the caller.
	/// </summary>
	/// <seealso cref="VrDictionary"/>
	/// <seealso cref="TransferSyntax"/>
	/// 
	/// <pre>
	/// http://medical.nema.org/dicom/2011/
	/// http://medical.nema.org/dicom/2011/11_01pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_02pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_03pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_04pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_05pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_06pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_07pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_08pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_09pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_10pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_11pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_12pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_13pu3.pdf
	/// http://medical.nema.org/dicom/2011/11_14pu3.pdf
	/// http://medical.nema.org/dicom/2011/NEMA_PS3.17_2010.zip
	/// </pre>
	public sealed class StreamReader : IDisposable
	{
		private const uint ITEM_TAG = 0xFFFEE000;
		private const uint ITEM_DELIMITATION_TAG = 0xFFFEE00D;
		private const uint SEQUENCE_DELIMITATION_ITEM = 0xFFFEE0DD;
		private const uint PIXEL_DATA_TAG = 0x7FE00010;
		private const uint SPECIFIC_CHARACTER_SET_TAG = 0x00080005;

		private BinaryReader _reader;
		private TransferSyntax _transfer_syntax;
		private IVrDictionary _private_dictionary;

		public System.IO.Stream BaseStream { get { return _reader.BaseStream; } }
		/// <summary>
		/// If true, odd length elements should be considered errors (typically they should always be even).
		/// </summary>
		public bool EnforceEvenByteSizeElement { get { return _enforce_even_byte_size_element;} set {_enforce_even_byte_size_element = value;} }

		/// <summary>
		/// This property can be used to defer reading lengthy streams, as sometimes produced by private syntaxes.
		/// </summary>
		public bool UseDeferredStream { get { return _use_deferred_stream;} set {_use_deferred_stream = value;} }

		public int StreamThreshold { get { return _stream_threshold;} set {_stream_threshold = value;} }

		private bool _enforce_even_byte_size_element = true;
		private bool _use_deferred_stream = true;
		private int _stream_threshold = 65536;


		public TransferSyntax Tsn { get { return _transfer_syntax; } set { _transfer_syntax = value; } }
		public IVrDictionary PrivateDictionary { get { return _private_dictionary; } set { _private_dictionary = value; } }

		/// <summary> 
		/// Constructor for stream reader.
		/// </summary>
		/// <param name="stream">the stream to read the DICOM data from.</param>
		/// <param name="tsn">the transfer syntax to use for decoding prevailing at the time of the first read.</param>
		public StreamReader(System.IO.Stream stream, TransferSyntax tsn)
		{
			_reader = new BinaryReader(stream, Encoding.ASCII);
			_transfer_syntax = tsn;
		}

		/// <summary>
		/// Throws if a size read from the stream exceeds the remaining data of a seekable stream.
		/// </summary>
		private void EnsureAvailable(uint size)
		{
			if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
			{
				throw new System.ApplicationException("Invalid size:"
					+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
			}
		}

		#region Method Factory methods which depend on certain default values

		/// <summary>
		/// Reads the items of a sequence and adds their elements to the target Element.
		/// </summary>
		/// <param name="quantifierSize">Size of the sequence, or uint.MaxValue if it is undefined</param>		
		/// <param name="target">Element receiving the elements of the items</param>
		/// <param name="cs">CharacterSet for decoding strings.</param>
		private void ReadSequence( uint quantifierSize, Element target, CharacterSet cs)
		{

			uint next_tag = 0;
			uint next_size = 0;
			string nextVR = "";
			int miIndex = -1;
			bool sequence_unknown_size = false;

			// got an unknownSize for the Sequence - keep reading until 'Sequence Delimitation Item'
			if ( quantifierSize == uint.MaxValue )
					sequence_unknown_size = true;
		
			while ( quantifierSize > 0 || sequence_unknown_size == true)
			{

				uint prefaceSize = GetPreface( ref next_tag, ref next_size, ref nextVR, null );

				bool other_unknown_size = false;
				if ( next_size == uint.MaxValue ) 
				{
						other_unknown_size = true;				
				}   		
				
				if ( sequence_unknown_size == false )
						quantifierSize -= prefaceSize;
 
				if ( next_tag == SEQUENCE_DELIMITATION_ITEM ) 
				{
					// End of this Sequence so past this point
					break;
				}
				else if ( next_tag != ITEM_TAG )
				{
					throw new System.ApplicationException("Invalid sequence item: missing item delimitation tag");
				}
				
				// new item.
				miIndex++;
				
				while ( next_size > 0)
				{
					
					uint next_size2 = 0;
					prefaceSize = GetPreface(ref next_tag, ref next_size2, ref nextVR, null);
					bool next_size2_unknown_size = false;
					if ( next_size2 == uint.MaxValue ) 
					{
						next_size2_unknown_size = true;				
					}   		
						
					if ( other_unknown_size == false )
						next_size -= prefaceSize;

					if ( sequence_unknown_size == false )
						quantifierSize -= prefaceSize;

					if ( next_tag == ITEM_DELIMITATION_TAG ) 
					{
						// End of this item so past this point
						break;
					}
						
					if ( next_tag == PIXEL_DATA_TAG )
					{
						Element pixelelement = new Element(VrDictionary.Tags.PixelData, MakeVR(nextVR));

						long startOfPixelData = 0;					
						if (_reader.BaseStream.CanSeek == true)
							startOfPixelData = _reader.BaseStream.Position;

						//Reading Pixeldata here
						if (next_size2_unknown_size == true)
						{
							ushort pxtag_hi = ReadUInt16();  // hi word - should be FFFE  
							ushort pxtag_lo = ReadUInt16();  // low word - should be E000 
							uint pxdata_size = ReadUInt32();    // 32-bit-value size of the offset table
							uint tag22 = (uint)pxtag_hi << 16 | pxtag_lo;
							if ( pxdata_size == 0)
							{
								while ( true )
								{
									pxtag_hi = ReadUInt16();  // hi word - should be FFFE  
									pxtag_lo = ReadUInt16();  // low word - should be E000 
									pxdata_size = ReadUInt32();    // 32-bit-value size of pixel data fragment
									tag22 = (uint)pxtag_hi << 16 | pxtag_lo;
									if ( tag22 == SEQUENCE_DELIMITATION_ITEM) 
									{
										break;
									}
									else if ( tag22 != ITEM_TAG)
									{
										throw new System.ApplicationException("Tag must be ITEM_DELIMITATION_TAG");
									}
									else 
									{
										EnsureAvailable(pxdata_size);
										if (_use_deferred_stream == true && pxdata_size > _stream_threshold)
										{
											DeferredStream ms = new DeferredStream(_reader.BaseStream, pxdata_size);
											_reader.BaseStream.Seek(pxdata_size, SeekOrigin.Current); //skip ahead that much

											pixelelement.Add(ms);
										}
										else
										{
											MemoryStream ms = new MemoryStream(_reader.ReadBytes((int)pxdata_size), 0, (int)pxdata_size, true, true);
											pixelelement.Add(ms);
										}
									}
								}
							}
							else
							{
								if ( pxdata_size % 4 > 0)
								{
									throw new System.ApplicationException("invalid element size::odd length");
								}
								EnsureAvailable(pxdata_size);
								//32-bit-value size of encapsulated test stream
								uint numberOfFrames = (uint)pxdata_size / 4;
								uint[] bitMapOffsetTable = new uint[numberOfFrames];
								for (int i = 0; i < numberOfFrames; i++)
								{
									if ( pxdata_size > 0)
									{
										bitMapOffsetTable[i] = ReadUInt32();  // read 'bitmap-position-value
									}
								}

								for (int i = 0; i < numberOfFrames; i++)
								{
									if ( pxdata_size > 0)
									{
										ushort rtmp_hi = ReadUInt16();  // hi word - should be FFFE  
										ushort rtmp_lo = ReadUInt16();  // low word - should be E000 
										uint itdt = ReadUInt32();    // 32-bit-value size of pixel data fragment
										uint ch_itdt = (uint)rtmp_hi << 16 | rtmp_lo;
										if (ch_itdt != ITEM_TAG)
										{
											throw new System.ApplicationException("Tag must be ITEM_DELIMITATION_TAG");
										}
										EnsureAvailable(itdt);
										if (_use_deferred_stream == true && itdt > _stream_threshold)
										{
											DeferredStream ms = new DeferredStream(_reader.BaseStream, itdt);
											_reader.BaseStream.Seek(itdt, SeekOrigin.Current); //skip ahead that much
											pixelelement.Add(ms);
										}
										else
										{
											MemoryStream ms = new MemoryStream(_reader.ReadBytes((int)itdt), 0, (int)itdt, true, true);
											pixelelement.Add(ms);
										}
									}
								}

								// There is a sequence delimiter item after the last frame
								ushort tltmp_hi = ReadUInt16();  // hi word - should be FFFE  
								ushort tltmp_lo = ReadUInt16();  // low word - should be E0DD
								uint tltdt = ReadUInt32();    // 32-bit-value size of pixel data fragment
								uint tltch_itdt = (uint)tltmp_hi << 16 | tltmp_lo;
								if (tltch_itdt != SEQUENCE_DELIMITATION_ITEM)
								{
									throw new System.ApplicationException("Tag must be SEQUENCE_DELIMITATION_ITEM");
								}
							}
						}
						else  // we don't have a fragment table....
						{
							if (_enforce_even_byte_size_element == true && next_size2 % 2 > 0)
							{
								throw new System.ApplicationException("Invalid size:" 
									+ next_size2.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for " +nextVR  +" element");
							}
							else
							{
								EnsureAvailable(next_size2);
								if (_use_deferred_stream == true && next_size2 > _stream_threshold )
								{
									DeferredStream ms = new DeferredStream(_reader.BaseStream, next_size2);
									_reader.BaseStream.Seek(next_size2, SeekOrigin.Current); //skip ahead that much
									pixelelement.Add(ms);
								}
								else
								{
									MemoryStream ms = new MemoryStream(
										_reader.ReadBytes((int) next_size2), 0, (int) next_size2, true, true);							
									pixelelement.Add(ms);
								}
							}

						}
						next_size2 = (uint)(_reader.BaseStream.Position - startOfPixelData);

						target.Add(pixelelement);
					}
					else 
					{
						long position_before = 0;
						if (next_size2_unknown_size == true)
							position_before = _reader.BaseStream.Position;

						Element nextElement = MakeElement(next_tag, next_size2, MakeVR(nextVR), miIndex, cs);
						if (next_tag == SPECIFIC_CHARACTER_SET_TAG)
						{
							cs = new CharacterSet(nextElement);
						}
						target.Add(nextElement);
				
						if (next_size2_unknown_size == true)
						{
							next_size2 = (uint)(_reader.BaseStream.Position - position_before); 
						}
					}

					if ( other_unknown_size == false )
						next_size -= next_size2;

					if ( sequence_unknown_size == false )
						quantifierSize -= next_size2;

				}  // while (next_size > 0)
			}  // while ( quantifierSize > 0 )
		}
		/// <summary>
		/// Take the next token off the input stream and return it as an Element, with preface information
		/// </summary>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.User; Translation=TRANSLATE_READING_DICOM</exception>
		/// <returns>An Element containing the next token in the input stream</returns>
		public Element MakeElement(uint tag, uint size, VR vr, int miIndex, CharacterSet cs)
		{
			if (cs == null)
			{
				throw new ArgumentNullException("cs");
			}
			if (size == uint.MaxValue && vr != VR.OB && vr != VR.OW)
			{   // for OB and OW we check if it is encapsulated later
				vr = VR.SQ;  // other cases it is a sequence
			}		
			
			Element result = new Element(tag, miIndex, vr);
			if (vr == VR.SQ)
			{
				ReadSequence(size, result, cs);
				return result;
			}
			
			if (size > 0)
			{	// we have some data....
			
				switch (vr)
				{
					case VR.AT: 
								// size must be a multiple of 4
						if (size % 4 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat)+" for AT element");
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}
						for (int i = 0; i < (size / 4); i++)
						{
							ushort h = ReadUInt16();
							ushort l = ReadUInt16();
							uint t =  (uint)h << 16 | (uint)l;
							result.Add(t);
						}
						break;

					case VR.FL: 
					{
						// size must be multiple of 4
						if (size % 4 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat)+" for FL element");
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}
						for (int i = 0; i < (size / 4); i++)
						{
							float f = _reader.ReadSingle();
							result.Add(f);
						}
					}
						break;

					case VR.OF:
					{
						// size must be multiple of 4
						if (size % 4 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat)+" for OF element");
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}
				
						if (_use_deferred_stream == true &&size > _stream_threshold )
						{
							DeferredStream ms = new DeferredStream(_reader.BaseStream, size);
							_reader.BaseStream.Seek(size, SeekOrigin.Current); //skip ahead that much

							result.Add(ms);
						}
						else
						{
							MemoryStream ms = new MemoryStream(_reader.ReadBytes((int)size), 
								0, (int)size, true, true);
							result.Add(ms);
						}
					}
						break;

					case VR.FD: 
					{
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for FD element would exceed stream length");
						}
						for (int t = 0; t < (size / 8); t++)
						{
							double d = _reader.ReadDouble();
							result.Add(d);
						}
						uint rem = (uint) size % 8;
						if ( rem  > 0)
								_reader.ReadBytes((int)rem);
							
					}
						break;

					case VR.OB: 
					case VR.OW:
						if (size == uint.MaxValue)
						{
							// here we follow DICOM Standard 3.5, Chapter A.4 Encoding of Pixel, Overlay and Waveform Data
							ushort pxtag_hi_o = ReadUInt16();  
							ushort pxtag_lo_o = ReadUInt16();  
							uint pxdata_size_o = ReadUInt32();    
							uint tag_o = (uint)pxtag_hi_o << 16 | pxtag_lo_o;
							if ( pxdata_size_o > 0)
							{
								if ( pxdata_size_o % 4 > 0)
								{
									throw new System.ApplicationException("invalid element size::odd length");
								}
								EnsureAvailable(pxdata_size_o);
								uint numberOfFrames = pxdata_size_o / 4;
								uint[] bitMapOffsetTable = new uint[numberOfFrames];
								for (int i = 0; i < numberOfFrames; i++)
								{
									bitMapOffsetTable[i] = ReadUInt32();  // read 'bitmap-position-value
								}

								for (int i = 0; i < numberOfFrames; i++)
								{
									ushort tmp_hi = ReadUInt16();  // hi word - should be FFFE   
									ushort tmp_lo = ReadUInt16();  // low word - should be E000  
									uint itd = ReadUInt32();     // 32-bit-value size of pixel data fragment
									uint ch_itd = (uint)tmp_hi << 16 | tmp_lo;
									if (ch_itd != ITEM_TAG)
									{
										throw new System.ApplicationException("Tag must be ITEM_DELIMITATION_TAG");
									}
									EnsureAvailable(itd);
									if (_use_deferred_stream == true  && itd > _stream_threshold )
									{
										DeferredStream ms = new DeferredStream(_reader.BaseStream, itd);
										_reader.BaseStream.Seek(itd, SeekOrigin.Current); //skip ahead that much
										result.Add(ms);
									}
									else
									{
										MemoryStream ms = new MemoryStream(_reader.ReadBytes((int)itd), 0, (int)itd, true, true);
										result.Add(ms);
									}
								}

								// There is a sequence delimiter item after the last frame          
								ushort tltmp_hi = ReadUInt16();  // hi word - should be FFFE  
								ushort tltmp_lo = ReadUInt16();  // low word - should be E0DD
								uint tltdt = ReadUInt32();    // 32-bit-value size of pixel data fragment
								uint tltch_itdt = (uint)tltmp_hi << 16 | tltmp_lo;
								if (tltch_itdt != SEQUENCE_DELIMITATION_ITEM)
								{
									throw new System.ApplicationException("Tag must be SEQUENCE_DELIMITATION_ITEM");
								}
							}  // end size exists
							else	// empty offset table
							{
								while(true) {
									ushort tmp_hi = ReadUInt16();  // hi word - should be FFFE   
									ushort tmp_lo = ReadUInt16();  // low word - should be E000  
									uint itd = ReadUInt32();     // 32-bit-value size of pixel data fragment
									uint ch_itd = (uint)tmp_hi << 16 | tmp_lo;
									if (ch_itd == SEQUENCE_DELIMITATION_ITEM) {
        								break;
									}

									if (ch_itd != ITEM_TAG)
									{
										throw new System.ApplicationException("Tag must be ITEM_DELIMITATION_TAG");
									}

									EnsureAvailable(itd);
									if (_use_deferred_stream == true  && itd > _stream_threshold )
									{
										DeferredStream ms = new DeferredStream(_reader.BaseStream, itd);
										_reader.BaseStream.Seek(itd, SeekOrigin.Current); //skip ahead that much
										result.Add(ms);
									}
									else
									{
										MemoryStream ms = new MemoryStream(_reader.ReadBytes((int)itd), 0, (int)itd, true, true);
										result.Add(ms);
									}
								}
							}
						}
						else  // fixed size....
						{
							if (_enforce_even_byte_size_element == true && size % 2 > 0)
							{
								throw new System.ApplicationException("Invalid size:"
									+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for " + vr +" element");
							}
							if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
							{
								throw new System.ApplicationException("Invalid size:"
									+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
							}
							else
							{
								if (_use_deferred_stream == true && size > _stream_threshold )
								{
									DeferredStream ms = new DeferredStream(_reader.BaseStream, size);
									_reader.BaseStream.Seek(size, SeekOrigin.Current); //skip ahead that much
									result.Add(ms);
								}
								else
								{
									MemoryStream ms = new MemoryStream(_reader.ReadBytes((int)size), 0, (int)size, true, true);							
									result.Add(ms);
								}
							}
						}
						break;

					case VR.SL: 
						if (size % 4 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for SL element");
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for SL element would exceed stream length");
						}
						for (int i = 0; i < (size / 4); i++)
						{
							int t = ReadInt32();
							result.Add(t);
						}
						break;

					case VR.SS:
						if ((int)size % 2 != 0) 
						{ // 16-bit data..
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for SS element");
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for SS element would exceed stream length");
						}

						for (int i = 0; i < (size / 2); i++)
						{
							short h = ReadInt16();
							result.Add(h);
						}
						break;

					case VR.UT:
					{
						if (_enforce_even_byte_size_element == true && size % 2 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for"+vr+" element");				
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}
				
						StringBuilder a_buffer = new StringBuilder(new string(ReadCharsW((int)size, cs.GetEncoder(cs.Count - 1))));
						if (a_buffer.Length == size && a_buffer[(int)size - 1] == 0)
						{
							a_buffer.Remove((int)size - 1, 1);
						}

						result.Add(a_buffer.ToString());
						break;
					}

					case VR.LO: case VR.LT: case VR.ST: case VR.SH: 
					{
						if (_enforce_even_byte_size_element == true && size % 2 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for"+vr+" element");				
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}
				
						string a_buffer = new string(ReadCharsW((int)size, cs.GetEncoder(cs.Count - 1)));
						if (a_buffer.Length == size && a_buffer[(int)size - 1] == 0)
						{
							a_buffer = a_buffer.Substring(0, (int)size - 1);
						}
						if (a_buffer.IndexOf('\\') >= 0)
						{
							string[] parts = a_buffer.Split(new char[] { '\\' });
							foreach (string part in parts)
							{
								if (result.VR == VR.LT || result.VR == VR.ST)
								{
									result.Add(part.TrimEnd(new char[]{}));
								}
								else
								{
									result.Add(part.Trim());
								}
							}
						}
						else
						{
							result.Add(a_buffer.Trim());
						}
						break;
					}

					case VR.PN:
					{
						if (_enforce_even_byte_size_element == true && size % 2 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for"+vr+" element");				
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}

						string a_buffer = "";

						if (cs.Count <= 1)
						{
							a_buffer = new string(ReadCharsW((int)size, cs.GetEncoder(0)));
							if (a_buffer[a_buffer.Length - 1] == 0)
							{
								a_buffer = a_buffer.Substring(0, (int)size - 1);
							}
						}
						else
						{
							byte[] bytes = _reader.ReadBytes((int)size);

							int index = 0;
							int i = 0;
							int last_idx = 0;

							for (; i < bytes.Length; i++)
							{
								if (bytes[i] == 61) // = delimiter used in indication of ideographic or phonetic 
								{
									if (a_buffer.Length > 0)
									{
										a_buffer += "=";
									}
									Encoding encoder = null;
									if (index + 1 <= cs.Count)
									{
										encoder = cs.GetEncoder(index);
									}
									else
									{
										encoder = cs.GetEncoder(cs.Count - 1);
									}
									if (encoder == null)
									{
										encoder = Encoding.GetEncoding(1252);
									}

									char[] chars = new char[encoder.GetCharCount(bytes, last_idx, i - last_idx)];

									encoder.GetChars(bytes, last_idx, i - last_idx, chars, 0);

									index++;
									last_idx = i + 1;
									a_buffer += new string(chars);
								}
							}

							Encoding enc = null;
							if (index + 1 <= cs.Count)
							{
								if (cs[index] == 0)
								{
									enc = cs.GetEncoder(cs.Count - 1);
								}
								else
								{
									enc = cs.GetEncoder(index);
								}
							}
							else
							{
								enc = cs.GetEncoder(cs.Count - 1);
							}
							if (enc == null)
							{
								enc = Encoding.GetEncoding(1252);
							}

							int last = 0;
							if (bytes[bytes.Length - 1] == 0)
							{
								last = 1;
							}
							char[] c = new char[enc.GetCharCount(bytes, last_idx, i - last_idx - last)];

							enc.GetChars(bytes, last_idx, i - last_idx - last, c, 0);

							if (a_buffer.Length > 0)
							{
								a_buffer += "=";
							}
							a_buffer += new string(c);
						}
						
						if (a_buffer.IndexOf('\\') >= 0)
						{
							string[] parts = a_buffer.Split(new char[] { '\\' });
							foreach (string part in parts)
							{
								if (result.VR == VR.LT || result.VR == VR.ST)
								{
									result.Add(part.TrimEnd(new char[] { }));
								}
								else
								{
									result.Add(part.Trim());
								}
							}
						}
						else
						{
							result.Add(a_buffer.Trim());
						}
						break;
					}

					case VR.AE: 
					case VR.AS: 
					case VR.CS: 
					case VR.DA: 
					case VR.DS: 
					case VR.DT: 
					case VR.IS: 
					case VR.TM: 
					case VR.UI:
					{
						if (_enforce_even_byte_size_element == true && size % 2 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for"+vr+" element");				
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}
				
						string a_buffer = new string(ReadChars((int)size));
						if (a_buffer[(int)size - 1] == 0)
						{
							a_buffer = a_buffer.Substring(0, (int)size - 1);
						}
						if (a_buffer.IndexOf('\\') >= 0)
						{
							string[] parts = a_buffer.Split(new char[] { '\\' });
							foreach (string part in parts)
							{
								result.Add(part.Trim());
							}
						}
						else
						{
							result.Add(a_buffer.Trim());
						}
						break;
					}

					case VR.UL:
						if (size % 4 > 0) 
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for UL element");
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for UL element would exceed stream length");
						}
						for (int i = 0; i < (size / 4); i++)
						{
							uint l = ReadUInt32();
							result.Add(l);
						}
						break;

					case VR.UN:
						if (_enforce_even_byte_size_element == true && size % 2 > 0) 
							{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for UN element");
								} 
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for element would exceed stream length");
						}
						if (_use_deferred_stream == true && size > _stream_threshold)
						{
							DeferredStream ms = new DeferredStream(_reader.BaseStream, size);
							_reader.BaseStream.Seek(size, SeekOrigin.Current); //skip ahead that much
							result.Add(ms);
						}
						else
						{
							MemoryStream ms = new MemoryStream(_reader.ReadBytes((int)size));
							result.Add(ms);
						}
						break;

					case VR.US:
						if (size % 2 > 0) 
						{
							// 16-bit
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for US element");
						}
						if (BaseStream.CanSeek == true && size > (BaseStream.Length - BaseStream.Position))
						{
							throw new System.ApplicationException("Invalid size:"
								+ size.ToString(CharacterSet.DefaultCultureInfo.NumberFormat) + " for US element would exceed stream length");
						}
						for (int i = 0; i < (size / 2); i++)
						{
							ushort h = ReadUInt16();
							result.Add(h);
						}
						break;

					default:
					{
						throw new System.ApplicationException("Unknown VR Type " + vr);
					}
				}
			}
			return result;
		}

		public uint GetPreface( ref uint tag, ref uint size, ref string vr, ElementList clue)
		{
			uint prefaceSize = 0;
			ushort tag_hi = ReadUInt16();  // hi word
			ushort tag_lo = ReadUInt16();  // low word
			tag = (uint)tag_hi << 16 | tag_lo;
			prefaceSize += 4;
			if (tag == SEQUENCE_DELIMITATION_ITEM || tag == ITEM_DELIMITATION_TAG || tag == ITEM_TAG)
			{
				size = ReadUInt32();
				prefaceSize += 4;
				return prefaceSize;
			}

			if (_transfer_syntax.Vr == TransferSyntax.TVR.Explicit)
			{
				vr = new string(ReadChars(2));
				prefaceSize += 2;

				// Read large representations.
				if (vr == "OB" ||
					vr == "OW" ||
					vr == "SQ" ||
					vr == "UN" ||
					vr == "OF" ||
					vr == "UT")
				{
					ReadBytes(2); // Reserved, skip forward.
					prefaceSize += 2;
					size = ReadUInt32();
					prefaceSize += 4;
				}
				else // Read small representations
				{
					size = ReadUInt16();
					prefaceSize += 2; // 2 more read bytes
				}

				// For tags which have 'illegal' VR-Fields read them in a different way
				// in order to get the right VR and size information
				try
				{
					MakeVR(vr);
				}
				catch (Exception)
				{
					// VR is not valid - see if it is private tag
					if (_private_dictionary != null && _private_dictionary.Exists(tag))
					{
						// tag is known - get original VR types
						vr = _private_dictionary.Vr(tag).ToString();
						// It appears that some tools encode VR = 'UN' or other tags incorrectly, 
						// which leads to another field size.
						// So go back 2 bytes
						_reader.BaseStream.Position = _reader.BaseStream.Position - 2;
						size = ReadUInt32();
					}
					else
					{
						// Tag not known in the private dictionary - use public dictionary
						// to resolve VR situation
						if (PublicDictionary.Exists(tag))
						{
							// tag is known - get original VR types
							vr = PublicDictionary.Vr(tag).ToString();
							
							// It appears that some tools encode VR = 'UN' or other tags incorrectly, 
							// which leads to another field size.
							// So go back 2 bytes
							_reader.BaseStream.Position = _reader.BaseStream.Position - 2;
							size = ReadUInt32();
						}
						else
						{
							vr = "UN";
						}
					}
				}					

			}
			else		// Implicit VR - look up the VR in the dictionaries
			{
				size = ReadUInt32();
				prefaceSize += 4;
				if (_private_dictionary != null && _private_dictionary.Exists(tag))
				{
					vr = _private_dictionary.Vr(tag).ToString();
				}
				else
				{
					if (PublicDictionary.Exists(tag))
					{
						vr = PublicDictionary.Vr(tag).ToString();
						// data whose VR (OB or OW) depends on Bits Allocated
						if (tag == 0x60003000 || // Overlay Data
							tag == PIXEL_DATA_TAG ||
							tag == 0x5000200C || // Audio Sample Data
							tag == 0x50003000 || // Curve Data
							tag == 0x54000110 || // Channel Minimum Value
							tag == 0x54000112 || // Channel Maximum Value
							tag == 0x5400100A || // Waveform Padding Value
							tag == 0x54001010) // Waveform Data
						{
							ElementList list = clue;
							if (list != null && list.Exists(VrDictionary.Tags.BitsAllocated))
							{
								Element size_element = list.Get(VrDictionary.Tags.BitsAllocated);
								if (size_element.VM > 0)
								{
									if ((ushort)size_element.GetValue(0) > 8)
									{
										vr = "OW";
									}
									else
									{
										vr = "OB";
									}
								}
							}
						}
					}
					else
					{
						vr = "UN";
					}
				}
			}
			return prefaceSize;
		}
		
		public static VR MakeVR(string svr)
		{
			VR a_vr = VR.UN;

			// lowercase VR codes are accepted as well
			svr = svr.ToUpper(CharacterSet.DefaultCultureInfo);
			switch (svr)
			{
				case "AE":
					a_vr = VR.AE;
					break;
				case "AS":
					a_vr = VR.AS;
					break;
				case "AT":
					a_vr = VR.AT;
					break;
				case "CS":
					a_vr = VR.CS;
					break;
				case "DA":
					a_vr = VR.DA;
					break;
				case "DS":
					a_vr = VR.DS;
					break;
				case "DT":
					a_vr = VR.DT;
					break;
				case "FL":
					a_vr = VR.FL;
					break;
				case "OF":
					a_vr = VR.OF;
					break;
				case "FD":
					a_vr = VR.FD;
					break;
				case "IS":
					a_vr = VR.IS;
					break;
				case "LO":
					a_vr = VR.LO;
					break;
				case "LT":
					a_vr = VR.LT;
					break;
				case "OB":
					a_vr = VR.OB;
					break;
				case "OW":
					a_vr = VR.OW;
					break;
				case "PN":
					a_vr = VR.PN;
					break;
				case "SH":
					a_vr = VR.SH;
					break;
				case "SL":
					a_vr = VR.SL;
					break;
				// here we will handle an explicit written Sequence
				case "SQ":
					a_vr = VR.SQ;
					break;
				case "SS":
					a_vr = VR.SS;
					break;
				case "ST":
					a_vr = VR.ST;
					break;
				case "TM":
					a_vr = VR.TM;
					break;
				case "UI":
					a_vr = VR.UI;
					break;
				case "UL":
					a_vr = VR.UL;
					break;
				case "UN":
					a_vr = VR.UN;
					break;
				case "US":
					a_vr = VR.US;
					break;
				case "UT":
					a_vr = VR.UT;
					break;
				default:
					throw new System.ApplicationException("Unknown VR:"+svr);
			}

			return a_vr;
		}

		/// <summary>
		/// Read all the Elements of the stream, from tag from to
		/// tag to.  Assumes that a TransferSyntax has been chosen.
		/// </summary>
		/// <param name="from">Tag at which to begin reading</param>
		/// <param name="to">Tag after which to stop reading</param>
		/// <returns>An ElementList containing the Elements from tag from to tag to</returns>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_DICOM</exception>
		public ElementList Deserialize(uint from, uint to)
		{
			CharacterSet cs = _default_character_set;
			ElementList a_list = new ElementList();
			uint tag = 0;
			uint size = 0;
			string vr = "";
			uint preface_size = GetPreface(ref tag, ref size, ref vr, null);
			VrDictionary.Tags tag_casted = (VrDictionary.Tags)tag;

			// assume starting after File MetaHeader so we
			// will not skip 128 bytes
			
			while (tag < from)
			{
				// just skip to before start of data (look only for the
				// character set value)
	
				if (tag_casted == VrDictionary.Tags.SpecificCharacterSet)
				{
					// full Read of tag required in order to determine the correct
					// character set encoding for future reads

					Element s_element = MakeElement(tag, size, MakeVR(vr), 0, cs);
					if (tag == SPECIFIC_CHARACTER_SET_TAG)
					{
						cs = new CharacterSet(s_element);
					}
				}
				else
				{
					_reader.BaseStream.Seek(size, SeekOrigin.Current); // skip ahead that much
				}
				preface_size = GetPreface(ref tag, ref size, ref vr, a_list);
				tag_casted = (VrDictionary.Tags)tag;
			}

			// Done skipping ... time to read

			if (_reader.BaseStream.CanSeek == true)
			{
				// back up in case we slurped too much
				_reader.BaseStream.Position = _reader.BaseStream.Position - preface_size;

				preface_size = GetPreface(ref tag, ref size, ref vr, a_list);
				tag_casted = (VrDictionary.Tags)tag;
			}

			while (tag <= to)
			{
				// read all tokens into the element list

				try
				{
					Element a_new_element = MakeElement(tag, size, MakeVR(vr), 0, cs);

					if (tag == SPECIFIC_CHARACTER_SET_TAG)
					{
						cs = new CharacterSet(a_new_element);
					}

					a_list.Add(a_new_element);
				}
				catch(Exception Now)
				{
					if (BaseStream.CanSeek)
					{
						throw new DicomReaderFailure(tag, size, vr, BaseStream.Position, Now);
					}
					else
					{
						throw new DicomReaderFailure(tag, size, vr, 0, Now);
					}
				}

				if (_reader.BaseStream.CanSeek == true)
				{
					if (_reader.BaseStream.Position == _reader.BaseStream.Length)
					{
						return a_list;
					}
				}
				else
				{
					DeflateStream deflateStream = BaseStream as DeflateStream;
					if (deflateStream != null)
					{
						if (deflateStream.BaseStream.Position == deflateStream.BaseStream.Length)
							return a_list;
					}
				}
				preface_size = GetPreface(ref tag, ref size, ref vr, a_list);
				if (preface_size < 4) // found an errant padding or something that is not a dicom tag, bail out
				{
					return a_list;
				}
				tag_casted = (VrDictionary.Tags)tag;
			}

			if (_reader.BaseStream.CanSeek == true) // roll-back for next read
			{
				_reader.BaseStream.Position = _reader.BaseStream.Position - preface_size;
			}

			return a_list;
		}
		#endregion

		public void Dispose()
		{
			_reader.Close();
			_reader = null;
			_private_dictionary = null;
			_transfer_syntax = null;
		}

		#region StreamReader Read Operations

		/// <summary>
		/// Read an unsigned 16-bit integer in the byte order of the transfer syntax
		/// </summary>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		/// <returns>16-bit unsigned integer</returns>
		public ushort ReadUInt16 ()
		{
			if (_transfer_syntax.Endian==TransferSyntax.ByteOrder.LittleEndian)
			{
				return _reader.ReadUInt16();
			}
			else
			{
				return (ushort)IPAddress.NetworkToHostOrder((short)_reader.ReadUInt16());
			}
		}

				/// <summary>
				/// Read a signed 16-bit integer in the byte order of the transfer syntax
				/// </summary>
				/// <returns>16-bit signed integer</returns>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		public short ReadInt16()
		{
			if (_transfer_syntax.Endian == TransferSyntax.ByteOrder.LittleEndian)
			{
				return _reader.ReadInt16();
			}
			else
			{
				return IPAddress.NetworkToHostOrder(_reader.ReadInt16());
			}
		}

		/// <summary>
		/// Read a signed 32-bit integer in the byte order of the transfer syntax
		/// </summary>
		/// <returns>32-bit signed integer</returns>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		public int ReadInt32()
		{
			if (_transfer_syntax.Endian == TransferSyntax.ByteOrder.LittleEndian)
			{
				return _reader.ReadInt32();
			}
			else
			{
				int val = _reader.ReadInt32();
				return IPAddress.NetworkToHostOrder(val);
			}
		}

		/// <summary>
		/// Read an unsigned 32-bit integer in the byte order of the transfer syntax
		/// </summary>
		/// <returns>32-bit unsigned integer</returns>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		public uint ReadUInt32()
		{
			if (_transfer_syntax.Endian == TransferSyntax.ByteOrder.LittleEndian)
			{
				return _reader.ReadUInt32();
			}
			else
			{
				return (uint)IPAddress.NetworkToHostOrder((int)_reader.ReadUInt32());
			}
		}

		/// <summary>
		/// Read a 32-bit IEEE754 floating point quantity
		/// </summary>
		/// <returns>32-bit float</returns>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		public float ReadSingle()
		{
			return _reader.ReadSingle();
		}
		
		/// <summary>
		/// Read a 64-bit IEEE754 floating point quantity
		/// </summary>
		/// <returns>64-bit float</returns>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		public double ReadDouble()
		{
			return _reader.ReadDouble();
		}
		
		/// <summary>
		/// Read an unsigned byte
		/// </summary>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		/// <returns>unsigned byte</returns>
		public byte ReadByte ()
		{
			return _reader.ReadByte();
		}

		/// <summary>
		/// Read an array of unsigned bytes
		/// </summary>
		/// <param name="count">number of bytes to be read</param>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		/// <returns>array of bytes</returns>
		public byte[] ReadBytes(int count)
		{
			return _reader.ReadBytes(count);
		}

		/// <summary>
		/// Read an array of characters
		/// </summary>
		/// <param name="count">number of characters to be read</param>
		/// <exception cref="IOException">Category=Meltavex.Exception.Category.System; Translation=TRANSLATE_READING_CHARS</exception>
		/// <returns>array of characters</returns>
		public char[] ReadChars(int count)
		{
			return _reader.ReadChars(count);
		}

		private static CharacterSet _default_character_set = new CharacterSet();
		/// <summary>
		/// Read a char array as a wide array using a specific encoder - unicode support
		/// </summary>
		/// <returns>array of wide characters</returns>
		public char[] ReadCharsW(int count, Encoding encoder)
		{
			if (encoder == null)
			{
				throw new ArgumentNullException("encoder");
			}
			byte[] bytes = _reader.ReadBytes(count);
			char[] chars = new char[encoder.GetCharCount(bytes, 0, bytes.Length)];
			encoder.GetChars(bytes, 0, bytes.Length, chars, 0);
			return chars;
        }
        #endregion

		public static readonly VrDictionary PublicDictionary = new VrDictionary();

		#region Exceptions

		[Serializable]
		public class DicomReaderFailure : System.ApplicationException
		{
			private uint tag;
			private uint size;
			private string vr = "";
			private Int64 stream_position;

			public uint Tag { get { return tag; } }
			public uint Size { get { return size; } }
			public Int64 StreamPosition { get { return stream_position; } }
			public string Vr { get { return vr; } }

			public DicomReaderFailure(uint tag, uint size, string vr, Int64 position, Exception inner)
				: base("DICOM Reader Exception", inner)
			{
				this.tag = tag;
				this.size = size;
				this.vr = vr;
				this.stream_position = position;
			}

			protected DicomReaderFailure(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
				this.tag = info.GetUInt32("tag");
				this.size = info.GetUInt32("size");
				this.vr = info.GetString("vr");
				this.stream_position = info.GetInt64("stream_position");
			}

			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("tag", this.tag, typeof(uint));
				info.AddValue("size", this.size, typeof(uint));
				info.AddValue("vr", this.vr, typeof(string));
				info.AddValue("stream_position", this.stream_position, typeof(Int64));
				base.GetObjectData(info, context);
			}
		}
		#endregion
	}
}
