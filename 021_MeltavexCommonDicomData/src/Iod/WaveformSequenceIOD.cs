/*
 * Exposes one waveform sequence item as pairs of properties: a Has* flag that tests whether a tag
 * is present, and an accessor that reads or writes that tag. Decimal and coded values pass through
 * as strings without parsing, and counts and positions go through the unsigned integer helpers.
 * Channel definitions are yielded lazily, one per sequence item, and the sample data is returned
 * as a Stream. Only WaveformPaddingValue and WaveformData handle a missing element themselves; the
 * other getters call the base helpers directly.
 */
using System.Collections.Generic;
using System.IO;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class WaveformSequenceIOD : IODLegacy
	{
		public WaveformSequenceIOD()
			: base()
		{
		}

		public WaveformSequenceIOD(ElementList elist)
			: base(elist)
		{
		}

		public bool HasMultiplexGroupTimeOffset
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.MultiplexGroupTimeOffset);
			}
		}
		/// <summary>
		/// The DS value is passed through as text, with no numeric validation here.
		/// </summary>
		public string MultiplexGroupTimeOffset
		{
			get
			{
				return GetString(VrDictionary.Tags.MultiplexGroupTimeOffset);
			}
			set
			{
				SetString(VrDictionary.Tags.MultiplexGroupTimeOffset, VR.DS, value);
			}
		}

		public bool HasTriggerTimeOffset
		{

			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.TriggerTimeOffset);
			}
		}
		public string TriggerTimeOffset
		{
			get
			{
				return GetString(VrDictionary.Tags.TriggerTimeOffset);
			}
			set
			{
				SetString(VrDictionary.Tags.TriggerTimeOffset, VR.DS, value);
			}
		}
		
		public bool HasTriggerSamplePosition
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.TriggerSamplePosition);
			}
		}
		/// <summary>
		/// This property is read and written through the ULong helpers but is typed as long.
		/// </summary>
		public long TriggerSamplePosition
		{
			get
			{
				return GetULong(VrDictionary.Tags.TriggerSamplePosition);
			}
			set
			{
				SetULong(VrDictionary.Tags.TriggerSamplePosition, value);
			}
		}
		
		public bool HasWaveformOriginality
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.WaveformOriginality);
			}
		}
		public string WaveformOriginality
		{
			get
			{
				return GetString(VrDictionary.Tags.WaveformOriginality);
			}
			set
			{
				SetString(VrDictionary.Tags.WaveformOriginality, VR.CS, value);
			}
		}

		public bool HasNumberofChannels
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.NumberOfWaveformChannels);
			}
		}
		public int NumberofChannels
		{
			get
			{
				return GetUShort(VrDictionary.Tags.NumberOfWaveformChannels);
			}
			set
			{
				// The cast to short narrows the value before SetUShort receives it; in the default
				// unchecked context, 40000 becomes -25536.
				SetUShort(VrDictionary.Tags.NumberOfWaveformChannels, (short)value);
			}
		}

		public bool HasNumberofSamples
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.NumberOfWaveformSamples);
			}
		}
		public long NumberofSamples
		{
			get
			{
				return GetULong(VrDictionary.Tags.NumberOfWaveformSamples);
			}
			set
			{
				SetULong(VrDictionary.Tags.NumberOfWaveformSamples, value);
			}
		}
		
		public bool HasSamplingFrequency
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.SamplingFrequency);
			}
		}
		public string SamplingFrequency
		{
			get
			{
				return GetString(VrDictionary.Tags.SamplingFrequency);
			}
			set
			{
				SetString(VrDictionary.Tags.SamplingFrequency, VR.DS, value);
			}
		}

		public bool HasMultiplexGroupLabel
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.MultiplexGroupLabel);
			}
		}
		public string MultiplexGroupLabel
		{
			get
			{
				return GetString(VrDictionary.Tags.MultiplexGroupLabel);
			}
			set
			{
				SetString(VrDictionary.Tags.MultiplexGroupLabel, VR.SH, value);
			}
		}

		public bool HasChannelDefinitionSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.ChannelDefinitionSequence);
			}
		}
		public IEnumerable<ChannelDefinitionSequenceIOD> ChannelDefinitionSequence
		{
			get
			{
				// The presence test runs when enumeration begins, and an absent sequence yields no
				// items instead of throwing.
				if (HasChannelDefinitionSequence)
				{
					Element seq = elist.Get(VrDictionary.Tags.ChannelDefinitionSequence);
					for (int i = 0; i < seq.SequenceItemCount; ++i)
						yield return new ChannelDefinitionSequenceIOD(seq.GetSequenceItem(i));
				}
			}
		}

		public bool HasWaveformBitsAllocated
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.WaveformBitsAllocated);
			}
		}
		public int WaveformBitsAllocated
		{
			get
			{
				return GetUShort(VrDictionary.Tags.WaveformBitsAllocated);
			}
			set
			{
				SetUShort(VrDictionary.Tags.WaveformBitsAllocated, value);
			}
		}

		public bool HasWaveformSampleInterpretation
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.WaveformSampleInterpretation);
			}
		}
		public string WaveformSampleInterpretation
		{
			get
			{
				return GetString(VrDictionary.Tags.WaveformSampleInterpretation);
			}
			set
			{
				SetString(VrDictionary.Tags.WaveformSampleInterpretation, VR.CS, value);
			}
		}

		public bool HasWaveformPaddingValue
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.WaveformPaddingValue);
			}
		}
		public int WaveformPaddingValue
		{
			get
			{
				// A missing padding value reads as 0, so a stored 0 can only be told apart from
				// absence through HasWaveformPaddingValue.
				if (HasWaveformPaddingValue)
					return GetInteger(VrDictionary.Tags.WaveformPaddingValue);
				else
					return 0;
			}
			set
			{
				SetInteger(VrDictionary.Tags.WaveformPaddingValue, value);
			}
		}

		public bool HasWaveformData
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.WaveformData);
			}
		}
		/// <summary>
		/// There is no setter, so the sample data is read-only through this property.
		/// </summary>
		public Stream WaveformData
		{
			get
			{
				// Returns null when the element is absent, when it has no values (VM of 0), or
				// when its first value is not a Stream, because the as cast yields null in that
				// case.
				if (elist.Exists(VrDictionary.Tags.WaveformData))
				{
					Element data = elist.Get(VrDictionary.Tags.WaveformData);
					if (data.VM > 0)
					{
						return data.GetValue(0) as Stream;
					}
				}
				return null;
			}
		}
	}
}
