using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomCommunications.Print 
{
    public sealed class GrayscaleImageBoxIOD : IODLegacy 
    {
        public GrayscaleImageBoxIOD() {}

        public GrayscaleImageBoxIOD(ElementList el) : base(el) {}

        public int ImagePosition {
            get {
                return GetUShort(Tags.IMAGE_POSITION);
            }
            set {
                SetUShort(Tags.IMAGE_POSITION, value);
            }
        }

        public GrayscaleImageSequenceIOD BasicGrayscaleImageSequence {
            get {
                // An existing sequence is reused; otherwise one is created and added before
                // wrapping, so reads always succeed.
                if (elist.Exists(Tags.BASIC_GRAYSCALE_IMAGE_SEQUENCE)) {
                    return new GrayscaleImageSequenceIOD(elist.Get(Tags.BASIC_GRAYSCALE_IMAGE_SEQUENCE));
                }
                Element e = new Element(Tags.BASIC_GRAYSCALE_IMAGE_SEQUENCE, VR.SEQ);
                elist.Add(e);
                return new GrayscaleImageSequenceIOD(e);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException( "value" );
                }
                if (elist.Exists(Tags.BASIC_GRAYSCALE_IMAGE_SEQUENCE)) {
                    elist.Remove(Tags.BASIC_GRAYSCALE_IMAGE_SEQUENCE);
                }
                // The passed element itself is stored, not a clone, and Owned is cleared to mark
                // that this list now holds it.
                elist.Add( value.BaseElement);
                value.Owned = false;
            }
        }

        public string Polarity {
            get {
                return GetString(Tags.POLARITY);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException( "value");
                }
                SetString(Tags.POLARITY, VR.CS, value);
            }
        }

        /// <summary>
        ///     If this element doesn't exist, this function will create one before
        ///     returning the module reference.
        /// </summary>
        public ReferencedImageOverlayBoxSequenceIOD ReferencedImageOverlayBoxSequence {
            get {
                // Uses the base Exists while the other sequences here call elist.Exists; both test
                // the same list.
                if (!Exists(Tags.REFERENCED_IMAGE_OVERLAY_BOX_SEQUENCE)) {
                    elist.Add(new Element(Tags.REFERENCED_IMAGE_OVERLAY_BOX_SEQUENCE, VR.SEQ));
                }
                return new ReferencedImageOverlayBoxSequenceIOD(elist.Get(Tags.REFERENCED_IMAGE_OVERLAY_BOX_SEQUENCE));
            }
        }

        public string MagnificationType {
            get {
                return GetString(Tags.MAGNIFICATION_TYPE);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.MAGNIFICATION_TYPE, VR.CS, value);
            }		
        }

        public string SmoothingType {
            get {
                return GetString(Tags.SMOOTHING_TYPE);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.SMOOTHING_TYPE, VR.CS, value);
            }		
        }

        public int MinDensity {
            get {
                return GetUShort(Tags.MIN_DENSITY);
            }
            set {
                SetUShort(Tags.MIN_DENSITY, value);
            }		
        }

        public int MaxDensity {
            get {
                return GetUShort(Tags.MAX_DENSITY);
            }
            set {
                SetUShort(Tags.MAX_DENSITY, value);
            }		
        }

        public string ConfigurationInformation {
            get {
                return GetString(Tags.CONFIGURATION_INFORMATION);
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException( "value" );
                }
                SetString( Tags.CONFIGURATION_INFORMATION, VR.LT, value );
            }
        }
        public decimal RequestedImageSize {
            get{ 
                return GetDecimal(Tags.REQUESTED_IMAGE_SIZE);
            }
            set {
                SetDecimal(Tags.REQUESTED_IMAGE_SIZE, value);
            }
        }

        public string RequestedDecimateCropBehavior {
            get {
                return GetString(Tags.REQUESTED_DECIMATE_CROP_BEHAVIOR);
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException( "value" );
                }
                SetString( Tags.REQUESTED_DECIMATE_CROP_BEHAVIOR, VR.CS, value );
            }
        }

        /// <summary>
        ///     If this element doesn't exist, this function will create one before
        ///     returning the module reference.
        /// </summary>
        public ReferencedInstanceIOD ReferencedPresentationLUTSequence {
            get {
                // A read adds an empty Presentation LUT sequence if missing, so callers can fill
                // it at once.
                if( !elist.Exists( Tags.PRESENTATION_LUT_SEQUENCE ) ) {
                    elist.Add( new Element( Tags.PRESENTATION_LUT_SEQUENCE, VR.SEQ ) );
                }
                return new ReferencedInstanceIOD( elist.Get( Tags.PRESENTATION_LUT_SEQUENCE ) );
            }
        }

    }
}
