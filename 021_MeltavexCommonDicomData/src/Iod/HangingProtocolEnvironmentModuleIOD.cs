/*
 * Exposes the Hanging Protocol Environment module over the inherited elist. Screen count, pixel
 * counts, grayscale and color bit depths and repaint time are ints narrowed to short for
 * SetUShort. The nominal screen definition sequence comes through GetReferencedInstanceIOD, and
 * the spatial position through a DoubleList.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	///  DICOM IOD for Hanging Protocol Environment Module
	/// </summary>
	public sealed class HangingProtocolEnvironmentModuleIOD : IODLegacy
	{
		public HangingProtocolEnvironmentModuleIOD ()
			: base ()
		{}
		
		public HangingProtocolEnvironmentModuleIOD (ElementList el)
			: base (el)
		{}
		
		public int NumberOfScreens
		{
			get
			{
				return GetUShort (VrDictionary.Tags.NumberOfScreens);
			}
			set
			{
				SetUShort (VrDictionary.Tags.NumberOfScreens, (short)value);
			}
		}
		public ReferencedInstanceIOD NominalScreenDefinitionSequence
		{
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.NominalScreenDefinitionSequence);
			}
		}
		public int NumberOfVerticalPixels
		{
			get
			{
				return GetUShort (VrDictionary.Tags.NumberOfVerticalPixels);
			}
			set
			{
				SetUShort (VrDictionary.Tags.NumberOfVerticalPixels, (short)value);
			}
		}
		/// <summary>
		/// In an unchecked context, a horizontal pixel count of 40000 is narrowed by (short) to
		/// -25536 before SetUShort receives it. The vertical count and bit depths follow the same
		/// path.
		/// </summary>
		public int NumberOfHorizontalPixels
		{
			get
			{
				return GetUShort (VrDictionary.Tags.NumberOfHorizontalPixels);
			}
			set
			{
				SetUShort (VrDictionary.Tags.NumberOfHorizontalPixels, (short)value);
			}
		}
		/// <summary>
		/// Adds an empty FD element when the tag is missing, so reading the position grows elist,
		/// then wraps the element in a DoubleList.
		/// </summary>
		public DoubleList DisplayEnvironmentSpatialPosition
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.DisplayEnvironmentSpatialPosition))
                {
                    elist.Add (new Element (VrDictionary.Tags.DisplayEnvironmentSpatialPosition, VR.FD));
                }
                return new DoubleList (elist.Get (VrDictionary.Tags.DisplayEnvironmentSpatialPosition));
            }
		}
		public int ScreenMinimumGrayscaleBitDepth
		{
			get
			{
				return GetUShort (VrDictionary.Tags.ScreenMinimumGrayscaleBitDepth);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ScreenMinimumGrayscaleBitDepth, (short)value);
			}
		}
		public int ScreenMinimumColorBitDepth
		{
			get
			{
				return GetUShort (VrDictionary.Tags.ScreenMinimumColorBitDepth);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ScreenMinimumColorBitDepth, (short)value);
			}
		}
		public int ApplicationMaximumRepaintTime
		{
			get
			{
				return GetUShort (VrDictionary.Tags.ApplicationMaximumRepaintTime);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ApplicationMaximumRepaintTime, (short)value);
			}
		}
	}
}
