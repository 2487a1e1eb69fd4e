/*
 * Defines an image set as two lazily created sequences, selectors and time-based sets. An image
 * set selector is a usage flag plus a selector attribute. Both types have deep Clone and value
 * equality. ImageSetDefinition compares its sequences in order with SequenceEqual, which calls
 * each element's Equals, so two image sets match when their selectors match one by one. Unlike the
 * other Equals methods in these types, both here go straight to the field comparison without a
 * reference shortcut.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol {
  public class ImageSetDefinition : ICloneable {
    #region Private Members

    private ImageSetSelectorSequence m_ImageSetSelectorSequence;
    private TimeBasedImageSetsSequence m_TimeBasedImageSetsSequence;

    #endregion Private Members

    #region Getters/Setter

    /// <summary>
    /// Created on first read and never null. There is no setter, so Clone assigns the backing field
    /// directly.
    /// </summary>
    public ImageSetSelectorSequence ImageSetSelectorSequence {
      get {
        if (m_ImageSetSelectorSequence == null) {
          m_ImageSetSelectorSequence = new ImageSetSelectorSequence();
        }
        return m_ImageSetSelectorSequence;
      }
    }

    public TimeBasedImageSetsSequence TimeBasedImageSetsSequence {
      get {
        if (m_TimeBasedImageSetsSequence == null) {
          m_TimeBasedImageSetsSequence = new TimeBasedImageSetsSequence();
        }
        return m_TimeBasedImageSetsSequence;
      }
    }

    #endregion Getters/Setter

    #region Public Methods

    public ImageSetDefinition Clone() {
      var imageSetDefinition = new ImageSetDefinition();

      // Each sequence is replaced by its own Clone. Reading the getters on the source first
      // creates empty sequences if none existed.
      imageSetDefinition.m_ImageSetSelectorSequence = this.ImageSetSelectorSequence.Clone();
      imageSetDefinition.m_TimeBasedImageSetsSequence = this.TimeBasedImageSetsSequence.Clone();

      return imageSetDefinition;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    public override bool Equals(object obj) {
      return equals(obj as ImageSetDefinition);
    }

    /// <summary>
    /// Reading the getters creates empty sequences on both sides when they are absent, so an image
    /// set that was never filled compares equal to another empty one.
    /// </summary>
    private bool equals(ImageSetDefinition rhs) {
      if ((object)rhs == null) {
        return false;
      }

      return (this.ImageSetSelectorSequence.SequenceEqual<ImageSetSelectorDefinition>(rhs.ImageSetSelectorSequence)
        && this.TimeBasedImageSetsSequence.SequenceEqual<TimeBasedImageSetDefinition>(rhs.TimeBasedImageSetsSequence)
        );
    }

    public static bool operator ==(ImageSetDefinition lhs, ImageSetDefinition rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs == null;
      }
      else {
        result = lhs.equals(rhs);
      }

      return result;
    }

    public static bool operator !=(ImageSetDefinition lhs, ImageSetDefinition rhs) {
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

  public class ImageSetSelectorDefinition : ICloneable {

    #region Private Members

    private SelectorAttribute m_SelectorAttribute;
    private ImageSetSelectorUsageFlag m_UsageFlag;

    #endregion Private Members

    #region Public Methods

    public ImageSetSelectorDefinition() {
      UsageFlag = ImageSetSelectorUsageFlag.All;
    }

    #region Getters/Setters

    public ImageSetSelectorUsageFlag UsageFlag {
      get { return m_UsageFlag; }
      set { m_UsageFlag = value; }
    }

    public SelectorAttribute SelectorAttribute {
      get {
        if (m_SelectorAttribute == null) {
          m_SelectorAttribute = new SelectorAttribute();
        }

        return m_SelectorAttribute;
      }

      // Null may be stored; the next read then creates a fresh default attribute.
      set { m_SelectorAttribute = value; }
    }

    #endregion Getters/Setters

    /// <summary>
    /// Reading SelectorAttribute creates a default first if none was set, so the copy always
    /// carries a selector from SelectorAttribute.Clone.
    /// </summary>
    public ImageSetSelectorDefinition Clone() {
      var hangingProtocolDefinition = new ImageSetSelectorDefinition() {
        UsageFlag = this.UsageFlag,
        SelectorAttribute = this.SelectorAttribute.Clone()
      };

      return hangingProtocolDefinition;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    public override bool Equals(object obj) {
      return equals(obj as ImageSetSelectorDefinition);
    }

    /// <summary>
    /// Null gives false. Otherwise the flag must match and the selectors must compare equal under
    /// SelectorAttribute's == operator.
    /// </summary>
    private bool equals(ImageSetSelectorDefinition rhs) {
      if ((object)rhs == null) {
        return false;
      }

      return (this.UsageFlag == rhs.UsageFlag && this.SelectorAttribute == rhs.SelectorAttribute);
    }

    /// <summary>
    /// Object casts stop the null checks from re-entering this operator; two nulls compare equal.
    /// </summary>
    public static bool operator ==(ImageSetSelectorDefinition lhs, ImageSetSelectorDefinition rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs == null;
      }
      else {
        result = lhs.equals(rhs);
      }

      return result;
    }

    public static bool operator !=(ImageSetSelectorDefinition lhs, ImageSetSelectorDefinition rhs) {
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
