using System;
using System.Diagnostics.CodeAnalysis;

namespace Meltavex.Common.DicomData.Iod
{
    using Tags = VrDictionary.Tags;

	/// <summary>
	/// This class represents an IonBeamLimitingDeviceSequenceIOD.
	/// </summary>
    public sealed class IonBeamLimitingDeviceSequenceIOD : SQIOD
    {
        /// <summary>
        /// Instantiate an IonBeamLimitingDeviceSequenceIOD.
        /// </summary>
        public IonBeamLimitingDeviceSequenceIOD() : base(Tags.IonBeamLimitingDeviceSequence)
        {
        }

		/// <summary>
		/// Create a IonBeamLimitingDeviceSequenceIOD from a given element.
		/// </summary>
		/// <param name="e">The sequence.</param>
		/// <exception cref="ArgumentNullException">When <paramref name="e"/> is null.</exception>
		/// <exception cref="ApplicationException">When the element is not an IonBeamLimitingDeviceSequence.</exception>
		public IonBeamLimitingDeviceSequenceIOD(Element e) : base(e)
        {
            // Base constructors run first, so this check runs only after base(e) has already
            // received the element.
            if (e == null)
            {
                throw new ArgumentNullException("e");    
            }
            // Only this sequence tag is accepted, so a wrapper cannot be put over an unrelated
            // element.
            if (e.Tag != Tags.IonBeamLimitingDeviceSequence)
            {
                throw new ApplicationException("Invalid Element for Ion_Beam_Limiting_Device_Sequence");
            }
        }

		/// <summary>
		/// Gets or sets the RTBeamLimitingDeviceType.
		/// </summary>
		/// <exception cref="ArgumentNullException">When set and <paramref name="value"/> is null.</exception>
		public string RTBeamLimitingDeviceType
		{
			get { return GetString(Tags.RTBeamLimitingDeviceType); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				SetString(Tags.RTBeamLimitingDeviceType, VR.CS, value);
			}
		}

        /// <summary>
        /// Gets the IsocenterToBeamLimitingDeviceDistance.
        /// </summary>
        public FloatList IsocenterToBeamLimitingDeviceDistance
        {
            get
            {
                // The getter adds an empty FL element so that the returned list has a backing
                // element to fill.
                if (!e.Exists(Tags.IsocenterToBeamLimitingDeviceDistance))
                {
                    e.Add(new Element(Tags.IsocenterToBeamLimitingDeviceDistance, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.IsocenterToBeamLimitingDeviceDistance));
            }
        }

		/// <summary>
		/// Gets or sets the NumberOfLeafJawPairs.
		/// </summary>
		/// <exception cref="ArgumentNullException">When set and <paramref name="value"/> is null.</exception>
		public string NumberOfLeafJawPairs
		{
			get { return GetString(Tags.NumberOfLeafJawPairs); }
			set 
			{ 
				if (value == null) 
				{ 
					throw new ArgumentNullException("value"); 
				} 
				
				// Kept as raw text; the IS length limit of 12 characters applies when setting.
				SetString(Tags.NumberOfLeafJawPairs, VR.IS, value); 
			}
		}

		/// <summary>
		/// Gets or sets the LeafPositionBoundaries.
		/// </summary>
		/// <exception cref="ArgumentNullException">When set and <paramref name="value"/> is null.</exception>
		public string LeafPositionBoundaries
		{
			get { return GetString(Tags.LeafPositionBoundaries); }
			set 
			{ 
				if (value == null) 
				{ 
					throw new ArgumentNullException("value"); 
				}
				
				// Several values go in one string, and the whole string is limited to 16
				// characters by the DS check.
				SetString(Tags.LeafPositionBoundaries, VR.DS, value); 
			}
		}
    }
}
