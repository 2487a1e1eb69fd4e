using System;
using System.Collections;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// A list of Uid's.
	/// </summary>
	public sealed class UidArray : CollectionBase
  {
    /// <summary>
    /// This is the element that Add, Remove and Clear change, so the list and the element must move
    /// in step.
    /// </summary>
    private Element _baseElem;

    /// <summary>
    /// Gets or sets the element that backs this list.
    /// </summary>
    public Element BaseElement
    {
      get { return _baseElem; }
      set { _baseElem = value; }
    }

    /// <summary>
    /// This flag is only stored and read back here; nothing else in this class uses it.
    /// </summary>
    private bool _own;

    public bool Owned
    {
      get { return _own; }
      set { _own = value; }
    }

    /// <summary>
    /// This tag is used both to pick values out of the sequence items and to label elements added
    /// by Add.
    /// </summary>
    private VrDictionary.Tags _tag;

    /// <summary>
    /// Create a UidList from an Element which contains an item sequence, where
    /// the specified tag contains a UID in each item.  E.g if the element contains
    /// the Referenced_Image_Sequence, and if the specified tag is Referenced_SOP_Instance_UID,
    /// then the list will be initialized with all the Referenced_SOP_Instance_UID's
    /// in the sequence.
    /// </summary>
    /// <param name="e">The element.</param>
    /// <param name="tag">The tag.</param>
    public UidArray(Element e, VrDictionary.Tags tag)
    {
      if(e == (Element)null)
      {
        throw new System.ArgumentNullException("e");
      }
      _baseElem = e;
      _tag = tag;
      // Only matching elements directly inside each item are collected, in item order; nested
      // sequences are not searched.
      for(int i = 0; i < e.SequenceItemCount; i++)
      {
        foreach(Element el in e.GetSequenceItem(i))
        {
          if(el.Tag == tag)
          {
            // If the first value is not a string, null is passed on to the Uid constructor.
            string val = el.GetValue(0) as string;
            this.List.Add(new Uid(val));
          }
        }
      }
    }

    /// <summary>
    /// Adds the specified uid.
    /// </summary>
    /// <param name="uid">The uid.</param>
    /// <returns></returns>
    public int Add(Uid uid)
    {
      if(uid == (Uid)null)
      {
        throw new System.ArgumentNullException("uid");
      }
      // The element is added before the list entry, so if the element add throws, the list stays
      // unchanged.
      _baseElem.Add(new Element(_tag, VR.UI, uid.ToString()));
      return this.List.Add(uid);
    }

    /// <summary>
    /// Removes the Uid from the list at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    public void Remove(int index)
    {
      // Valid indexes run from 0 to Count - 1; for an empty list every index fails this check.
      if(index > Count - 1 || index < 0)
      {
        throw new System.IndexOutOfRangeException("Index out of range for PersonNameList");
      }

      // This removes at the same index from the element as from the list, which relies on both
      // holding entries in the same order.
      _baseElem.Remove(index);
      this.List.RemoveAt(index);
    }

    /// <summary>
    /// Gets the Uid at the specified index.
    /// </summary>
    public Uid Item(int Index)
    {
      return (Uid) this.List[Index];
    }

    /// <summary>
    /// Values are removed from the front one at a time until the element reports none, so an empty
    /// element is left as it is.
    /// </summary>
    protected override void OnClearComplete()
    {
      while(_baseElem.VM > 0)
      {
        _baseElem.Remove(0);
      }
      base.OnClearComplete();
    }
  }
}
