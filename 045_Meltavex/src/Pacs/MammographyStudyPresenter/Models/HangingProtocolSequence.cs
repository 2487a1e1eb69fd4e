/*
 * Holds an ordered, growable list of mammography hanging protocols, passing every IList member
 * straight to a private List and adding a deep Clone. Order is insertion order, not the protocols'
 * Number values, and duplicates are accepted just as List accepts them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Meltavex.Pacs.MammographyStudyPresenter.Models
{
	/// <summary>
	/// Represents a collection of hanging protocol descriptions supported by
	/// the mammography study presenter component.
	/// </summary>
	public sealed class HangingProtocolSequence : IList<HangingProtocol>, ICloneable
	{
		#region Private fields

		/// <summary>
		/// Backing store created in the constructor, so no member here sees it null.
		/// </summary>
		private List<HangingProtocol> _impl = null;

		#endregion

		#region HangingProtocolSequence Class Constructor

		/// <summary>
		/// Class constructor
		/// </summary>
		public HangingProtocolSequence()
		{
			_impl = new List<HangingProtocol>();
		}

		#endregion

		#region IList<HangingProtocol> Members

		public int Count
		{
			get
			{
				return _impl.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				// A List cast to IList reports false, so the sequence is always writable.
				return ((IList<HangingProtocol>)_impl).IsReadOnly;
			}
		}

		public void Add(HangingProtocol item)
		{
			_impl.Add(item);
		}

		public void Clear()
		{
			_impl.Clear();
		}

		public bool Contains(HangingProtocol item)
		{
			return _impl.Contains(item);
		}

		public void CopyTo(HangingProtocol[] array, int arrayIndex)
		{
			_impl.CopyTo(array, arrayIndex);
		}

		public int IndexOf(HangingProtocol item)
		{
			return _impl.IndexOf(item);
		}

		public void Insert(int index, HangingProtocol item)
		{
			_impl.Insert(index, item);
		}

		public bool Remove(HangingProtocol item)
		{
			return _impl.Remove(item);
		}

		public void RemoveAt(int index)
		{
			_impl.RemoveAt(index);
		}

		public IEnumerator<HangingProtocol> GetEnumerator()
		{
			return _impl.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public HangingProtocol this[int index]
		{
			get
			{
				return _impl[index];
			}

			set
			{
				_impl[index] = value;
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Builds a new sequence with a clone of each protocol in the same order, so adding or
		/// removing entries on the copy leaves this one unchanged. HangingProtocol.Clone copies
		/// Enabled and Number onto each clone.
		/// </summary>
		public HangingProtocolSequence Clone()
		{
			HangingProtocolSequence hps = new HangingProtocolSequence();
			foreach (var c in this)
			{
				hps.Add(c.Clone() as HangingProtocol);
			}

			return hps;
		}

		/// <summary>
		/// Explicit ICloneable member that returns the same typed clone.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion
	}
}
