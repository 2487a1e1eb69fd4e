/*
 * Presents a DICOM element of VR FL as a list of PointF, treating its flat value list as
 * consecutive pairs, with X at even index 2i and Y at 2i+1. Every list operation reads or writes
 * the element's ValuesLocal directly, so changes made here show up in the element and the reverse.
 * The nested enumerator walks the element's own value enumerator two values per point.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace Meltavex.Common.DicomData.Iod
{
  /// <summary>
  /// This class is provided in order to allow usage of element lists containing
  /// sets of points with IndexOf, Insert, RemoveAt etc.
  /// </summary>
  public sealed class PointFList : IList<PointF>
  {
    private Element myPointFElement = null;

    /// <summary>
    /// Retrieve the element this object is based on.
    /// </summary>
    public Element BaseElement
    {
      get { return myPointFElement; }
    }


    /// <summary>
    /// Create a PointF type list on an element. The element must be a PointF based element.
    /// </summary>
    /// <param name="e">Element to base this emulated class on</param>
    public PointFList(Element e)
    {
      // Only FL elements are accepted, since the indexer and the enumerator cast every stored
      // value to float.
      if (e == null) throw new ArgumentNullException("e");
      if (e.VR != VR.FL) throw new IncompatibleTypeException();

      myPointFElement = e;
    }

    #region IList<PointF> Members

    /// <summary>
    /// Scans pair by pair. float.Equals(object) is true only for a boxed float of equal value, so a
    /// stored value of another boxed type never matches.
    /// </summary>
    public int IndexOf(PointF item)
    {
      object x, y;
      int index = 0;
      while ((index * 2) < myPointFElement.ValuesLocal.Count)
      {
        x = myPointFElement.ValuesLocal[index * 2];
        y = myPointFElement.ValuesLocal[(index * 2) + 1];
        if (item.X.Equals(x) && item.Y.Equals(y))
          break;
        index++;
      }
      // The loop ends without a match only once index*2 reaches the value count. That case is
      // turned into -1.
      if ((index * 2) >= myPointFElement.ValuesLocal.Count)
        index = -1;
      return index;
    }

    public void Insert(int index, PointF item)
    {
      // X goes in first at 2i. It then pushes the old value at 2i to 2i+1, so inserting Y at 2i+1
      // keeps the pair together ahead of the shifted points.
      myPointFElement.ValuesLocal.Insert(index * 2, item.X);
      myPointFElement.ValuesLocal.Insert((index * 2) + 1, item.Y);
    }

    public void RemoveAt(int index)
    {
      // Y is removed before X so that X's index stays valid. For example, with [1,2,3,4],
      // RemoveAt(1) removes index 3 and then index 2, which leaves [1,2].
      myPointFElement.ValuesLocal.RemoveAt((index * 2) + 1);
      myPointFElement.ValuesLocal.RemoveAt(index * 2);
    }

    public PointF this[int index]
    {
      get
      {
        float x = ((float)myPointFElement.ValuesLocal[index * 2]),
              y = ((float)myPointFElement.ValuesLocal[(index * 2) + 1]);
        return new PointF(x, y);
      }
      set
      {
        myPointFElement.ValuesLocal[index * 2] = value.X;
        myPointFElement.ValuesLocal[(index * 2) + 1] = value.Y;
      }
    }
    #endregion

    #region ICollection<PointF> Members

    public void Add(PointF item)
    {
      myPointFElement.ValuesLocal.Add(item.X);
      myPointFElement.ValuesLocal.Add(item.Y);
    }

    public void Clear()
    {
      myPointFElement.ValuesLocal.Clear();
    }

    public bool Contains(PointF item)
    {
      return (IndexOf(item) >= 0);
    }

    /// <summary>
    /// No bounds check is made. The array needs room for Count points starting at arrayIndex, or
    /// the array assignment throws IndexOutOfRangeException.
    /// </summary>
    public void CopyTo(PointF[] array, int arrayIndex)
    {
      int index = 0;
      IEnumerator iter = GetEnumerator();
      while (iter.MoveNext())
      {
        PointF val = (PointF)iter.Current;
        array[arrayIndex + index] = val;
        index++;
      }
    }

    public int Count
    {
      // Uses integer division, so a trailing unpaired value is not counted. For example, 5 values
      // give 2 points.
      get { return myPointFElement.ValuesLocal.Count / 2; }
    }

    public bool IsReadOnly
    {
      get { return myPointFElement.ValuesLocal.IsReadOnly; }
    }

    public bool Remove(PointF item)
    {
      int index = IndexOf(item);
      if (index >= 0)
      {
        RemoveAt(index);
        return true;
      }
      return false;
    }

    #endregion

    #region IEnumerable<PointF> Members

    public IEnumerator<PointF> GetEnumerator()
    {
      return new PointFEnumerator(myPointFElement);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return new PointFEnumerator(myPointFElement);
    }

    #endregion

    #region Iterator Class

    internal class PointFEnumerator : IEnumerator<PointF>
    {
      private bool? IsMembershipGood = null;
      private Element myElement;
      private IEnumerator myEnum;
      private PointF myCurrentValue;

      public PointFEnumerator(Element e)
      {
        myElement = e;
        myEnum = myElement.GetValueEnumerator();
      }

      #region IEnumerator<PointF> Members

      PointF IEnumerator<PointF>.Current
      {
        // Before the first MoveNext the flag is null and the default point is returned. Once
        // MoveNext has returned false, this throws.
        get { if (IsMembershipGood != null && IsMembershipGood == false) throw new InvalidOperationException("End of collection reached"); return myCurrentValue; }
      }

      #endregion

      #region IDisposable Members

      void IDisposable.Dispose()
      {
        myEnum = null;
        myElement = null;
      }

      #endregion

      #region IEnumerator Members

      object IEnumerator.Current
      {
        get { if (IsMembershipGood != null && IsMembershipGood == false) throw new InvalidOperationException("End of collection reached"); return myCurrentValue; }
      }

      bool IEnumerator.MoveNext()
      {
        // A point needs two successive values. If the values run out after an X with no Y, this
        // returns false and the lone X is never yielded.
        IsMembershipGood = myEnum.MoveNext();
        if (IsMembershipGood != null && IsMembershipGood == false)
          return (bool)IsMembershipGood;

        // Move X
        float x = (float)myEnum.Current;
        IsMembershipGood = myEnum.MoveNext();
        if (IsMembershipGood != null && IsMembershipGood == false)
          return (bool)IsMembershipGood;

        // Move Y
        float y = (float)myEnum.Current;
        myCurrentValue = new PointF(x, y);
        IsMembershipGood = true;
        return (bool)IsMembershipGood;
      }

      void IEnumerator.Reset()
      {
        myEnum.Reset();
      }

      #endregion
    }

    #endregion
  }
}
