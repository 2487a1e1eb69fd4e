/*
 * Groups a selector attribute, an operator, an attribute-presence value and an image-plane flag
 * into one unit that can be deep-copied and compared by value. The selector attribute is created
 * on first read, so Clone and Equals always see a non-null instance. A copy gets its selector
 * through SelectorAttribute.Clone. New instances start with Operator set to Empty and presence set
 * to NoValue.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Utilities;

namespace Meltavex.Pacs.HangingProtocol {
  public class FilterOperation : ICloneable {
    #region Private Members

    private SelectorAttribute m_SelectorAttribute;
    private bool m_FilterByImagePlane;
    private FilterByAttributePresence m_FilterByAttributePresence;
    private FilterByOperator m_Operator;

    #endregion Private Members

    #region Public Methods

    public FilterOperation() {
      Operator = FilterByOperator.Empty;
      FilterByAttributePresence = FilterByAttributePresence.NoValue;
    }

    #region Getters/Setters

    public bool FilterByImagePlane {
      get { return m_FilterByImagePlane; }
      set { m_FilterByImagePlane = value; }
    }

    public FilterByAttributePresence FilterByAttributePresence {
      get { return m_FilterByAttributePresence; }
      set { m_FilterByAttributePresence = value; }
    }

    public SelectorAttribute SelectorAttribute {
      get {
        if (m_SelectorAttribute == null) {
          m_SelectorAttribute = new SelectorAttribute();
        }

        return m_SelectorAttribute;
      }

      // Stores the value only when SelectorAttribute's != operator reports a difference. If null
      // is stored, the next read creates a fresh default attribute.
      set {
        if (m_SelectorAttribute != value) {
          m_SelectorAttribute = value;
        }
      }
    }

    public FilterByOperator Operator {
      get { return m_Operator; }
      set { m_Operator = value; }
    }

    #endregion Getters/Setter

    /// <summary>
    /// Reading SelectorAttribute here creates a default one first if none was set, so the copy
    /// always receives a cloned selector; the other three values are copied as they are.
    /// </summary>
    public FilterOperation Clone() {

      var filterOperation = new FilterOperation() {
        FilterByImagePlane = this.FilterByImagePlane,
        FilterByAttributePresence = this.FilterByAttributePresence,
        SelectorAttribute = this.SelectorAttribute.Clone(),
        Operator = this.Operator
      };

      return filterOperation;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    public override bool Equals(object obj) {
      return equals(obj as FilterOperation);
    }

    /// <summary>
    /// Returns true at once for the same reference and false for null. Otherwise all four values
    /// must match, with the selectors compared by SelectorAttribute's == operator.
    /// </summary>
    private bool equals(FilterOperation rhs) {
      bool result = base.Equals(rhs);
      if (result == false && rhs != null) {
        result = (this.FilterByImagePlane == rhs.FilterByImagePlane && this.FilterByAttributePresence == rhs.FilterByAttributePresence
          && this.SelectorAttribute == rhs.SelectorAttribute
          && this.Operator == rhs.Operator);
      }

      return result;
    }

    /// <summary>
    /// The object casts keep the null checks from recursing into this operator.
    /// </summary>
    public static bool operator ==(FilterOperation lhs, FilterOperation rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs == null;
      }
      else {
        result = lhs.equals(rhs);
      }

      return result;
    }

    public static bool operator !=(FilterOperation lhs, FilterOperation rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs != null;
      }
      else {
        result = !lhs.equals(rhs);
      }

      return result;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    #endregion Public Methods
  }
}
