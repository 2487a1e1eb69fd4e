/*
 * Presents the values of a single DICOM element of an integer-like VR as an ordinary IList<int>,
 * converting between int and the element's storage type on every read and write. The wrapped
 * element is the only state, and every call goes straight to it, so changes made through the list
 * appear in the element at once and changes made to the element appear in the list. The US (and
 * SL) branches store ushort values, SS stores short values, and every other VR, in practice IS,
 * stores decimal strings that are parsed back with invariant number formatting. Enumeration is
 * done by a nested enumerator that applies the same conversions while walking the element's own
 * value enumerator.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Meltavex.Common.DicomData.Iod;
using VRType = Meltavex.Common.DicomData.VR;
using VrDic = Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomData.Iod
{
  /// <summary>
  /// Each explicit interface member has a public twin with the same body, so callers get the same
  /// behaviour whether they hold an IntegerList or an IList&lt;int&gt;; a change to one conversion
  /// must be made in both copies and in the nested enumerator.
  /// </summary>
  public sealed class IntegerList : IList<int>
  {
    /// <summary>
    /// Set once in the constructor and never replaced, so BaseElement and the list always refer to
    /// the same element.
    /// </summary>
    private Element ei;
    public Element BaseElement { get { return ei; } }

    public IntegerList(Element e)
    {
      if (e == null)
        throw new ArgumentNullException("e");

      // Only IS, US and SS are accepted; any other VR fails here with IncompatibleTypeException
      // before the list can be used.
      if (e.VR != VRType.IS && e.VR != VRType.US && e.VR != VRType.SS)
        throw new IncompatibleTypeException();

      ei = e;

    }				

    #region IList<int> Members

    /// <summary>
    /// Matching uses the storage form, so for IS the item is compared as the text item.ToString();
    /// a stored value such as " 7" or "+7" is not found for 7.
    /// </summary>
    int IList<int>.IndexOf(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        // Convert.ToUInt16 throws OverflowException for negative items or items above 65535, so
        // looking up -1 in a US list throws instead of returning -1.
        return ei.ValuesLocal.IndexOf(Convert.ToUInt16(item));
      }
      else if (ei.VR == VRType.SS)
      {
        return ei.ValuesLocal.IndexOf(Convert.ToInt16(item));
      }
      return ei.ValuesLocal.IndexOf(item.ToString());
    }

    /// <summary>
    /// Inserts through ValuesLocal, while Add goes through the element's own Add method.
    /// </summary>
    void IList<int>.Insert(int index, int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        ei.ValuesLocal.Insert(index, Convert.ToUInt16(item));
      }
      else if (ei.VR == VRType.SS)
      {
        ei.ValuesLocal.Insert(index, Convert.ToInt16(item));
      }
      else
      {
        ei.ValuesLocal.Insert(index, item.ToString());
      }
    }

    void IList<int>.RemoveAt(int index)
    {
      ei.Remove(index);
    }

    /// <summary>
    /// The getter casts the stored object straight to ushort or short, so a value stored under
    /// another type makes the cast throw InvalidCastException.
    /// </summary>
    int IList<int>.this[int index]
    {
      get
      {
        if (ei.VR == VRType.US || ei.VR == VRType.SL)
        {
          return Convert.ToInt32((ushort)ei.GetValue(index));
        }
        else if (ei.VR == VRType.SS)
        {
          return Convert.ToInt32((short)ei.GetValue(index));
        }
        // NumberStyles.Any accepts surrounding whitespace, a sign and group separators, so a
        // stored " 1,024 " reads as 1024; text that is not a whole number makes int.Parse throw.
        return int.Parse(ei.GetValue(index).ToString(),
                    System.Globalization.NumberStyles.Any,
                    System.Globalization.NumberFormatInfo.InvariantInfo);
      }
      set
      {
        if (ei.VR == VRType.US || ei.VR == VRType.SL)
        {
          ei.SetValue(index, Convert.ToUInt16(value));
        }
        else if (ei.VR == VRType.SS)
        {
          ei.SetValue(index, Convert.ToInt16(value));
        }
        else
        {
          ei.SetValue(index, value.ToString());
        }
      }
    }

    #endregion

    #region ICollection<int> Members

    /// <summary>
    /// On a US element Add(70000) throws OverflowException from Convert.ToUInt16 before anything is
    /// stored, and on an SS element the limits are -32768 to 32767.
    /// </summary>
    void ICollection<int>.Add(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        ei.Add(Convert.ToUInt16(item));
      }
      else if (ei.VR == VRType.SS)
      {
        ei.Add(Convert.ToInt16(item));
      }
      else
      {
        ei.Add(item.ToString());
      }
    }

    void ICollection<int>.Clear()
    {
      ei.Clear();
    }

    bool ICollection<int>.Contains(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        return ei.ValuesLocal.Contains(Convert.ToUInt16(item));
      }
      else if (ei.VR == VRType.SS)
      {
        return ei.ValuesLocal.Contains(Convert.ToInt16(item));
      }
      return ei.ValuesLocal.Contains(item.ToString());
    }

    /// <summary>
    /// Values are written in enumeration order starting at arrayIndex; an array too short for the
    /// remaining values throws IndexOutOfRangeException partway through, leaving the earlier slots
    /// already filled.
    /// </summary>
    void ICollection<int>.CopyTo(int[] array, int arrayIndex)
    {
      IEnumerator eiter = ei.GetValueEnumerator();
      // Starts one below the first slot because of the pre-increment below; arrayIndex 2 with
      // three values fills slots 2, 3 and 4, and a negative arrayIndex is treated as 0.
      int i = (arrayIndex > 0 ? arrayIndex : 0) - 1;
      while (eiter.MoveNext())
      {
        if (ei.VR == VRType.US || ei.VR == VRType.SL)
        {
          array[++i] = Convert.ToInt32((ushort)eiter.Current);
        }
        else if (ei.VR == VRType.SS)
        {
          array[++i] = Convert.ToInt32((short)eiter.Current);
        }
        else
        {
          array[++i] = int.Parse(eiter.Current.ToString(),
                      System.Globalization.NumberStyles.Any,
                      System.Globalization.NumberFormatInfo.InvariantInfo);
        }
      }

    }	

    int ICollection<int>.Count
    {
      get { return ei.ValuesLocal.Count; }
    }

    /// <summary>
    /// Both Count and IsReadOnly come straight from ValuesLocal, so they reflect the element's
    /// current state at each call.
    /// </summary>
    bool ICollection<int>.IsReadOnly
    {
      get { return ei.ValuesLocal.IsReadOnly; }
    }

    /// <summary>
    /// Checks with Contains first so that a missing item returns false rather than relying on the
    /// underlying Remove; only the first matching occurrence is removed.
    /// </summary>
    bool ICollection<int>.Remove(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        if (ei.ValuesLocal.Contains(Convert.ToUInt16(item)))
        {
          ei.ValuesLocal.Remove(Convert.ToUInt16(item));
          return true;
        }
        return false;
      }
      if (ei.VR == VRType.SS)
      {
        if (ei.ValuesLocal.Contains(Convert.ToInt16(item)))
        {
          ei.ValuesLocal.Remove(Convert.ToInt16(item));
          return true;
        }
        return false;
      }
      
      // For IS the match is textual, so only a stored string exactly equal to item.ToString() is
      // removed.
      if (ei.ValuesLocal.Contains(item.ToString()))
      {
        ei.ValuesLocal.Remove(item.ToString());
        return true;
      }
      return false;

    }		
    #endregion
    

    #region IEnumerable<int> Members

    /// <summary>
    /// Each call creates a new enumerator over the element's current values.
    /// </summary>
    IEnumerator<int> IEnumerable<int>.GetEnumerator()
    {
      return new intList_Enumerator(ei);
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new intList_Enumerator(ei);
    }

    #endregion

    #region standard versions of IList methods, so multiple inheritance doesn't confuse things

    /// <summary>
    /// Same conversion and matching as the explicit IndexOf above.
    /// </summary>
    public int IndexOf(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        return ei.ValuesLocal.IndexOf(Convert.ToUInt16(item));
      }
      if (ei.VR == VRType.SS)
      {
        return ei.ValuesLocal.IndexOf(Convert.ToInt16(item));
      }
      return ei.ValuesLocal.IndexOf(item.ToString());
    }

    public void Insert(int index, int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        ei.ValuesLocal.Insert(index, Convert.ToUInt16(item));
      }
      else if (ei.VR == VRType.SS)
      {
        ei.ValuesLocal.Insert(index, Convert.ToInt16(item));
      }
      else
      {
        ei.ValuesLocal.Insert(index, item.ToString());
      }
    }

    public void RemoveAt(int index)
    {
      ei.Remove(index);
    }

    /// <summary>
    /// Same conversions as the explicit indexer; the setter replaces the value at index with the
    /// VR's storage form, and out-of-range ints overflow in the same way as Add.
    /// </summary>
    public int this[int index]
    {
      get
      {
        if (ei.VR == VRType.US || ei.VR == VRType.SL)
        {
          return Convert.ToInt32((ushort)ei.GetValue(index));
        }
        if (ei.VR == VRType.SS)
        {
          return Convert.ToInt32((short)ei.GetValue(index));
        }
        return int.Parse(ei.GetValue(index).ToString(),
                    System.Globalization.NumberStyles.Any,
                    System.Globalization.NumberFormatInfo.InvariantInfo);
      }
      set
      {
        if (ei.VR == VRType.US || ei.VR == VRType.SL)
        {
          ei.SetValue(index, Convert.ToUInt16(value));
        }
        else if (ei.VR == VRType.SS)
        {
          ei.SetValue(index, Convert.ToInt16(value));
        }
        else
        {
          ei.SetValue(index, value.ToString());
        }
      }
    }

    #endregion
    #region standard versions of ICollection methods, so multiple inheritance doesn't confuse things

    /// <summary>
    /// Same narrowing rules as the explicit Add above.
    /// </summary>
    public void Add(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        ei.Add(Convert.ToUInt16(item));
      }
      else if (ei.VR == VRType.SS)
      {
        ei.Add(Convert.ToInt16(item));
      }
      else
      {
        ei.Add(item.ToString());
      }
    }

    public void Clear()
    {
      ei.Clear();
    }

    public bool Contains(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        return ei.ValuesLocal.Contains(Convert.ToUInt16(item));
      }
      else if (ei.VR == VRType.SS)
      {
        return ei.ValuesLocal.Contains(Convert.ToInt16(item));
      }
      return ei.ValuesLocal.Contains(item.ToString());
    }

    /// <summary>
    /// Same slot arithmetic as the explicit CopyTo: writing begins at arrayIndex, or at 0 when it
    /// is negative.
    /// </summary>
    public void CopyTo(int[] array, int arrayIndex)
    {
      IEnumerator eiter = ei.GetValueEnumerator();
      int i = (arrayIndex > 0 ? arrayIndex : 0) - 1;
      while (eiter.MoveNext())
      {
        if (ei.VR == VRType.US || ei.VR == VRType.SL)
        {
          array[++i] = Convert.ToInt32((ushort)eiter.Current);
        }
        else if (ei.VR == VRType.SS)
        {
          array[++i] = Convert.ToInt32((short)eiter.Current);
        }
        else
        {
          array[++i] = int.Parse(eiter.Current.ToString(),
                      System.Globalization.NumberStyles.Any,
                      System.Globalization.NumberFormatInfo.InvariantInfo);
        }
      }
    }

    /// <summary>
    /// Counts stored values, so an IS element with two strings reports 2 even if one of them would
    /// not parse.
    /// </summary>
    public int Count
    {
      get { return ei.ValuesLocal.Count; }
    }

    public bool IsReadOnly
    {
      get { return ei.ValuesLocal.IsReadOnly; }
    }

    /// <summary>
    /// Returns true only when a value equal to the converted item was present and removed.
    /// </summary>
    public bool Remove(int item)
    {
      if (ei.VR == VRType.US || ei.VR == VRType.SL)
      {
        if (ei.ValuesLocal.Contains(Convert.ToUInt16(item)))
        {
          ei.ValuesLocal.Remove(Convert.ToUInt16(item));
          return true;
        }
        return false;
      }
      if (ei.VR == VRType.SS)
      {
        if (ei.ValuesLocal.Contains(Convert.ToInt16(item)))
        {
          ei.ValuesLocal.Remove(Convert.ToInt16(item));
          return true;
        }
        return false;
      }

      if (ei.ValuesLocal.Contains(item.ToString()))
      {
        ei.ValuesLocal.Remove(item.ToString());
        return true;
      }
      return false;

    }

    #endregion

    #region standard versions of IEnumerable methods, so multiple inheritance doesn't confuse things

    /// <summary>
    /// This public overload is the one foreach picks when the static type is IntegerList.
    /// </summary>
    public IEnumerator<int> GetEnumerator()
    {
      return new intList_Enumerator(ei);
    }

    #endregion

    #region IEnumerator class



    /// <summary>
    /// Wraps the element's value enumerator and converts each value only when Current is read, so a
    /// value that does not parse fails at that point and not at MoveNext.
    /// </summary>
    internal class intList_Enumerator : IEnumerator<int>
    {
      private Element gp;
      private IEnumerator enumer;

      public intList_Enumerator(Element e)
      {
        gp = e;
        // The underlying enumerator is taken once here; Reset and MoveNext are passed straight to
        // it.
        enumer = gp.GetValueEnumerator();
      }

      


      #region IEnumerator<int> Members

      /// <summary>
      /// The generic and non-generic Current use the same three conversions; the non-generic one
      /// returns the boxed int.
      /// </summary>
      int IEnumerator<int>.Current
      {
        get
        {
          if (gp.VR == VRType.US || gp.VR == VRType.SL)
          {
            return Convert.ToInt32((ushort)enumer.Current);
          }
          if (gp.VR == VRType.SS)
          {
            return Convert.ToInt32((short)enumer.Current);
          }	
          return int.Parse(enumer.Current.ToString(), 
            System.Globalization.NumberStyles.Any,
            System.Globalization.NumberFormatInfo.InvariantInfo);
        }
      }

      #endregion

      #region IDisposable Members

      /// <summary>
      /// After Dispose both fields are null, so any later MoveNext, Reset or Current on this
      /// enumerator throws NullReferenceException.
      /// </summary>
      void IDisposable.Dispose()
      {
        gp = null;
        enumer = null;
      }

      #endregion

      #region IEnumerator Members

      object IEnumerator.Current
      {
        get 
        {
          if (gp.VR == VRType.US || gp.VR == VRType.SL)
          {
            return Convert.ToInt32((ushort)enumer.Current);
          }
          if (gp.VR == VRType.SS)
          {
            return Convert.ToInt32((short)enumer.Current);
          }
          return int.Parse(enumer.Current.ToString(),
            System.Globalization.NumberStyles.Any,
            System.Globalization.NumberFormatInfo.InvariantInfo);
        }
      }

      /// <summary>
      /// Whether more values remain is decided entirely by the element's own enumerator.
      /// </summary>
      bool IEnumerator.MoveNext()
      {
        return enumer.MoveNext();
      }

      void IEnumerator.Reset()
      {
        enumer.Reset();
      }

      #endregion
    }

    #endregion
  }

}
