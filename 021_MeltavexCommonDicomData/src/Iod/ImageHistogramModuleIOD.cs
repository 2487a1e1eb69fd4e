/*
 * Adds the image histogram module attributes to the module accessors it inherits from ImageIOD,
 * all working on the same element list. Bin count, last bin value and bin width are unsigned short
 * values, the explanation is an LO string, and the bin data is a multi-valued UL element wrapped
 * in a LongList.
 */
namespace Meltavex.Common.DicomData.Iod
{
	
	/// <summary>
	/// Summary description for ImageHistogramModuleIOD.
	/// </summary>
	public sealed class ImageHistogramModuleIOD:ImageIOD
	{
		public ImageHistogramModuleIOD()
		{
		}

		public ImageHistogramModuleIOD(ElementList el):base(el)
		{
		}

		public ReferencedInstanceIOD HistogramSequence
		{
			get
			{
				// Delegates to the base's GetReferencedInstanceIOD for the histogram sequence tag.
				return GetReferencedInstanceIOD(VrDictionary.Tags.HistogramSequence); 
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int HistogramNumberOfBins
		{
			get
			{
				return GetUShort(VrDictionary.Tags.HistogramNumberOfBins); 
			}

			set
			{
				// The int is cast to ushort before storing; in the default unchecked context,
				// 70000 wraps to 4464 and -1 becomes 65535.
				SetUShort(VrDictionary.Tags.HistogramNumberOfBins, (ushort)value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int HistogramLastBinValue
		{
			get
			{
				return GetUShort(VrDictionary.Tags.HistogramLastBinValue); 
			}

			set
			{
				SetUShort(VrDictionary.Tags.HistogramLastBinValue, (ushort)value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int HistogramBinWidth
		{
			get
			{
				return GetUShort(VrDictionary.Tags.HistogramBinWidth); 
			}

			set
			{
				SetUShort(VrDictionary.Tags.HistogramBinWidth, (ushort)value);
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public string HistogramExplanation
		{
			get
			{
				return GetString(VrDictionary.Tags.HistogramExplanation); 
			}

			set
			{
                if (value == null) { throw new System.ArgumentNullException("value"); }
				SetString(VrDictionary.Tags.HistogramExplanation, VR.LO, value);
			}
		}

        /// <summary>
        /// type 1
        /// </summary>
        public LongList HistogramData
        {
            get
            {
                // Adds an empty UL element when it is absent, so reading HistogramData creates it;
                // a new LongList is built over it on each read.
                if (!elist.Exists(VrDictionary.Tags.HistogramData))
                {
                    elist.Add(new Element(VrDictionary.Tags.HistogramData, VR.UL));
                }
                return new LongList(elist.Get(VrDictionary.Tags.HistogramData));             
            }
        }
	}
}
