/*
 * Presents the values of one DT element as a list of DateTime, reading and writing straight
 * through to the element. Writes, the indexer, IndexOf, Contains, Remove and CopyTo all use one
 * fixed text layout, yyyyMMdd HH:mm:ss:ffffff. The nested enumerator instead parses with the
 * s_Formats table. Indexer reads turn out-of-range positions and all-zero or empty text into
 * DateTime(0). The explicit interface members mirror the public ones, except that their Add and
 * Clear call the element directly rather than ValuesLocal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Meltavex.Common.DicomData
{
	/// <summary>
	///     This class provides an ordered collection of DICOM <c> DT </c>
	///     (DateTime) data values corresponding to the DICOM Value Multiplicity (VM).
	///     The class can be instantiated from any one Dicom element, with VR=DT.
	/// </summary>
	public sealed class DateTimeList : IList<System.DateTime>
	{
		/// <summary>
		/// Layouts read by DateTimeListEnumerator, dotted and undotted, ranging from year alone to
		/// six fractional-second digits. All 24 slots are filled on the first constructor call and
		/// shared by every instance.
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

		/// <summary>
		///     Constructor that models the specifed element.
		///     It may be of any date format from yyyy to yyyyMMddhhmmssffffff.
		/// </summary>
		public DateTimeList( Element e )
		{
			// Only a non-null element with VR DT can be wrapped; other input throws before any
			// state is set.
			if(e is null)
				throw new System.ArgumentNullException( "e" );

			if(e.VR != VR.DT)
				throw new IncompatibleTypeException();

			if(s_Formats == null)
			{
				s_Formats = new string[24];
				s_Formats[2] = "yyyy";
				s_Formats[3] = "yyyyMM";
				s_Formats[4] = "yyyy.MM";
				s_Formats[1] = "yyyy.MM.dd";
				s_Formats[0] = "yyyyMMdd";
				s_Formats[5] = "yyyy.MM.dd.hh";
				s_Formats[6] = "yyyy.MM.dd.hh.mm";
				s_Formats[7] = "yyyy.MM.dd.hh.mm";
				s_Formats[8] = "yyyy.MM.dd.hh.mm.ss";
				s_Formats[9] = "yyyy.MM.dd.hh.mm.ss.f";
				s_Formats[10] = "yyyy.MM.dd.hh.mm.ss.ff";
				s_Formats[11] = "yyyy.MM.dd.hh.mm.ss.fff";
				s_Formats[12] = "yyyy.MM.dd.hh.mm.ss.ffff";
				s_Formats[13] = "yyyy.MM.dd.hh.mm.ss.fffff";
				s_Formats[14] = "yyyy.MM.dd.hh.mm.ss.ffffff";
				s_Formats[15] = "yyyyMMddhh";
				s_Formats[16] = "yyyyMMddhhmm";
				s_Formats[17] = "yyyyMMddhhmmss";
				s_Formats[18] = "yyyyMMddhhmmssf";
				s_Formats[19] = "yyyyMMddhhmmssff";
				s_Formats[20] = "yyyyMMddhhmmssfff";
				s_Formats[21] = "yyyyMMddhhmmssffff";
				s_Formats[22] = "yyyyMMddhhmmssfffff";
				s_Formats[23] = "yyyyMMddhhmmssffffff";
			}

			m_Element = e;
		}

		int IList<System.DateTime>.IndexOf( System.DateTime item )
		{
			// Lookup is by exact text. With ':' as the time separator, a value at 14:05:09.25
			// renders as its eight date digits followed by " 14:05:09:250000", so ticks below a
			// microsecond are dropped and a value stored in any other layout is not found.
			return m_Element.ValuesLocal.IndexOf( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		void IList<System.DateTime>.Insert( int index, System.DateTime item )
		{
			m_Element.ValuesLocal.Insert( index, item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		void IList<System.DateTime>.RemoveAt( int index )
		{
			m_Element.ValuesLocal.RemoveAt( index );
		}

		System.DateTime IList<System.DateTime>.this[int index]
		{
			get
			{
				// Positions at or past VM return DateTime(0) instead of throwing: with VM 3, index
				// 3 gives 3 < 4.
				if(m_Element.VM < (index + 1))
					return new System.DateTime( 0 );
				string s = m_Element.GetValue( index ) as string;
				bool b = true;

				// Text of only '0' characters, or empty text, leaves b true, so it maps to
				// DateTime(0) and never reaches ParseExact.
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

				// Parses with the fixed write layout alone; any other text throws FormatException.
				return System.DateTime.ParseExact( s, "yyyyMMdd HH:mm:ss:ffffff",
				                                   CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault );
			}

			set
			{
				// An index past the end goes to the element's Add instead of SetValue: with VM 1,
				// setting index 5 does not target position 5.
				if(m_Element.VM < (index + 1))
					m_Element.Add( value.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) ); else
					m_Element.SetValue( index, value.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
			}
		}

		void ICollection<System.DateTime>.Add( System.DateTime item )
		{
			// Goes through the element's Add, whereas the public Add writes to ValuesLocal.
			m_Element.Add( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		void ICollection<System.DateTime>.Clear()
		{
			m_Element.Clear();
		}

		bool ICollection<System.DateTime>.Contains( System.DateTime item )
		{
			return m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		void ICollection<System.DateTime>.CopyTo( System.DateTime[] array, int arrayIndex )
		{
			// The value enumerator is requested with arrayIndex and array.Length. Because i starts
			// at -1, parsed values fill the array from index 0 onward.
			IEnumerator e = m_Element.ValuesLocal.GetEnumerator( arrayIndex, array.Length );
			int i = -1;

			while(e.MoveNext())
				array[++i] = System.DateTime.ParseExact( e.Current.ToString(), "yyyyMMdd HH:mm:ss:ffffff",
				                                         CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault );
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
			// Contains runs first so the result reports whether the rendered string existed; on
			// false nothing changes.
			if(m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) ))
			{
				m_Element.ValuesLocal.Remove( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );

				return true;
			}

			return false;
		}

		IEnumerator<System.DateTime> IEnumerable<System.DateTime>.GetEnumerator()
		{
			return new DateTimeListEnumerator( m_Element );
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new DateTimeListEnumerator( m_Element );
		}

		/// <summary> Index of the specified date and time </summary>
		public int IndexOf( System.DateTime item )
		{
			return m_Element.ValuesLocal.IndexOf( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		/// <summary> Inserts a date and time at the specified index </summary>
		public void Insert( int index, System.DateTime item )
		{
			m_Element.ValuesLocal.Insert( index, item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		/// <summary> Removes the date and time at the specified index </summary>
		public void RemoveAt( int index )
		{
			m_Element.ValuesLocal.RemoveAt( index );
		}

		/// <summary> Date and time at the specified index </summary>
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

				return System.DateTime.ParseExact( s, "yyyyMMdd HH:mm:ss:ffffff",
				                                   CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault );
			}

			set
			{
				if(m_Element.VM < (index + 1))
					m_Element.Add( value.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) ); else
					m_Element.SetValue( index, value.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
			}
		}

		/// <summary> Adds a date and time </summary>
		public void Add( System.DateTime item )
		{
			m_Element.ValuesLocal.Add( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		/// <summary> Removes all values </summary>
		public void Clear()
		{
			// Clears ValuesLocal, whereas the explicit ICollection Clear calls the element's own
			// Clear.
			m_Element.ValuesLocal.Clear();
		}

		/// <summary> Whether the specified date and time is present </summary>
		public bool Contains( System.DateTime item )
		{
			return m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );
		}

		/// <summary> Copies the values into the array </summary>
		public void CopyTo( System.DateTime[] array, int arrayIndex )
		{
			IEnumerator e = m_Element.ValuesLocal.GetEnumerator( arrayIndex, array.Length );
			int i = -1;

			while(e.MoveNext())
				array[++i] = System.DateTime.ParseExact( e.Current.ToString(), "yyyyMMdd HH:mm:ss:ffffff",
				                                         CharacterSet.DefaultCultureInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault );
		}

		/// <summary> Number of values </summary>
		public int Count
		{
			get { return m_Element.ValuesLocal.Count; }
		}

		/// <summary> Whether the list is read only </summary>
		public bool IsReadOnly
		{
			get { return m_Element.ValuesLocal.IsReadOnly; }
		}

		/// <summary> Removes the specified date and time </summary>
		public bool Remove( System.DateTime item )
		{
			if(m_Element.ValuesLocal.Contains( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) ))
			{
				m_Element.ValuesLocal.Remove( item.ToString( "yyyyMMdd HH:mm:ss:ffffff" ) );

				return true;
			}

			return false;
		}

		/// <summary> Enumerator over the values </summary>
		public IEnumerator<System.DateTime> GetEnumerator()
		{
			return new DateTimeListEnumerator( m_Element );
		}

		/// <summary>
		/// Wraps the element's value enumerator. MoveNext and Reset pass straight through, and each
		/// value is converted only when Current is read.
		/// </summary>
		internal class DateTimeListEnumerator : IEnumerator<System.DateTime>
		{
			Element m_Element;
			IEnumerator m_Enumerator;

			public DateTimeListEnumerator( Element e )
			{
				m_Element = e;
				m_Enumerator = m_Element.GetValueEnumerator();
			}

			System.DateTime IEnumerator<System.DateTime>.Current
			{
				// Parses with s_Formats on every read; text matching none of them throws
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
