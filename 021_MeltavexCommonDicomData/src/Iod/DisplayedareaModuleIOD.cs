/*
 * Wraps a displayed-area element list in typed properties over the element list inherited from
 * IODLegacy. Each getter for the referenced images, the two corner coordinates and the pixel
 * spacing, aspect and magnification lists first adds an element with its tag and VR when Exists
 * reports none. Reading any of these properties can therefore grow the list. The returned wrapper
 * is then built over that element. The presentation size mode is stored as a coded string and
 * mapped to and from the enum.
 */
using System;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
	public class DisplayedareaModuleIOD : IODLegacy
	{
		/// <summary>
		/// Holds the sequence wrapper built on the first read of ReferencedImageSequence, so later
		/// reads return this same object.
		/// </summary>
		private SequenceIOD<ImageSOPInstanceReferenceMacroIOD> _referencedImageSequence;

		public SequenceIOD<ImageSOPInstanceReferenceMacroIOD> ReferencedImageSequence
		{
			get
			{
				// The element must be added before the wrapper is built, so that
				// BaseElementList.Get has an element to return.
				if (!Exists(VrDictionary.Tags.ReferencedImageSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.ReferencedImageSequence, VR.SQ));
				}

				if (_referencedImageSequence == null)
				{
					_referencedImageSequence = new SequenceIOD<ImageSOPInstanceReferenceMacroIOD>(BaseElementList.Get(VrDictionary.Tags.ReferencedImageSequence), 0);
				}
				return _referencedImageSequence;
			}
		}

		/// <summary>
		/// A new LongList is built over the element on every read; unlike the referenced image
		/// sequence, nothing is cached.
		/// </summary>
		public LongList DisplayedAreaTopLeftHandCorner
		{
			get
			{
				if (!Exists(VrDictionary.Tags.DisplayedAreaTopLeftHandCorner))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.DisplayedAreaTopLeftHandCorner, VR.SL));
				}
				return new LongList(BaseElementList.Get(VrDictionary.Tags.DisplayedAreaTopLeftHandCorner));
			}
		}

		public LongList DisplayedAreaBottomRightHandCorner
		{
			get
			{
				if (!Exists(VrDictionary.Tags.DisplayedAreaBottomRightHandCorner))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.DisplayedAreaBottomRightHandCorner, VR.SL));
				}
				return new LongList(BaseElementList.Get(VrDictionary.Tags.DisplayedAreaBottomRightHandCorner));
			}
		}

		public PresentationSizeMode PresentationSizeMode
		{
			get
			{
				string str = GetString(VrDictionary.Tags.PresentationSizeMode);
				// The comparison ignores case, so a stored "scale to fit" also reads as
				// ScaleToFit.
				if (string.Compare(str, "SCALE TO FIT", true) == 0)
				{
					return PresentationSizeMode.ScaleToFit;
				}
				else if (string.Compare(str, "TRUE SIZE", true) == 0)
				{
					return PresentationSizeMode.TrueSize;
				}
				else
				{
					// Any stored string other than the two codes above reads as Magnify.
					return PresentationSizeMode.Magnify;
				}
			}
			set
			{
				switch (value)
				{
					case PresentationSizeMode.ScaleToFit:
						{
							SetString(VrDictionary.Tags.PresentationSizeMode, VR.CS, "SCALE TO FIT");
							break;
						}
					case PresentationSizeMode.TrueSize:
						{
							SetString(VrDictionary.Tags.PresentationSizeMode, VR.CS, "TRUE SIZE");
							break;
						}
					case PresentationSizeMode.Magnify:
						{
							SetString(VrDictionary.Tags.PresentationSizeMode, VR.CS, "MAGNIFY");
							break;
						}
					// Only enum values outside the three named members reach this branch, such as
					// a cast integer, and nothing is written then.
					default:
						{
							throw new ArgumentException("undefined setting for presentation size mode");
						}
				}
			}
		}

		public DecimalList PresentationPixelSpacing
		{
			get
			{
				if (!Exists(VrDictionary.Tags.PresentationPixelSpacing))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.PresentationPixelSpacing, VR.DS));
				}
				return new DecimalList(BaseElementList.Get(VrDictionary.Tags.PresentationPixelSpacing));
			}
		}

		public IntegerList PresentationPixelAspectRatio
		{
			get
			{
				if (!Exists(VrDictionary.Tags.PresentationPixelAspectRatio))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.PresentationPixelAspectRatio, VR.IS));
				}
				return new IntegerList(BaseElementList.Get(VrDictionary.Tags.PresentationPixelAspectRatio));
			}
		}

		public FloatList PresentationPixelMagnificationRatio
		{
			get
			{
				if (!Exists(VrDictionary.Tags.PresentationPixelMagnificationRatio))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.PresentationPixelMagnificationRatio, VR.FL));
				}
				return new FloatList(BaseElementList.Get(VrDictionary.Tags.PresentationPixelMagnificationRatio));
			}
		}

		public DisplayedareaModuleIOD()
		{
		}
	}
}
