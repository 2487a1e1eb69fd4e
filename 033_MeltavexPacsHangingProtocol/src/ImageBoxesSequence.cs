/*
 * Exposes a List of ImageBoxDefinition through IList and passes each member to the list. It adds a
 * Clone that copies every box with ImageBoxDefinition.Clone. Because the element type overrides
 * Equals, Contains, IndexOf and Remove find boxes by matching settings rather than by identity.
 */
using System;
using System.Collections;
using Meltavex.Utilities;
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocol {
  public class ImageBoxesSequence : IList<ImageBoxDefinition>, ICloneable {
    #region Private Members

    private List<ImageBoxDefinition> m_Items;

    #endregion Private Members

    #region Public Methods

    public ImageBoxesSequence() {
      m_Items = new List<ImageBoxDefinition>();
    }

    #region Getters/Setters

    public int Count {
      get { return m_Items.Count; }
    }

    /// <summary>
    /// List reports false through this interface, so the sequence is never read-only.
    /// </summary>
    public bool IsReadOnly {
      get { return (m_Items as IList<ImageBoxDefinition>).IsReadOnly; }
    }

    public void Add(ImageBoxDefinition item) {
      m_Items.Add(item);
    }

    public void Clear() {
      m_Items.Clear();
    }

    public bool Contains(ImageBoxDefinition item) {
      return m_Items.Contains(item);
    }

    public void CopyTo(ImageBoxDefinition[] array, int arrayIndex) {
      m_Items.CopyTo(array, arrayIndex);
    }

    public int IndexOf(ImageBoxDefinition item) {
      return m_Items.IndexOf(item);
    }

    public void Insert(int index, ImageBoxDefinition item) {
      m_Items.Insert(index, item);
    }

    public bool Remove(ImageBoxDefinition item) {
      return m_Items.Remove(item);
    }

    public void RemoveAt(int index) {
      m_Items.RemoveAt(index);
    }

    public IEnumerator<ImageBoxDefinition> GetEnumerator() {
      return m_Items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }

    /// <summary>
    /// Indexes outside 0 to Count-1 throw ArgumentOutOfRangeException from the list.
    /// </summary>
    public ImageBoxDefinition this[int index] {
      get { return m_Items[index]; }
      set { m_Items[index] = value; }
    }

    #endregion Getters/Setters

    /// <summary>
    /// Copies in enumeration order, so indexes line up with the source. A null entry throws when
    /// Clone is called on it.
    /// </summary>
    public ImageBoxesSequence Clone() {
      var newSequence = new ImageBoxesSequence();
      foreach (var item in this) {
        newSequence.Add(item.Clone());
      }

      return newSequence;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    #endregion Public Methods
  }
}
