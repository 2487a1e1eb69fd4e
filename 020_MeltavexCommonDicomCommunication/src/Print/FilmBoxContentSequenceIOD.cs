using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomCommunications.Print {
	/// <summary>
	/// This class represents the Value Element in a Film Box Content Sequence(2130,0030).
	/// </summary>
	public sealed class FilmBoxContentSequenceIOD : SQIOD {
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public FilmBoxContentSequenceIOD() : base( Tags.FilmBoxContentSequenceRetired ) { }

		/// <summary>
		/// Constructor that wraps around given element.
		/// </summary>
		public FilmBoxContentSequenceIOD( Element e ) : base( e ) {
			// The base constructor has already run with e before these checks, so a null or
			// wrong-tag element fails here only if the base accepted it first.
			if( e == null ) {
				throw new System.ArgumentNullException("e");
			}
			if( e.Tag != Tags.FilmBoxContentSequenceRetired ) {
				throw new System.ApplicationException( "Invalid Element for " + Tags.FilmBoxContentSequenceRetired.ToString()  );
			}
		}

        /// <summary>
        ///     If this element doesn't exist, this function will create one before
        ///     returning the module reference.
        ///     Use this function for "owned" Sequence.
        /// </summary>
        public ImageDisplayFormatIOD ImageDisplayFormat {
            get {
                // Reading this property adds the sequence on first access, so a plain read changes
                // the element set.
                if ( ! e.Exists( Tags.ImageDisplayFormat ) ) {
                    // The new element is created with VR.LT rather than VR.SQ, unlike the other
                    // sequences this file set creates.
                    e.Add( new Element( Tags.ImageDisplayFormat, VR.LT ) );
                }
                // Every call returns a fresh wrapper over the same sequence element, so changes
                // made through one wrapper are seen by the next.
                return new ImageDisplayFormatIOD( e.GetSequenceElement( Tags.ImageDisplayFormat ) );
            }
        }

		/// <summary>
		/// This function gets/sets the AnnotationDisplayFormatID(2010,0030) element of the 
		/// Film Box. Value is a string.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// Whenever an attempt to set it as null
		/// </exception>
		public string AnnotationDisplayFormatID {
			get {
				return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.AnnotationDisplayFormatId );
			}
			set {
				if( value == null ) {
					throw new System.ArgumentNullException("value");
				}

				SetString( Meltavex.Common.DicomData.VrDictionary.Tags.AnnotationDisplayFormatId, VR.CS, value );
			}
		}

		/// <summary>
		/// This function gets/sets the FilmOrientation(2010,0040) element of the Film Box.
		/// Value is a string. Allowable values are "PORTRAIT" and "LANDSCAPE"
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// Whenever an attempt to set it as null
		/// </exception>
		public string FilmOrientation {
			get {
				return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.FilmOrientation );
			}
			set {
				if( value == null ) {
					throw new System.ArgumentNullException("value");
				}

				// value is already a string here, so ToString() returns it unchanged; no check
				// against PORTRAIT or LANDSCAPE is made.
				SetString( Meltavex.Common.DicomData.VrDictionary.Tags.FilmOrientation, VR.CS, value.ToString() );
			}
		}

		/// <summary>
		/// This function gets/sets the FilmSizeID(2010,0050) element of the Film Box.
		/// Value is a string.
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
				SetString( Meltavex.Common.DicomData.VrDictionary.Tags.FilmSizeId, VR.CS, value);
			}
		}

		/// <summary>
		/// This function gets/sets the MagnificationType(2010,0060) element of the 
		/// Film Box. Value is a string.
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
		/// This function gets/sets the SmoothingType(2010,0080) element of the 
		/// Film Box. Value is a string.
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
		/// This function gets/sets the BorderDensity(2010,0100) element of the 
		/// Film Box. Value is a string.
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
		/// This function gets/sets the EmptyImageDensity(2010,0110) element of the 
		/// Film Box. Value is a string.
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
		/// This function gets/sets the MinDensity(2010,0120) element of the 
		/// Film Box. Value is an integer.
		/// </summary>
		public int MinDensity {
			get {
				// The attribute is stored as an unsigned short while the property is an int, so
				// only 0 to 65535 fits the stored type.
				return GetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.MinDensity );
			}
			set {
                SetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.MinDensity, value );
			}
		}

		/// <summary>
		/// This function gets/sets the MaxDensity(2010,0130) element of the 
		/// Film Box. Value is an integer.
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
		/// This function gets/sets the Trim(2010,0140) element of the Film Box.
		/// Gets "True" if Trim string is "YES" and "False" otherwise.
		/// </summary>
		public bool Trim {
			get {
                string s = GetString( Meltavex.Common.DicomData.VrDictionary.Tags.Trim );
                // Match ignores case and surrounding spaces: " yes " reads as true, and anything
                // else, including "Y", reads as false.
                if( s.Trim().ToUpper() == "YES" ) {
					return true;
				}
				else {
					return false;
				}
			}
			set {
				string s = value ? "YES" : "NO";				
                // Unlike the string setters, this adds a new Element directly instead of going
                // through SetString; what happens to an existing Trim element is up to Add.
                e.Add( new Element( Meltavex.Common.DicomData.VrDictionary.Tags.Trim, VR.CS, s ) );
			}
		}

		/// <summary>
		/// Gets/Sets the Configuration Information(2010,0150) element of the Film Box.
		/// Value is a String.
		/// </summary>
		public string ConfigurationInformation {
			get {
				return GetString( Meltavex.Common.DicomData.VrDictionary.Tags.ConfigurationInformation );
			}
			set {
				if( value == null ) {
					throw new System.ArgumentNullException( "value" );
				}
				SetString( Meltavex.Common.DicomData.VrDictionary.Tags.ConfigurationInformation, VR.LT, value );
			}
		}

		/// <summary>
		/// Gets/Sets the Illumination(2010,015E) element of the Film Box.
		/// Value is an Integer
		/// </summary>
		public int Illumination {
			get {
				return GetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.Illumination );
			}
			set {
				SetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.Illumination, value );
			}
		}

		/// <summary>
		/// Gets/Sets the ReflectedAmbientLight(2010,0160) element of the Film Box.
		/// Value is an Integer.
		/// </summary>
		public int ReflectedAmbientLight {
			get {
				return GetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.ReflectedAmbientLight );
			}
			set {
				SetUShort( Meltavex.Common.DicomData.VrDictionary.Tags.ReflectedAmbientLight, value );
			}
		}

		/// <summary>
		/// Gets/Sets the RequestedResolutionID(2020,0050) element of the Film Box.
		/// Value is a String.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// Whenever an attempt to set it as null
		/// </exception>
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

        /// <summary>
        ///     If this element doesn't exist, this function will create one before
        ///     returning the module reference.
        /// </summary>
        public ReferencedInstanceIOD ReferencedPresentationLUTSequence {
            get {
                // GetReferencedInstanceIOD is used here, while the film box file builds its
                // sequences inline; whether it creates a missing sequence depends on that helper.
                return GetReferencedInstanceIOD( Tags.PresentationLutSequence );
            }
        }

	}
}
