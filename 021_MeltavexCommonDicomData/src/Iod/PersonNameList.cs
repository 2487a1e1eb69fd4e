/*
 * Wraps a PN element as an IList of PersonName, with each list slot being one value of the
 * element. Reads build PersonName views bound to the element and a position. Writes, searches and
 * removals work on the element's ValuesLocal list using each name's raw string from ToString. Two
 * names with the same text therefore count as equal.
 */
using System;
using Meltavex.Common.DicomData;
using System.Collections;
using System.Collections.Generic;

namespace Meltavex.Common.DicomData.Iod {

	/// <summary>
	/// An IOD container for a PN data element so that indexed name components can
	/// be easily accessed as IOD fields
	/// </summary>
	public sealed class PersonNameList : IList<PersonName>
	{
		/// <summary>
		/// The PN element whose values form the list; the constructor sets it and nothing here
		/// replaces it.
		/// </summary>
		Element elmnt = null;

		public Element BaseElement { get { return this.elmnt; } }


		public PersonNameList(Element e)
		{
			if (e == null) throw new ArgumentNullException("e");
			// Only PN elements are accepted; any other VR throws IncompatibleTypeException.
			if (e.VR != VR.PN) throw new IncompatibleTypeException();
			this.elmnt = e;
		}

		public int IndexOf(PersonName item)
		{
			// Matches by raw string, so any PersonName whose text equals a stored value finds that
			// value's position.
			return this.elmnt.ValuesLocal.IndexOf(item.ToString());
		}

		public void Insert(int index, PersonName item)
		{
			this.elmnt.ValuesLocal.Insert(index, item.ToString());
		}

		public void RemoveAt(int index)
		{
			this.elmnt.ValuesLocal.RemoveAt(index);
		}

		public PersonName this[int index]
		{
			// Returns a new view, not a stored object. The PersonName constructor throws
			// IndexOutOfRangeException when index is not below VM.
			get { return new PersonName(this.elmnt, index); }
			set { this.elmnt.ValuesLocal[index] = value.ToString(); }
		}

		void ICollection<PersonName>.Add(PersonName item)
		{
			// This interface form has no null check. The public Add below throws
			// ArgumentNullException for null instead.
			this.elmnt.ValuesLocal.Add(item.ToString());
		}

		public void Add(PersonName p)
		{
			if(p == null) throw new ArgumentNullException("p");
			elmnt.ValuesLocal.Add(p.ToString());
		}

		public void Add(string fullname)
		{
			if(fullname == null) throw new ArgumentNullException("fullname");
			// Stores the full name text as given, '^' and '=' separators included, without parsing
			// it.
			elmnt.ValuesLocal.Add(fullname);
		}

		public void Clear()
		{
			this.elmnt.ValuesLocal.Clear();
		}

		public bool Contains(PersonName item)
		{
			return this.elmnt.ValuesLocal.Contains(item.ToString());
		}

		public void CopyTo(PersonName[] array, int arrayIndex)
		{
			IEnumerator iter = this.elmnt.ValuesLocal.GetEnumerator(arrayIndex, array.Length);
			int i = -1;
			while (iter.MoveNext())
			{
				i++;
				// Each array entry is a PersonName bound to elmnt at position i, so it reads the
				// element live rather than holding its own text.
				array[i] = new PersonName(this.elmnt, i);
			}

		}

		public int Count
		{
			get { return this.elmnt.ValuesLocal.Count; }
		}

		public bool IsReadOnly
		{
			get { return this.elmnt.ValuesLocal.IsReadOnly; }
		}

		public bool Remove(PersonName item)
		{
			// Removes the value whose text matches the item's ToString, and reports false when no
			// value matches.
			if (this.elmnt.ValuesLocal.Contains(item.ToString()))
			{
				this.elmnt.ValuesLocal.Remove(item.ToString());
				return true;
			}
			return false;
		}

		public IEnumerator<PersonName> GetEnumerator()
		{
			return new Enumerator(this.elmnt);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new Enumerator(this.elmnt);
		}



		/// <summary>
		/// Walks the element's values and keeps indexcount in step, so Current can build a
		/// PersonName at the current position.
		/// </summary>
		internal class Enumerator : IEnumerator<PersonName>
		{
			Element elmnt;
			IEnumerator iter;
			int indexcount = -1;

			public Enumerator(Element e)
			{
				this.elmnt = e;
				this.iter = elmnt.GetValueEnumerator();
			}

			#region IEnumerator Members
			PersonName IEnumerator<PersonName>.Current
			{
				get { return new PersonName(elmnt, indexcount); }
			}
			#endregion

			#region IDisposable Members
			void IDisposable.Dispose()
			{
				// After Dispose, MoveNext fails on the null iterator. Current throws
				// ArgumentNullException from the PersonName constructor.
				this.iter = null;
				this.elmnt = null;
			}
			#endregion

			#region IEnumerator Members
			object System.Collections.IEnumerator.Current
			{
				get { return new PersonName(elmnt, indexcount); }
			}

			bool System.Collections.IEnumerator.MoveNext()
			{
				bool ret = this.iter.MoveNext();
				// The position moves only when the inner enumerator produced a value, so
				// indexcount stays on the last valid index once the end is reached.
				if(ret) this.indexcount++;
				return ret;
			}

			void System.Collections.IEnumerator.Reset()
			{
				this.iter.Reset();
				// Goes back to -1 together with the inner iterator, so the next MoveNext lands on
				// index 0 again.
				this.indexcount = -1;
			}
			#endregion

		}

	}
}
