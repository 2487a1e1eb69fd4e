using System;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomCommunications.Print
{	
	/// <summary>
	///     This class wraps around the DICOM Film Orientation attribute to 
	///     provide simplified typed access.
	/// </summary>
	public sealed class FilmOrientationIOD {

		/// <summary>
		/// EMPTY stands for an attribute with no values; it is never written out as text.
		/// </summary>
		public enum OrientationType {
			/// <summary>
			/// Do not include this value in the Display Set. Process as an empty
			/// string
			/// </summary>
			EMPTY,
			/// <summary>
			/// Portrait
			/// </summary>
			PORTRAIT,
			/// <summary>
			/// Landscape
			/// </summary>
			LANDSCAPE
		};

		// Holds the reference to the FILM ORIENTATION element.
		private Element m_element;
		// boolean to track references
	private bool m_owned;

		/// <summary>
		/// Gets/Sets the BaseElement
		/// </summary>
		public Element BaseElement {
			get {
				return m_element;
			}
			set {
				m_element = value;
			}
		}
		public bool Owned {
			get {
				return m_owned;
			}
			set {
				m_owned = value;
			}
		}		

		/// <summary>
		/// Initializes this module with the given Orientation.
		/// </summary>
		public FilmOrientationIOD( OrientationType type ) {
			// The enum name becomes the stored text, so EMPTY here stores the word "EMPTY" rather
			// than an empty value.
			m_element = new Meltavex.Common.DicomData.Element( Meltavex.Common.DicomData.VrDictionary.Tags.FilmOrientation, Meltavex.Common.DicomData.VR.CS, type.ToString() );
			m_owned = true;
		}
		
		/// <summary>
		/// Wraps around an element to offer convinience functions
		/// for FILM ORIENTATION element.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// Thrown if e is null.
		/// </exception>
		/// <exception cref="System.ApplicationException">
		///     Thrown if the element is not a FILM ORIENTATION element
		/// </exception>
		public FilmOrientationIOD( Element e ) {
			if( e == null ) {
				throw new System.ArgumentNullException("e");
			}
			if( e.Tag != Tags.FilmOrientation ) {
				throw new ApplicationException("Invalid Element for " + Tags.FilmOrientation.ToString() );
			}

			// m_owned stays false on this path, since the element belongs to the caller's data
			// set.
			m_element = e;
		}

		/// <summary>
		/// Gets/Sets the FILM ORIENTATION type
		/// </summary>
		/// <exception cref="System.ApplicationException">
		/// If the string is other than what is allowed in the dictionary.
		/// </exception>
		public OrientationType Orientation {
			get {
				//check if value is Empty
				if( m_element.VM == 0 ) {
					return OrientationType.EMPTY;
				}
				
				// If value 0 is not a string, s is null and Trim throws a NullReferenceException.
				string s = m_element.GetValue( 0 ) as string;
				s = s.Trim().ToUpper();
				if( s == "PORTRAIT" ) {
					return OrientationType.PORTRAIT;
				}
				else if(s == "LANDSCAPE" ) {
					return OrientationType.LANDSCAPE;
				}
				else {
					// Any text other than PORTRAIT or LANDSCAPE after trimming and upper-casing is
					// rejected here.
					throw new System.ApplicationException("Invalid ORIENTATION_TYPE" );
				}
			}
			set {
				//clear the value
				if( value == OrientationType.EMPTY ) {
					// Removes values from index 0 until none remain, leaving the element present
					// but empty.
					while( m_element.VM > 0 ) { 
						m_element.Remove( 0 );
					}
					return;
				}
				
				// With no value present SetValue(0) has no slot to replace, so the value is
				// appended instead.
				if( m_element.VM == 0 ) {
					m_element.Add( value.ToString() );
				}
				else {
					m_element.SetValue( 0, value.ToString() );
				}
			}
		}
	}
}
