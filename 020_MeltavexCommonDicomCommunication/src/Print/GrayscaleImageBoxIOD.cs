/*
 * Wraps the element list of a grayscale image box and exposes its position, image sequence,
 * display settings and referenced sequences as typed properties over the base class's elist. Plain
 * attributes use the base Get/Set helpers, and string setters reject null before writing. The
 * three sequence getters create an empty SQ element when the tag is absent, so reading them can
 * add to the list. The image sequence setter swaps in a caller-built GrayscaleImageSequenceIOD and
 * hands its element over to this list.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomCommunications.Print 
{
    public sealed class GrayscaleImageBoxIOD : IODLegacy 
    {
        public GrayscaleImageBoxIOD() {}

        public GrayscaleImageBoxIOD(ElementList el) : base(el) {}

        public int ImagePosition {
            get {
                return GetUShort(Tags.ImagePosition);
            }
            set {
                SetUShort(Tags.ImagePosition, value);
            }
        }

        public GrayscaleImageSequenceIOD BasicGrayscaleImageSequence {
            get {
                // An existing sequence is wrapped as found, so repeated reads see the same element
                // and no duplicate is added.
                if (elist.Exists(Tags.BasicGrayscaleImageSequence)) {
                    return new GrayscaleImageSequenceIOD(elist.Get(Tags.BasicGrayscaleImageSequence));
                }
                // The newly created element is wrapped directly from the local variable instead of
                // being fetched back from the list after the Add.
                Element e = new Element(Tags.BasicGrayscaleImageSequence, VR.SQ);
                elist.Add(e);
                return new GrayscaleImageSequenceIOD(e);
            }
            set {
                // Null is rejected before the old sequence is removed, so a failed set keeps the
                // current one.
                if (value == null) {
                    throw new ArgumentNullException( "value" );
                }
                if (elist.Exists(Tags.BasicGrayscaleImageSequence)) {
                    elist.Remove(Tags.BasicGrayscaleImageSequence);
                }
                // Inserts the caller's own BaseElement, not a clone. Clearing Owned afterwards
                // records that the element now sits in this list.
                elist.Add( value.BaseElement);
                value.Owned = false;
            }
        }

        public string Polarity {
            get {
                return GetString(Tags.Polarity);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException( "value");
                }
                SetString(Tags.Polarity, VR.CS, value);
            }
        }

        /// <summary>
        ///     If this element doesn't exist, this function will create one before
        ///     returning the module reference.
        /// </summary>
        public ReferencedImageOverlayBoxSequenceIOD ReferencedImageOverlayBoxSequence {
            get {
                // Uses the base Exists check, where the other sequence getters here call
                // elist.Exists.
                if (!Exists(Tags.ReferencedImageOverlayBoxSequenceRetired)) {
                    elist.Add(new Element(Tags.ReferencedImageOverlayBoxSequenceRetired, VR.SQ));
                }
                return new ReferencedImageOverlayBoxSequenceIOD(elist.Get(Tags.ReferencedImageOverlayBoxSequenceRetired));
            }
        }

        public string MagnificationType {
            get {
                return GetString(Tags.MagnificationType);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.MagnificationType, VR.CS, value);
            }		
        }

        public string SmoothingType {
            get {
                return GetString(Tags.SmoothingType);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.SmoothingType, VR.CS, value);
            }		
        }

        public int MinDensity {
            get {
                return GetUShort(Tags.MinDensity);
            }
            set {
                SetUShort(Tags.MinDensity, value);
            }		
        }

        public int MaxDensity {
            get {
                return GetUShort(Tags.MaxDensity);
            }
            set {
                SetUShort(Tags.MaxDensity, value);
            }		
        }

        public string ConfigurationInformation {
            get {
                return GetString(Tags.ConfigurationInformation);
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException( "value" );
                }
                SetString( Tags.ConfigurationInformation, VR.LT, value );
            }
        }
        /// <summary>
        /// Read and written as a decimal through GetDecimal/SetDecimal, unlike the other numeric
        /// members here, which use the UShort helpers.
        /// </summary>
        public decimal RequestedImageSize {
            get{ 
                return GetDecimal(Tags.RequestedImageSize);
            }
            set {
                SetDecimal(Tags.RequestedImageSize, value);
            }
        }

        public string RequestedDecimateCropBehavior {
            get {
                return GetString(Tags.RequestedDecimateCropBehavior);
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException( "value" );
                }
                SetString( Tags.RequestedDecimateCropBehavior, VR.CS, value );
            }
        }

        /// <summary>
        ///     If this element doesn't exist, this function will create one before
        ///     returning the module reference.
        /// </summary>
        public ReferencedInstanceIOD ReferencedPresentationLUTSequence {
            get {
                // Creates the Presentation LUT sequence inline with VR.SQ. FilmBoxIOD gets the
                // same property through the base GetReferencedInstanceIOD instead.
                if( !elist.Exists( Tags.PresentationLutSequence ) ) {
                    elist.Add( new Element( Tags.PresentationLutSequence, VR.SQ ) );
                }
                return new ReferencedInstanceIOD( elist.Get( Tags.PresentationLutSequence ) );
            }
        }

    }
}
