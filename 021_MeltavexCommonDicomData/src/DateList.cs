/*
 * Presents the values of one DA element as a list of DateTime, reading and writing straight
 * through to the element so nothing is cached here. Writes render each date as eight digits,
 * yyyyMMdd, while reads parse the stored text against the shared s_Formats table. Indexer reads
 * turn out-of-range positions and all-zero or empty text into DateTime(0). The explicit interface
 * members mirror the public ones, except that their Add and Clear call the element directly rather
 * than ValuesLocal. The nested enumerator parses each value only as it is read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Meltavex.Common.DicomData
{
	/// <summary>
	///     This class provides an ordered collection of DICOM <c> DA </c>
	///     (Date) data values corresponding to the DICOM Value Multiplicity (VM).
	///     The class can be instantiated from any one Dicom element, with VR=DA.
	/// </summary>
	public sealed class DateList : IList<System.DateTime>
	{
		/// <summary>
		/// Read formats, filled on the first constructor call and shared by every instance and by
		/// DateListEnumerator. ParseExact accepts a match with any of them, so eight digits match
		/// yyyyMMdd and four digits match yyyy, giving the first day of that year.
		/// </summary>
		static string[] s_Formats;
		/// <summary>
		/// The wrapped element; with no cache, changes made through this list and through
		/// BaseElement are the same changes.
		/// </summary>
		Element m_Element;

		/// <summary> Element that this class models </summary>
		public Element BaseElement
		{
			get { return m_Element; }
		}

		/// <summary>  Constructor that models the specifed element</summary>
		public DateList( Element e )
		{
			// Only a non-null element with VR DA can be wrapped; other input throws before any
			// state is set.
			if(e is null)
				throw new System.ArgumentNullException( "e" );

			if(e.VR != VR.DA)
				throw new IncompatibleTypeException();

			if(s_Formats == null)
			{
				s_Formats = new string[5];
				s_Formats[2] = "yyyy";
				s_Formats[3] = "yyyyMM";
				s_Formats[4] = "yyyy.MM";
				s_Formats[1] = "yyyy.MM.dd";
				s_Formats[0] = "yyyyMMdd";
			}

			m_Element = e;
		}

		int IList<System.DateTime>.IndexOf( System.DateTime item )
		{
			// Lookup is by text. The time of day in item is dropped, so every time on one day
			// finds the same entry, and a value stored in another accepted form such as yyyy.MM.dd
			// is not found.
			return m_Element.ValuesLocal.IndexOf( item.ToString( "yyyyMMdd" ) );
		}

		void IList<System.DateTime>.Insert( int index, System.DateTime item )
		{
			m_Element.ValuesLocal.Insert( index, item.ToString( "yyyyMMdd" ) );
		}

		void IList<System.DateTime>.RemoveAt( int index )
		{
			m_Element.ValuesLocal.RemoveAt( index );
		}

		System.DateTime IList<System.DateTime>.this[int index]
		{
			get
			{
				// Positions at or past VM return DateTime(0) instead of throwing: with VM 2, index
				// 2 gives 2 < 3.
				if(m_Element.VM < (index + 1))
					return new System.DateTime( 0 );
				string s = m_Element.GetValue( index ) as string;
				bool b = true;

				// Text of only '0' characters, such as 00000000, or empty text leaves b true, so
				// it maps to DateTime(0) and never reaches ParseExact.
				foreach(char c in s)
				{
					if(c != '0')
					{
						b = false;
						break;
					}
				}

				if(b)
					return new System.DateTime( 0 );

				return System.DateTime.ParseExact( s, s_Formats, CharacterSet.DefaultCultureInfo,
				                                   System.Globalization.DateTimeStyles.NoCurrentDateDefault );
			}

			set
			{
				// An index past the end goes to the element's Add instead of SetValue: with VM 1,
				// setting index 5 does not target position 5.
				if(m_Element.VM < (index + 1))
					m_Element.Add( value.ToString( "yyyyMMdd" ) ); else
					m_Element.SetValue( index, value.ToString( "yyyyMMdd" ) );
			}
		}

		void ICollection<System.DateTime>.Add( System.DateTime item )
		{
			m_Element.Add( item.ToString( "yyyyMMdd" ) );
		}

		void ICollection<System.DateTime>.Clear()
		{
			m_Element.Clear();
		}

		bool ICollection<System.DateTime>.Contains( System.DateTime item )
		{
			return m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd" ) );
		}

		void ICollection<System.DateTime>.CopyTo( System.DateTime[] array, int arrayIndex )
		{
			// The value enumerator is requested with arrayIndex and array.Length. Because i starts
			// at -1, the first parsed value goes to array[0] and each later one goes to the next
			// slot.
			IEnumerator e = m_Element.ValuesLocal.GetEnumerator( arrayIndex, array.Length );
			int i = -1;

			while(e.MoveNext())
				array[++i] = System.DateTime.ParseExact( e.Current.ToString(), s_Formats, CharacterSet.DefaultCultureInfo,
				                                         System.Globalization.DateTimeStyles.NoCurrentDateDefault );
		}

		int ICollection<System.DateTime>.Count
		{
			get { return m_Element.ValuesLocal.Count; }
		}

		bool ICollection<System.DateTime>.IsReadOnly
		{
			get { return m_Element.ValuesLocal.IsReadOnly; }
		}

		bool ICollection<System.DateTime>.Remove( System.DateTime item )
		{
			// Contains runs first so the result can tell the caller whether a matching yyyyMMdd
			// string existed; on false nothing changes.
			if(m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd" ) ))
			{
				m_Element.ValuesLocal.Remove( item.ToString( "yyyyMMdd" ) );

				return true;
			}

			return false;
		}

		IEnumerator<System.DateTime> IEnumerable<System.DateTime>.GetEnumerator()
		{
			return new DateListEnumerator( m_Element );
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new DateListEnumerator( m_Element );
		}

		/// <summary> Index of the specified date </summary>
		public int IndexOf( System.DateTime item )
		{
			return m_Element.ValuesLocal.IndexOf( item.ToString( "yyyyMMdd" ) );
		}

		/// <summary> Inserts a date at the specified index </summary>
		public void Insert( int index, System.DateTime item )
		{
			m_Element.ValuesLocal.Insert( index, item.ToString( "yyyyMMdd" ) );
		}

		/// <summary> Removes the date at the specified index </summary>
		public void RemoveAt( int index )
		{
			m_Element.ValuesLocal.RemoveAt( index );
		}

		/// <summary> Date at the specified index </summary>
		public System.DateTime this[int index]
		{
			get
			{
				if(m_Element.VM < (index + 1))
					return new System.DateTime( 0 );
				string s = m_Element.GetValue( index ) as string;
				bool b = true;

				foreach(char c in s)
				{
					if(c != '0')
					{
						b = false;
						break;
					}
				}

				if(b)
					return new System.DateTime( 0 );

				return System.DateTime.ParseExact( s, s_Formats, CharacterSet.DefaultCultureInfo,
				                                   System.Globalization.DateTimeStyles.NoCurrentDateDefault );
			}

			set
			{
				if(m_Element.VM < (index + 1))
					m_Element.Add( value.ToString( "yyyyMMdd" ) ); else
					m_Element.SetValue( index, value.ToString( "yyyyMMdd" ) );
			}
		}

		/// <summary> Adds a date </summary>
		public void Add( System.DateTime item )
		{
			// Stored in the eight-digit yyyyMMdd layout, which is also the first entry in
			// s_Formats.
			m_Element.ValuesLocal.Add( item.ToString( "yyyyMMdd" ) );
		}

		/// <summary> Removes all dates </summary>
		public void Clear()
		{
			m_Element.ValuesLocal.Clear();
		}

		/// <summary> Whether the specified date is present </summary>
		public bool Contains( System.DateTime item )
		{
			return m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd" ) );
		}

		/// <summary> Copies the dates into the array </summary>
		public void CopyTo( System.DateTime[] array, int arrayIndex )
		{
			IEnumerator e = m_Element.ValuesLocal.GetEnumerator( arrayIndex, array.Length );
			int i = -1;

			while(e.MoveNext())
				array[++i] = System.DateTime.ParseExact( e.Current.ToString(), s_Formats, CharacterSet.DefaultCultureInfo,
				                                         System.Globalization.DateTimeStyles.NoCurrentDateDefault );
		}

		/// <summary> Number of dates </summary>
		public int Count
		{
			get { return m_Element.ValuesLocal.Count; }
		}

		/// <summary> Whether the list is read only </summary>
		public bool IsReadOnly
		{
			get { return m_Element.ValuesLocal.IsReadOnly; }
		}

		/// <summary> Removes the specified date </summary>
		public bool Remove( System.DateTime item )
		{
			if(m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd" ) ))
			{
				m_Element.ValuesLocal.Remove( item.ToString( "yyyyMMdd" ) );

				return true;
			}

			return false;
		}

		/// <summary> Enumerator over the dates </summary>
		public IEnumerator<System.DateTime> GetEnumerator()
		{
			return new DateListEnumerator( m_Element );
		}

		/// <summary>
		/// Wraps the element's value enumerator. MoveNext and Reset pass straight through, and
		/// conversion happens only when Current is read.
		/// </summary>
		internal class DateListEnumerator : IEnumerator<System.DateTime>
		{
			Element m_Element;
			IEnumerator m_Enumerator;

			public DateListEnumerator( Element e )
			{
				m_Element = e;
				m_Enumerator = m_Element.GetValueEnumerator();
			}

			System.DateTime IEnumerator<System.DateTime>.Current
			{
				// Parses again on every read; text matching none of s_Formats throws
				// FormatException.
				get { return System.DateTime.ParseExact( m_Enumerator.Current.ToString(), s_Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault ); }
			}

			void System.IDisposable.Dispose()
			{
				// Once disposed, both references are null, so any further call on this enumerator
				// throws NullReferenceException.
				m_Element = null;
				m_Enumerator = null;
			}

			object IEnumerator.Current
			{
				get { return System.DateTime.ParseExact( m_Enumerator.Current.ToString(), s_Formats, CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault ); }
			}

			bool IEnumerator.MoveNext()
			{
				return (m_Enumerator.MoveNext());
			}

			void IEnumerator.Reset()
			{
				m_Enumerator.Reset();
			}
		}
	}
}
