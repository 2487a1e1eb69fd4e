/*
 * Maps the Hanging Protocol Display module onto typed properties over the inherited elist, keyed
 * by VrDictionary tags. Text attributes go through GetString/SetString, with the VR written in
 * each setter and null rejected. Numeric ones are ints narrowed to short for SetUShort.
 * Multi-valued attributes and several sequences are exposed through getter-only wrappers
 * (StringList, DoubleList, IntegerList, ReferencedInstanceIOD) built over an element that the
 * getter adds empty when the tag is missing, so reading them can grow elist. Four boolean Show
 * properties convert between bool and the CS strings YES and NO.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// DICOM IOD for Hanging Protocol Display Module
	/// </summary>
	public sealed class HangingProtocolDisplayModuleIOD : IODLegacy
	{
		public HangingProtocolDisplayModuleIOD ()
			: base ()
		{}
		
		public HangingProtocolDisplayModuleIOD (ElementList el)
			: base (el)
		{}
		
		/// <summary>
		/// Goes through the inherited GetReferencedInstanceIOD helper, as do the image boxes,
		/// filter operations and sorting operations sequences. The synchronized scrolling and
		/// navigation indicator sequences instead add their SQ element inline.
		/// </summary>
		public ReferencedInstanceIOD DisplaySetsSequence
		{
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.DisplaySetsSequence);
			}
		}
		/// <summary>
		/// The int is narrowed with (short) before SetUShort; in an unchecked context 70000 is
		/// stored as 4464 and -1 stays -1. Every int property in this class takes this path.
		/// </summary>
		public int DisplaySetNumber
		{
			get
			{
				return GetUShort (VrDictionary.Tags.DisplaySetNumber);
			}
			set
			{
				SetUShort (VrDictionary.Tags.DisplaySetNumber, (short)value);
			}
		}
		/// <summary>
		/// Adds an empty LO element when absent, then wraps it as a StringList so several labels
		/// can be held.
		/// </summary>
		public StringList DisplaySetLabel
		{
            get
            {
                if (! elist.Exists (VrDictionary.Tags.DisplaySetLabel))
                {
                    elist.Add (new Element (VrDictionary.Tags.DisplaySetLabel, VR.LO));
                }
                return new StringList (elist.Get (VrDictionary.Tags.DisplaySetLabel));
            }
		}
        public int DisplaySetPresentationGroup
        {
            get
            {
                return GetUShort (VrDictionary.Tags.DisplaySetPresentationGroup);
            }
            set
            {
                SetUShort (VrDictionary.Tags.DisplaySetPresentationGroup, (short)value);
            }
        }
        public int ImageSetNumber
        {
            get
            {
                return GetUShort (VrDictionary.Tags.ImageSetNumber);
            }
            set
            {
                SetUShort (VrDictionary.Tags.ImageSetNumber, (short)value);
            }
        }
        public ReferencedInstanceIOD ImageBoxesSequence
        {
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.ImageBoxesSequence);
			}
        }
        public int ImageBoxNumber
        {
			get
			{
				return GetUShort (VrDictionary.Tags.ImageBoxNumber);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ImageBoxNumber, (short)value);
			}
        }
        /// <summary>
        /// Adds an empty FD element when missing and wraps it in a DoubleList.
        /// CineRelativeToRealTime, ReformattingThickness and ReformattingInterval use the same
        /// pattern, and the environment module has an identical property for this tag.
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
        public string ImageBoxLayoutType
        {
			get
			{
				return GetString (VrDictionary.Tags.ImageBoxLayoutType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ImageBoxLayoutType, VR.CS, value); 
			}
        }
        /// <summary>
        /// Each tile dimension is its own int property narrowed to short on write. For example, 3
        /// columns by 2 rows are set as 3 and 2 separately.
        /// </summary>
        public int ImageBoxTileHorizontalDimension
        {
			get
			{
				return GetUShort (VrDictionary.Tags.ImageBoxTileHorizontalDimension);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ImageBoxTileHorizontalDimension, (short)value);
			}
        }
        public int ImageBoxTileVerticalDimension
        {
			get
			{
				return GetUShort (VrDictionary.Tags.ImageBoxTileVerticalDimension);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ImageBoxTileVerticalDimension, (short)value);
			}
        }
        public string ImageBoxScrollDirection
        {
			get
			{
				return GetString (VrDictionary.Tags.ImageBoxScrollDirection);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ImageBoxScrollDirection, VR.CS, value); 
			}
        }
        public string ImageBoxSmallScrollType
        {
			get
			{
				return GetString (VrDictionary.Tags.ImageBoxSmallScrollType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ImageBoxSmallScrollType, VR.CS, value); 
			}
        }
        public int ImageBoxSmallScrollAmount
        {
			get
			{
				return GetUShort (VrDictionary.Tags.ImageBoxSmallScrollAmount);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ImageBoxSmallScrollAmount, (short)value);
			}
        }
        public string ImageBoxLargeScrollType
        {
			get
			{
				return GetString (VrDictionary.Tags.ImageBoxLargeScrollType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ImageBoxLargeScrollType, VR.CS, value); 
			}
        }
        public int ImageBoxLargeScrollAmount
        {
			get
			{
				return GetUShort (VrDictionary.Tags.ImageBoxLargeScrollAmount);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ImageBoxLargeScrollAmount, (short)value);
			}
        }
        public int ImageBoxOverlapPriority
        {
			get
			{
				return GetUShort (VrDictionary.Tags.ImageBoxOverlapPriority);
			}
			set
			{
				SetUShort (VrDictionary.Tags.ImageBoxOverlapPriority, (short)value);
			}
        }
        public int PreferredPlaybackSequencing
        {
			get
			{
				return GetUShort (VrDictionary.Tags.PreferredPlaybackSequencing);
			}
			set
			{
				SetUShort (VrDictionary.Tags.PreferredPlaybackSequencing, (short)value);
			}
        }
        /// <summary>
        /// Though numeric, the frame rate is exposed as a string and stored with VR IS (integer
        /// string), so the caller supplies the decimal text, for example "30".
        /// </summary>
        public string RecommendedDisplayFrameRate
        {
			get
			{
				return GetString (VrDictionary.Tags.RecommendedDisplayFrameRate);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.RecommendedDisplayFrameRate, VR.IS, value); 
			}
        }
        public DoubleList CineRelativeToRealTime
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.CineRelativeToRealTime))
                {
                    elist.Add (new Element (VrDictionary.Tags.CineRelativeToRealTime, VR.FD));
                }
                return new DoubleList (elist.Get (VrDictionary.Tags.CineRelativeToRealTime));
            }
        }
        public ReferencedInstanceIOD FilterOperationsSequence
        {
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.FilterOperationsSequence);
			}
        }
        public string FilterByCategory
        {
			get
			{
				return GetString (VrDictionary.Tags.FilterByCategory);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.FilterByCategory, VR.CS, value); 
			}
        }
        public string FilterByAttributePresence
        {
			get
			{
				return GetString (VrDictionary.Tags.FilterByAttributePresence);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.FilterByAttributePresence, VR.CS, value); 
			}
        }
        /// <summary>
        /// The getter adds an empty AT element first so GetAttributeTag has one to read. The setter
        /// skips that step and calls SetAttributeTag directly, the same as the selector attribute
        /// in the definition module.
        /// </summary>
        public VrDictionary.Tags SelectorAttribute
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.SelectorAttribute))
                {
                    elist.Add (new Element (VrDictionary.Tags.SelectorAttribute, VR.AT));
                }
                return GetAttributeTag (VrDictionary.Tags.SelectorAttribute);
            }
            set
            {
                SetAttributeTag (VrDictionary.Tags.SelectorAttribute, value);
            }
        }
        public string SelectorAttributeVR
        {
			get
			{
				return GetString (VrDictionary.Tags.SelectorAttributeVR);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.SelectorAttributeVR, VR.CS, value); 
			}
        }
        public int SelectorValueNumber
        {
			get
			{
				return GetUShort (VrDictionary.Tags.SelectorValueNumber);
			}
			set
			{
				SetUShort (VrDictionary.Tags.SelectorValueNumber, (short)value);
			}
        }
        public string FilterByOperator
        {
			get
			{
				return GetString (VrDictionary.Tags.FilterByOperator);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.FilterByOperator, VR.CS, value); 
			}
        }
        public ReferencedInstanceIOD SortingOperationsSequence
        {
			get
			{
				return GetReferencedInstanceIOD (VrDictionary.Tags.SortingOperationsSequence);
			}
        }
        public string SortByCategory
        {
			get
			{
				return GetString (VrDictionary.Tags.SortByCategory);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.SortByCategory, VR.CS, value); 
			}
        }
        public string SortingDirection
        {
			get
			{
				return GetString (VrDictionary.Tags.SortingDirection);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.SortingDirection, VR.CS, value); 
			}
        }
        public string BlendingOperationType
        {
			get
			{
				return GetString (VrDictionary.Tags.BlendingOperationType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.BlendingOperationType, VR.CS, value); 
			}
        }
        public string ReformattingOperationType
        {
			get
			{
				return GetString (VrDictionary.Tags.ReformattingOperationType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ReformattingOperationType, VR.CS, value); 
			}
        }
        public DoubleList ReformattingThickness
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.ReformattingThickness))
                {
                    elist.Add (new Element (VrDictionary.Tags.ReformattingThickness, VR.FD));
                }
                return new DoubleList (elist.Get (VrDictionary.Tags.ReformattingThickness));
            }
        }
        public DoubleList ReformattingInterval
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.ReformattingInterval))
                {
                    elist.Add (new Element (VrDictionary.Tags.ReformattingInterval, VR.FD));
                }
                return new DoubleList (elist.Get (VrDictionary.Tags.ReformattingInterval));
            }
        }
        public string ReformattingOperationInitialViewDirection
        {
			get
			{
				return GetString (VrDictionary.Tags.ReformattingOperationInitialViewDirection);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ReformattingOperationInitialViewDirection, VR.CS, value); 
			}
        }
        public string ThreeDRenderingType
        {
			get
			{
				return GetString (VrDictionary.Tags.ThreeDRenderingType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ThreeDRenderingType, VR.CS, value); 
			}
        }
        public string DisplaySetPatientOrientation
        {
			get
			{
				return GetString (VrDictionary.Tags.DisplaySetPatientOrientation);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.DisplaySetPatientOrientation, VR.CS, value); 
			}
        }
        public string DisplaySetHorizontalJustification
        {
			get
			{
				return GetString (VrDictionary.Tags.DisplaySetHorizontalJustification);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.DisplaySetHorizontalJustification, VR.CS, value); 
			}
        }
        public string DisplaySetVerticalJustification
        {
			get
			{
				return GetString (VrDictionary.Tags.DisplaySetVerticalJustification);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.DisplaySetVerticalJustification, VR.CS, value); 
			}
        }
        public string VOIType
        {
			get
			{
				return GetString (VrDictionary.Tags.VOIType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.VOIType, VR.CS, value); 
			}
        }
        public string PseudoColorType
        {
			get
			{
				return GetString (VrDictionary.Tags.PseudoColorType);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.PseudoColorType, VR.CS, value); 
			}
        }
        /// <summary>
        /// Boolean view over a CS flag element.
        /// </summary>
        public bool ShowGrayscaleInverted
        {
			get
			{
				// Trim and ToUpper make the test lenient: " yes " reads as true, while "NO", any
				// other text or an empty string reads as false.
				if (GetString (VrDictionary.Tags.ShowGrayscaleInverted).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
			    // true maps to "YES" and false to "NO".
			    string val = value ? "YES" : "NO";
			    // Unlike the string setters, this writes by adding a new CS element through
			    // elist.Add rather than through SetString.
			    elist.Add (new Element (VrDictionary.Tags.ShowGrayscaleInverted, VR.CS, val));
			}
        }
        /// <summary>
        /// Kept as a raw CS string, unlike the four boolean Show properties, so callers deal with
        /// the stored text themselves.
        /// </summary>
        public string ShowImageTrueSizeFlag
        {
			get
			{
				return GetString (VrDictionary.Tags.ShowImageTrueSizeFlag);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.ShowImageTrueSizeFlag, VR.CS, value); 
			}
        }
        /// <summary>
        /// Same lenient YES test and the same elist.Add write as ShowGrayscaleInverted.
        /// </summary>
        public bool ShowGraphicAnnotationFlag
        {
			get
			{
				if (GetString (VrDictionary.Tags.ShowGraphicAnnotationFlag).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
			    string val = value ? "YES" : "NO";
			    elist.Add (new Element (VrDictionary.Tags.ShowGraphicAnnotationFlag, VR.CS, val));
			}
        }
        /// <summary>
        /// Same YES/NO mapping as the grayscale inversion flag.
        /// </summary>
        public bool ShowPatientDemographicsFlag
        {
			get
			{
				if (GetString (VrDictionary.Tags.ShowPatientDemographicsFlag).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
			    string val = value ? "YES" : "NO";
			    elist.Add (new Element (VrDictionary.Tags.ShowPatientDemographicsFlag, VR.CS, val));
			}
        }
        /// <summary>
        /// Same YES/NO mapping as the grayscale inversion flag.
        /// </summary>
        public bool ShowAcquisitionTechniquesFlag
        {
			get
			{
				if (GetString (VrDictionary.Tags.ShowAcquisitionTechniquesFlag).Trim().ToUpper() == "YES")
					return true;
				else
					return false;
			}
			set
			{
			    string val = value ? "YES" : "NO";
			    elist.Add (new Element (VrDictionary.Tags.ShowAcquisitionTechniquesFlag, VR.CS, val));
			}
        }
        /// <summary>
        /// Stored as LO, like PartialDataDisplayHandling below, while most other text attributes
        /// here use CS.
        /// </summary>
        public string DisplaySetPresentationGroupDescription
        {
			get
			{
				return GetString (VrDictionary.Tags.DisplaySetPresentationGroupDescription);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.DisplaySetPresentationGroupDescription, VR.LO, value); 
			}
        }
        public string PartialDataDisplayHandling
        {
			get
			{
				return GetString (VrDictionary.Tags.PartialDataDisplayHandling);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
				SetString (VrDictionary.Tags.PartialDataDisplayHandling, VR.LO, value); 
			}
        }
        /// <summary>
        /// SQ element added inline when absent and wrapped in ReferencedInstanceIOD, so reading
        /// this property adds the tag to elist.
        /// </summary>
        public ReferencedInstanceIOD SynchronizedScrollingSequence
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.SynchronizedScrollingSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.SynchronizedScrollingSequence, VR.SQ));
                }
                return new ReferencedInstanceIOD (elist.Get (VrDictionary.Tags.SynchronizedScrollingSequence));
            }
        }
        /// <summary>
        /// Multi-valued unsigned-short attribute: an empty US element is added when missing and
        /// wrapped in an IntegerList. ReferenceDisplaySets works the same way.
        /// </summary>
        public IntegerList DisplaySetScrollingGroup
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.DisplaySetScrollingGroup))
                {
                    elist.Add (new Element (VrDictionary.Tags.DisplaySetScrollingGroup, VR.US));
                }
                return new IntegerList (elist.Get (VrDictionary.Tags.DisplaySetScrollingGroup));
            }
        }
        /// <summary>
        /// Same inline SQ creation as the synchronized scrolling sequence.
        /// </summary>
        public ReferencedInstanceIOD NavigationIndicatorSequence
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.NavigationIndicatorSequence))
                {
                    elist.Add (new Element (VrDictionary.Tags.NavigationIndicatorSequence, VR.SQ));
                }
                return new ReferencedInstanceIOD (elist.Get (VrDictionary.Tags.NavigationIndicatorSequence));
            }
        }
        /// <summary>
        /// A single display set number narrowed to short like the other int properties, while
        /// ReferenceDisplaySets below holds several numbers in one US element.
        /// </summary>
        public int NavigationDisplaySet
        {
			get
			{
				return GetUShort (VrDictionary.Tags.NavigationDisplaySet);
			}
			set
			{
				SetUShort (VrDictionary.Tags.NavigationDisplaySet, (short)value);
			}
        }
        public IntegerList ReferenceDisplaySets
        {
            get
            {
                if (! elist.Exists (VrDictionary.Tags.ReferenceDisplaySets))
                {
                    elist.Add (new Element (VrDictionary.Tags.ReferenceDisplaySets, VR.US));
                }
                return new IntegerList (elist.Get (VrDictionary.Tags.ReferenceDisplaySets));
            }
        }
	}
}
