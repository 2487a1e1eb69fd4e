/*
 * Gives typed get/set access to film box attributes kept in the element list that the base class
 * holds as elist. Plain attributes go through the base GetString/SetString and GetUShort/SetUShort
 * helpers, and the string setters reject null before writing. Sequence-valued members return
 * wrapper objects over elements of the same list. Most of these getters add an empty element when
 * the tag is missing, so merely reading such a property can change the list.
 */
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomCommunications.Print {
    public sealed class FilmBoxIOD : IODLegacy {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public FilmBoxIOD() {
        }

        public FilmBoxIOD( ElementList el ) : base( el ) {
        }

		/// <summary>
		/// The getter creates the ImageDisplayFormat element on first read, and the setter removes
		/// any existing entry before adding the new one.
		/// </summary>
		public ImageDisplayFormatIOD ImageDisplayFormat {
			get {
				if( ! elist.Exists( Tags.ImageDisplayFormat ) ) {
					// A missing element is created here with VR.LT and no value. The return below
					// wraps it, and later reads find this entry instead of creating another.
					elist.Add( new Element( Tags.ImageDisplayFormat, VR.LT ) );
				}
				return new ImageDisplayFormatIOD(  elist.Get( Tags.ImageDisplayFormat ) );
			}
			set {
				// Null is rejected before anything is removed, so a failed set leaves the previous
				// ImageDisplayFormat in the list.
				if ( value == null ) {
					throw new System.ArgumentNullException("value");
				}
				if ( elist.Exists( Tags.ImageDisplayFormat ) ) {
					elist.Remove( Tags.ImageDisplayFormat );
				}
				// Adds the result of BaseElement.Clone() rather than the given object's own
				// element. GrayscaleImageBoxIOD's sequence setter differs: it inserts the caller's
				// element and clears its Owned flag.
				elist.Add( value.BaseElement.Clone() );
			}		
		}

        /// <summary>
        ///     Gets/Sets the ANNOTATION DISPLAY FORMAT ID att.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Whenever an attempt to set it as null
        /// </exception>
        public string AnnotationDisplayFormatID {
            get {
                return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.AnnotationDisplayFormatId );
            }
            set {
                // Only null is checked here; any other string goes straight to SetString. The same
                // holds for the other string setters in this class.
                if( value == null ) {
                    throw new System.ArgumentNullException("value");
                }
                // AnnotationDisplayFormatID, FilmOrientation, FilmSizeID, MagnificationType,
                // SmoothingType, BorderDensity, EmptyImageDensity and RequestedResolutionID are
                // all written with VR.CS. ConfigurationInformation is the one string here written
                // with VR.LT.
                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.AnnotationDisplayFormatId, VR.CS, value);
            }
        }

        /// <summary>
        /// Takes the orientation as free text and writes it unchecked. FilmOrientationIOD gives an
        /// enum view of the same tag, and that view throws on read for anything but PORTRAIT,
        /// LANDSCAPE or no value.
        /// </summary>
        public string FilmOrientation {
            get {
                return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.FilmOrientation );
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException("value");
                }

                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.FilmOrientation, VR.CS, value.ToString() );
            }
        }

        /// <summary>
        ///     Gets/Sets the FilmSizeID att.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Whenever an attempt to set it as null
        /// </exception>
        public string FilmSizeID {
            get {
                return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.FilmSizeId );
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException("value");
                }
                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.FilmSizeId, VR.CS, value );
            }
        }

        /// <summary>
        ///     Gets/Sets the MAGNIFICATION TYPE att.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Whenever an attempt to set it as null
        /// </exception>
        public string MagnificationType {
            get {
                return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.MagnificationType );
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException("value");
                }

                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.MagnificationType, VR.CS, value);
            }
        }

        /// <summary>
        ///     Get/set SMOOTHING TYPE att.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Whenever an attempt to set it as null
        /// </exception>
        public string SmoothingType {
            get {
                return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.SmoothingType );
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException("value");
                }

                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.SmoothingType, VR.CS, value);
            }
        }

        /// <summary>
        ///     Gets/Sets the BorderDensity att.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Whenever an attempt to set it as null
        /// </exception>
        public string BorderDensity {
            get {
                return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.BorderDensity );
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException("value");
                }

                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.BorderDensity, VR.CS, value);
            }
        }

        /// <summary>
        ///     Gets/Sets the EmptyImageDensity att.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Whenever an attempt to set it as null
        /// </exception>
        public string EmptyImageDensity {
            get {
                return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.EmptyImageDensity );
            }
            set {
                if( value == null ) {
                    throw new System.ArgumentNullException("value");
                }

                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.EmptyImageDensity, VR.CS, value);
            }

        }

        /// <summary>
        ///     Gets/Sets the MinDensity att.
        /// </summary>
        public int MinDensity {
            get {
                // MinDensity, MaxDensity, Illumination and ReflectedAmbientLight are exposed as
                // int but stored through the UShort helpers. No range check is made here, so what
                // happens to negative or large values depends on SetUShort.
                return GetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.MinDensity );
            }
            set {
                SetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.MinDensity, value );
            }
        }

        /// <summary>
        ///     Gets/Sets the MaxDensity att.
        /// </summary>
        public int MaxDensity {
            get {
                return GetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.MaxDensity );
            }
            set {
                SetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.MaxDensity, value );
            }
        }

        /// <summary>
        /// Gets/Sets the Trim att. Gets "True" if Trim string is "YES" and <c>false</c>
        /// otherwise.
        /// </summary>
        public bool Trim {
            get {
                string s = GetString( Meltavex.Common.DicomData.VrDictionary.Tags.Trim );
                // The comparison ignores surrounding spaces and letter case, so " yes " reads as
                // true. "NO", an empty value or any other text reads as false.
                if( s.Trim().ToUpper() == "YES" ) {
                    return true;
                }
                else {
                    return false;
                }
            }
            set {
                string s = value ? "YES" : "NO";

                // Writes the flag with elist.Add directly instead of SetString. The value is the
                // literal "YES" or "NO" with VR.CS, which the getter above reads back.
                elist.Add( new Element( Meltavex.Common.DicomData.VrDictionary.Tags.Trim, VR.CS, s ) );
            }
        }

		public string ConfigurationInformation {
			get {
				return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.ConfigurationInformation );
			}
			set {
				if( value == null ) {
						throw new System.ArgumentNullException( "value" );
				}
				// Configuration text uses VR.LT here, as in the content-sequence and grayscale
				// image box classes.
				SetString( Meltavex.Common.DicomData.VrDictionary.Tags.ConfigurationInformation, VR.LT, value );
			}
		}

		public int Illumination {
			get {
				return GetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.Illumination );
			}
			set {
				SetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.Illumination, value );
			}
		}
		
		public int ReflectedAmbientLight {
			get {
				return GetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.ReflectedAmbientLight );
			}
			set {
				SetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.ReflectedAmbientLight, value );
			}
		}

		public string RequestedResolutionID {
			get {
				return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.RequestedResolutionId);
			}
			set {
				if( value == null ) {
					throw new System.ArgumentNullException( "value" );
				}

                SetString( Meltavex.Common.DicomData.VrDictionary.Tags.RequestedResolutionId, VR.CS, value );
			}
		}

        public ReferencedInstanceIOD ReferencedFilmSessionSequence
        {
            get {
                // Delegates creation and wrapping to the base GetReferencedInstanceIOD. The image
                // box and annotation box sequences below build their elements inline instead.
                return GetReferencedInstanceIOD( Tags.ReferencedFilmSessionSequence );
            }
        }

        public ReferencedMultiInstanceIOD ReferencedImageBoxSequence
        {
            get {
                // On first read an empty SQ element is added so that callers can fill in
                // referenced items. The wrapper is then built from whatever elist.Get returns for
                // the tag.
                if ( ! elist.Exists( Tags.ReferencedImageBoxSequence ) ) {
                    elist.Add( new Element( Tags.ReferencedImageBoxSequence, VR.SQ ) );
                }
                return new ReferencedMultiInstanceIOD( elist.Get( Tags.ReferencedImageBoxSequence ) );
            }
        }
        public ReferencedMultiInstanceIOD ReferencedBasicAnnotationBoxSequence
        {
            get {
                // Same create-on-read pattern as the image box sequence, for the annotation box
                // references.
                if ( ! elist.Exists( Tags.ReferencedBasicAnnotationBoxSequence ) ) {
                    elist.Add( new Element( Tags.ReferencedBasicAnnotationBoxSequence, VR.SQ ) );
                }
                return new ReferencedMultiInstanceIOD( elist.Get( Tags.ReferencedBasicAnnotationBoxSequence ) );
            }
        }
        public ReferencedInstanceIOD ReferencedPresentationLUTSequence {
            get {
                // Keyed by Tags.PresentationLutSequence, the same tag that
                // FilmBoxContentSequenceIOD and GrayscaleImageBoxIOD use for their
                // ReferencedPresentationLUTSequence.
                return GetReferencedInstanceIOD( Tags.PresentationLutSequence );
            }
        }
    }
}
