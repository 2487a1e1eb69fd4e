using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Provides sequential access to <see cref="Element"/> items made
	/// of VR DS as if they were a list of decimals
	/// </summary>
	public sealed class DecimalList :
		IList<decimal>
	{
		#region Attributes

		/// <summary>
		/// The wrapped DS element; values live there as strings, so every read parses and every
		/// write formats, and this list holds no copy of its own.
		/// </summary>
		Element ed;

		#endregion
		#region Properties

        public Element BaseElement
        {
            get { return ed; }
        }

        #endregion

		#region Constructors

		/// <summary>
		/// Creates new DecimalList wrapping another <see cref="Element"/>
		/// </summary>
		/// <param name="e"><see cref="Element"/> to wrap, VR must be DS</param>
		/// <exception cref="ArgumentNullException">If input is null</exception>
		/// <exception cref="IncompatibleTypeException">If e.VR != VR.DS</exception>
		public DecimalList(Element e)
		{
			// Both checks run before the field is set, so a failed construction never leaves a
			// wrapper over a null or non-DS element.
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			if (e.VR != VR.DS)
			{
				throw new IncompatibleTypeException();
			}
			ed = e;
		}

		#endregion

		#region IList<decimal> Members

		int IList<decimal>.IndexOf(decimal item)
		{
			// Lookup compares strings, so a value only matches if its current-culture ToString
			// form equals the stored text; "1.50" stored will not match 1.5m.
			return ed.ValuesLocal.IndexOf(item.ToString());
		}

		void IList<decimal>.Insert(int index, decimal item)
		{
			ed.ValuesLocal.Insert(index, item.ToString());
		}

		void IList<decimal>.RemoveAt(int index)
		{
			ed.ValuesLocal.RemoveAt(index);
		}

		decimal IList<decimal>.this[int index]
		{
			get
			{
				// Parsing uses the invariant culture with NumberStyles.Any, so stored text such as
				// "1.5e3" or " 2.0 " reads back as a decimal; text that is not numeric throws
				// FormatException.
				return Decimal.Parse(ed.GetValue(index).ToString(), NumberStyles.Any, NumberFormatInfo.InvariantInfo);
			}
			set
			{
				// Writing uses the current culture's ToString while reading uses the invariant
				// culture, so under a comma-decimal culture a written 1.5 is stored as "1,5".
				ed.SetValue(index, value.ToString());
			}
		}

		#endregion

		#region ICollection<decimal> Members

		void ICollection<decimal>.Add(decimal item)
		{
			ed.Add(item.ToString());
		}

		void ICollection<decimal>.Clear()
		{
			ed.Clear();
		}

		bool ICollection<decimal>.Contains(decimal item)
		{
			return ed.ValuesLocal.Contains(item.ToString());
		}

		void ICollection<decimal>.CopyTo(decimal[] array, int arrayIndex)
		{
			// This explicit implementation ignores arrayIndex and always fills the array from slot
			// zero.
			IEnumerator it = ed.GetValueEnumerator();
			int i = -1;
			while (it.MoveNext())
			{
				array[++i] = Decimal.Parse(it.Current.ToString(),NumberStyles.Any, NumberFormatInfo.InvariantInfo);
			}
		}

		int ICollection<decimal>.Count
		{
			get { return ed.ValuesLocal.Count; }
		}

		bool ICollection<decimal>.IsReadOnly
		{
			get { return ed.ValuesLocal.IsReadOnly; }
		}

		bool ICollection<decimal>.Remove(decimal item)
		{
			// The value is formatted twice, once for the lookup and once for the removal; both
			// must produce the same string for the removal to hit.
			if (ed.ValuesLocal.Contains(item.ToString()))
			{
				ed.ValuesLocal.Remove(item.ToString());
				return true;
			}
			return false;
		}

		#endregion

		#region IEnumerable<decimal> Members

		IEnumerator<decimal> IEnumerable<decimal>.GetEnumerator()
		{
			// Each call builds a fresh enumerator over the same element, so enumerations are
			// independent of each other but all see later edits to the element.
			return new DecimalList.Enumerator(ed);
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new DecimalList.Enumerator(ed);
		}

		#endregion

		#region List Methods

		/// <summary>
		/// Returns the index of the first occurrence of the input value
		/// </summary>
		/// <param name="item">the value to be searched for</param>
		/// <returns>the index of the first occurrence of the value, or -1 if the value is not found</returns>
		public int IndexOf(decimal item)
		{
			return ed.ValuesLocal.IndexOf(item.ToString());
		}

		/// <summary>
		/// Inserts a new value at the given location. Subsequent values
		/// will be moved right
		/// </summary>
		/// <param name="index">the location at which to insert the new
		/// value</param>
		/// <param name="item">the new value</param>
		public void Insert(int index, decimal item)
		{
			ed.ValuesLocal.Insert(index, item.ToString());
		}

		/// <summary>
		/// Removes the value at the given index, subsequent values will be
		/// moved left
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			// Unlike the explicit IList version, which removes through ElementList, this one
			// removes through the element itself.
			ed.Remove(index);
		}

		/// <summary>
		/// Gets or sets the value at the given index
		/// </summary>
		public decimal this[int index]
		{
			get
			{
				return Decimal.Parse(ed.GetValue(index).ToString(), NumberStyles.Any, NumberFormatInfo.InvariantInfo);
			}
			set
			{
				ed.SetValue(index, value.ToString());
			}
		}

		#endregion

		#region Collection Methods

		/// <summary>
		/// Adds a value to the end of the list
		/// </summary>
		/// <param name="item">the value to add</param>
		public void Add(decimal item)
		{
			ed.Add(item.ToString());
		}

		/// <summary>
		/// Removes all of the values in the list
		/// </summary>
		public void Clear()
		{
			ed.Clear();
		}

		/// <summary>
		/// Checks weather the supplied value exists in the list
		/// </summary>
		/// <param name="item">the value to search for</param>
		/// <returns>a boolean value indicating whether or not the supplied value
		/// was found</returns>
		public bool Contains(decimal item)
		{
			return ed.ValuesLocal.Contains(item.ToString());
		}

		/// <summary>
		/// Copies the values in the list to an array of values
		/// </summary>
		/// <param name="array">the array into which the values in the list will
		/// be copied</param>
		/// <param name="arrayIndex">the optional index at which to start copying
		/// the values in the list into the array</param>
		public void CopyTo(decimal[] array, int arrayIndex)
		{
			// Here arrayIndex and array.Length are handed to the element-list enumerator, yet
			// writing still starts at array slot zero.
			IEnumerator it = ed.ValuesLocal.GetEnumerator(arrayIndex, array.Length);
			int i = -1;
			while (it.MoveNext())
			{
				array[++i] = Decimal.Parse(it.Current.ToString(),NumberStyles.Any, NumberFormatInfo.InvariantInfo);
			}
		}

		/// <summary>
		/// Returns the number of values in the list
		/// </summary>
		public int Count
		{
			get { return ed.ValuesLocal.Count; }
		}

		/// <summary>
		/// Returns a boolean value indicating whether or not the list is read
		/// only
		/// </summary>
		public bool IsReadOnly
		{
			get { return ed.ValuesLocal.IsReadOnly; }
		}

		/// <summary>
		/// Removes the first occurrence of the input value from the list
		/// </summary>
		/// <param name="item">the value to remove</param>
		/// <returns>a boolean value indicating whether or not the supplied value
		/// was found</returns>
		public bool Remove(decimal item)
		{
			if (ed.ValuesLocal.Contains(item.ToString()))
			{
				ed.ValuesLocal.Remove(item.ToString());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns an enumerator that can iterate though the decimals in the list
		/// </summary>
		/// <returns>Iterator for decimals</returns>
		public IEnumerator<decimal> GetEnumerator()
		{
			return new DecimalList.Enumerator(ed);
		}

		#endregion

		#region Inner Classes

		/// <summary>
		/// provides an implementation of an enumerator which allows
		/// enumerated traversal of a DecimalList
		/// </summary>
		internal class Enumerator :
			IEnumerator<decimal>
		{
			#region Attributes

			/// <summary>
			/// Held only to build the value enumerator; Dispose nulls both fields, so any use after
			/// Dispose throws NullReferenceException.
			/// </summary>
			private Element ed;
			private IEnumerator it;

			#endregion

			#region Constructor

			/// <summary>
			/// Creates new enumerator wrapping the given element
			/// </summary>
			/// <param name="e"></param>
			public Enumerator(Element e)
			{
				ed = e;
				it = ed.GetValueEnumerator();
			}

			#endregion

			#region IEnumerator<decimal> Members

			decimal IEnumerator<decimal>.Current
			{
				// Current parses on every access, so reading it twice parses twice and a
				// non-numeric value throws each time.
				get { return Decimal.Parse(it.Current.ToString(), NumberStyles.Any, NumberFormatInfo.InvariantInfo); }
			}

			#endregion

			#region IDisposable Members

			void IDisposable.Dispose()
			{
				ed = null;
				it = null;
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get { return Decimal.Parse(it.Current.ToString(), NumberStyles.Any, NumberFormatInfo.InvariantInfo); }
			}

			bool IEnumerator.MoveNext()
			{
				return it.MoveNext();
			}

			void IEnumerator.Reset()
			{
				it.Reset();
			}

			#endregion
		}

		#endregion
	}
}
