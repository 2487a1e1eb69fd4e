/*
 * Abstract base for a hanging protocol. It holds identifying and descriptive values plus lazily
 * created sequences of definitions, image sets and presentation groups, and supports deep cloning
 * and value equality. Subclasses supply CreateInstance so Clone can build the right concrete type
 * before copying, and may override AreEqual to add their own checks to Equals. The presentation
 * groups getter switches between a primary and an alternate list under
 * UseAlternatePresentationGroupsSequence. XML serialization carries the instance UID as a string
 * through SerializableInstanceUid; the Uid-typed property and the alternate members are ignored.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol {
  public abstract class HangingProtocolDefinition : ICloneable {

    #region Private Members

    private DefinitionSequence m_DefinitionSequence;
    private ImageSetsSequence m_ImageSetsSequence;
    private PresentationGroupsSequence m_AlternatePresentationGroupsSequence;
    private PresentationGroupsSequence m_PresentationGroupsSequence;
    private Uid m_InstanceUid;
    private string m_Name;
    private string m_Description;
    private string m_Creator;
    private DateTime m_CreationDateTime;
    private uint m_NumberOfPriorsReferenced;
    private bool m_UseAlternatePresentationGroupsSequence;

    #endregion Private Members

    #region Public Methods

    /// <summary>
    /// A new definition gets a freshly generated UID, the local current time and zero referenced
    /// priors.
    /// </summary>
    public HangingProtocolDefinition() {
      InstanceUid = Uid.Generate(6UL);
      CreationDateTime = DateTime.Now;
      NumberOfPriorsReferenced = 0;
    }

    /// <summary>
    /// Required for XML serialization
    /// </summary>
    public string SerializableInstanceUid {
      get { return this.InstanceUid.AsString; }
      // Parses the string back into a Uid. The getter reads AsString, so InstanceUid must be set,
      // which the constructor does.
      set { this.InstanceUid = new Uid(value); }
    }

    [XmlIgnore]
    public Uid InstanceUid {
      get { return m_InstanceUid; }
      set { m_InstanceUid = value; }
    }

    public string Name {
      get { return m_Name; }
      set { m_Name = value; }
    }

    public string Description {
      get { return m_Description; }
      set { m_Description = value; }
    }

    public string Creator {
      get { return m_Creator; }
      set { m_Creator = value; }
    }

    public DateTime CreationDateTime {
      get { return m_CreationDateTime; }
      set { m_CreationDateTime = value; }
    }

    public uint NumberOfPriorsReferenced {
      get { return m_NumberOfPriorsReferenced; }
      set { m_NumberOfPriorsReferenced = value; }
    }

    /// <summary>
    /// Each sequence getter creates its list on first read and has no setter, so callers fill it in
    /// place. Clone writes the backing fields directly.
    /// </summary>
    public DefinitionSequence DefinitionSequence {
      get {
        if (m_DefinitionSequence == null) {
          m_DefinitionSequence = new DefinitionSequence();
        }
        return m_DefinitionSequence;
      }
    }

    public ImageSetsSequence ImageSetsSequence {
      get {
        if (m_ImageSetsSequence == null) {
          m_ImageSetsSequence = new ImageSetsSequence();
        }
        return m_ImageSetsSequence;
      }
    }

    [XmlIgnore]
    public bool UseAlternatePresentationGroupsSequence {
      get { return m_UseAlternatePresentationGroupsSequence; }
      set { m_UseAlternatePresentationGroupsSequence = value; }
    }

    [XmlIgnore]
    public PresentationGroupsSequence AlternatePresentationGroupsSequence {
      get {
        if (m_AlternatePresentationGroupsSequence == null) {
          m_AlternatePresentationGroupsSequence = new PresentationGroupsSequence();
        }
        return m_AlternatePresentationGroupsSequence;
      }
    }

    /// <summary>
    /// When UseAlternatePresentationGroupsSequence is set and the alternate list has items, each
    /// alternate group is pointed at the primary field and the alternate list is returned instead.
    /// That field may still be null here, because it is read without lazy creation. Otherwise the
    /// primary list is created if needed and returned, so an empty alternate list always falls back
    /// to the primary.
    /// </summary>
    public PresentationGroupsSequence PresentationGroupsSequence {
      get {
        if (m_UseAlternatePresentationGroupsSequence == true && AlternatePresentationGroupsSequence.Count() > 0) {
          foreach (var availablePresentationGroup in this.AlternatePresentationGroupsSequence) {
            availablePresentationGroup.PrimaryPresentationSequence = m_PresentationGroupsSequence;
          }

          return this.AlternatePresentationGroupsSequence;
        }
        if (m_PresentationGroupsSequence == null) {
          m_PresentationGroupsSequence = new PresentationGroupsSequence();
        }

        return m_PresentationGroupsSequence;
      }
    }

    abstract protected HangingProtocolDefinition CreateInstance();

    /// <summary>
    /// Builds the concrete copy through CreateInstance and copies the scalar values. It then
    /// replaces each sequence field with the result of that sequence's Clone.
    /// </summary>
    public virtual HangingProtocolDefinition Clone() {
      var hangingProtocolDefinition = this.CreateInstance();

      hangingProtocolDefinition.InstanceUid = this.InstanceUid;
      hangingProtocolDefinition.Name = this.Name;
      hangingProtocolDefinition.Description = this.Description;
      hangingProtocolDefinition.Creator = this.Creator;
      hangingProtocolDefinition.CreationDateTime = this.CreationDateTime;
      hangingProtocolDefinition.NumberOfPriorsReferenced = this.NumberOfPriorsReferenced;

      hangingProtocolDefinition.m_DefinitionSequence = this.DefinitionSequence.Clone();
      hangingProtocolDefinition.m_ImageSetsSequence = this.ImageSetsSequence.Clone();
      hangingProtocolDefinition.m_PresentationGroupsSequence = this.PresentationGroupsSequence.Clone();
      hangingProtocolDefinition.m_AlternatePresentationGroupsSequence = this.AlternatePresentationGroupsSequence.Clone();

      return hangingProtocolDefinition;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    public override string ToString() {
      return Name;
    }

    public override bool Equals(object obj) {
      return Equals(obj as HangingProtocolDefinition);
    }

    /// <summary>
    /// After the reference and null checks, strings compare with current-culture rules and
    /// sequences compare element by element in order. The primary presentation field is used
    /// directly, so the alternate list plays no part. AreEqual runs last.
    /// </summary>
    public bool Equals(HangingProtocolDefinition obj) {

      var isEqual = base.Equals(obj);
      if (isEqual == false && obj != null) {
        isEqual = (
          this.InstanceUid == obj.InstanceUid &&
          String.Equals(this.Name, obj.Name, StringComparison.CurrentCulture) &&
          String.Equals(this.Description, obj.Description, StringComparison.CurrentCulture) &&
          String.Equals(this.Creator, obj.Creator, StringComparison.CurrentCulture) &&
          this.CreationDateTime == obj.CreationDateTime &&
          this.NumberOfPriorsReferenced == obj.NumberOfPriorsReferenced &&
          this.DefinitionSequence.SequenceEqual<StudyTypeDefinition>(obj.DefinitionSequence) &&
          this.ImageSetsSequence.SequenceEqual<ImageSetDefinition>(obj.ImageSetsSequence) &&
          this.m_PresentationGroupsSequence.SequenceEqual<DisplaySetPresentationGroupDefinition>(obj.m_PresentationGroupsSequence) &&
          AreEqual(obj)
          );
      }

      return isEqual;
    }

    /// <summary>
    /// Object casts avoid recursing into this operator when testing for null.
    /// </summary>
    public static bool operator ==(HangingProtocolDefinition lhs, HangingProtocolDefinition rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs == null;
      }
      else {
        result = lhs.Equals(rhs);
      }

      return result;
    }

    public static bool operator !=(HangingProtocolDefinition lhs, HangingProtocolDefinition rhs) {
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

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Default hook for subclass-specific equality; returning true leaves Equals decided by the
    /// base values alone.
    /// </summary>
    virtual protected bool AreEqual(HangingProtocolDefinition rhs) {
      return true;
    }

    #endregion Protected Methods
  }
}
