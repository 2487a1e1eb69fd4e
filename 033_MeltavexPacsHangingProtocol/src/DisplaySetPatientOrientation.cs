/*
 * Holds two AnatomicDirection values, Right and Bottom, and treats two instances as equal when
 * both values match. The parameterless constructor sets both to Unspecified.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol {
  public class DisplaySetPatientOrientation {
    #region Private Members

    private AnatomicDirection m_Right;
    private AnatomicDirection m_Bottom;

    #endregion Private Members

    public DisplaySetPatientOrientation() {
      Right = AnatomicDirection.Unspecified;
      Bottom = AnatomicDirection.Unspecified;
    }

    public DisplaySetPatientOrientation(AnatomicDirection right, AnatomicDirection bottom) {
      Right = right;
      Bottom = bottom;
    }

    #region Getters/Setters

    public AnatomicDirection Right {
      get { return m_Right; }
      set { m_Right = value; }
    }

    public AnatomicDirection Bottom {
      get { return m_Bottom; }
      set { m_Bottom = value; }
    }

    #endregion Getters/Setters

    public override bool Equals(object obj) {
      return Equals(obj as DisplaySetPatientOrientation);
    }

    /// <summary>
    /// The same reference returns true at once through object.Equals, and null gives false.
    /// Otherwise both directions must match.
    /// </summary>
    public bool Equals(DisplaySetPatientOrientation obj) {
      var isEqual = base.Equals(obj);
      if (isEqual == false && obj != null) {
        isEqual = (
          this.Right == obj.Right &&
          this.Bottom == obj.Bottom
          );
      }

      return isEqual;
    }

    /// <summary>
    /// Casting to object makes the null tests compare references instead of calling this operator
    /// again. Two nulls are equal; null and non-null are not.
    /// </summary>
    public static bool operator ==(DisplaySetPatientOrientation lhs, DisplaySetPatientOrientation rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs == null;
      }
      else {
        result = lhs.Equals(rhs);
      }

      return result;
    }

    /// <summary>
    /// Mirrors ==, so a != b is always the negation of a == b.
    /// </summary>
    public static bool operator !=(DisplaySetPatientOrientation lhs, DisplaySetPatientOrientation rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs != null;
      }
      else {
        result = !lhs.Equals(rhs);
      }

      return result;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }
  }
}
