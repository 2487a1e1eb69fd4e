/*
 * Wraps a List of FilterOperation behind IList and passes every member straight to the list. It
 * adds a Clone that copies each element. Lookups such as Contains, IndexOf and Remove use the
 * element type's overridden Equals, so they match by value, not by reference.
 */
using System;
using System.Collections;
using Meltavex.Utilities;
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocol {
  public class FilterOperationsSequence : IList<FilterOperation>, ICloneable {
    #region Private Members

    private List<FilterOperation> m_Items;

    #endregion Private Members

    #region Public Methods

    public FilterOperationsSequence() {
      m_Items = new List<FilterOperation>();
    }

    #region Getters/Setters

    public int Count {
      get { return m_Items.Count; }
    }

    /// <summary>
    /// Reads the list's explicit IList flag, which is false for a List, so the sequence is always
    /// writable.
    /// </summary>
    public bool IsReadOnly {
      get { return (m_Items as IList<FilterOperation>).IsReadOnly; }
    }

    public void Add(FilterOperation item) {
      m_Items.Add(item);
    }

    public void Clear() {
      m_Items.Clear();
    }

    public bool Contains(FilterOperation item) {
      return m_Items.Contains(item);
    }

    public void CopyTo(FilterOperation[] array, int arrayIndex) {
      m_Items.CopyTo(array, arrayIndex);
    }

    public int IndexOf(FilterOperation item) {
      return m_Items.IndexOf(item);
    }

    public void Insert(int index, FilterOperation item) {
      m_Items.Insert(index, item);
    }

    /// <summary>
    /// Removes the first element equal in value to item, which may be a different instance from the
    /// one passed.
    /// </summary>
    public bool Remove(FilterOperation item) {
      return m_Items.Remove(item);
    }

    public void RemoveAt(int index) {
      m_Items.RemoveAt(index);
    }

    public IEnumerator<FilterOperation> GetEnumerator() {
      return m_Items.GetEnumerator();
    }
    
    IEnumerator IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }

    public FilterOperation this[int index] {
      get { return m_Items[index]; }
      set { m_Items[index] = value; }
    }

    #endregion Getters/Setters

    /// <summary>
    /// Keeps element order, and each element gets its own FilterOperation.Clone. A null element
    /// throws when Clone is called on it.
    /// </summary>
    public FilterOperationsSequence Clone() {
      var FilterOperationsSequence = new FilterOperationsSequence();
      foreach (var item in this) {
        FilterOperationsSequence.Add(item.Clone());
      }

      return FilterOperationsSequence;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    #endregion Public Methods    
  }
}
