/*
 * Defines the data model for a hanging protocol: the protocol itself, the study-matching
 * definitions it holds, and the image boxes that carry per-box display settings. HangingProtocol
 * owns three lazily created collections: definitions, image set definitions and layout pairs. It
 * derives a default modality and a display name from its definitions. Every type deep-copies
 * itself through Clone. Each compares by value through a typed Equals that runs only when the
 * Model base's Equals returns false. Each pairs that Equals with ==/!= operators that accept null
 * on either side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Dicom;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Models;
using ImageBox3DRenderingType = Meltavex.Pacs.HangingProtocol.ImageBox3DRenderingType;
using Modality = Meltavex.Dicom.Modality;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    /// <summary>
    /// Root of a hanging protocol: identity and descriptive fields, definitions used for matching,
    /// image set definitions and layouts, with value equality and hashing keyed on InstanceUid.
    /// </summary>
    public sealed class HangingProtocol : Model, ICloneable
    {
        /// <summary>
        /// Null until the first read of InstanceUid or an assignment; the getter fills it on
        /// demand.
        /// </summary>
        private Uid _instanceUid;
        private HangingProtocolDefinitionSequence _definitionSequence;
        private List<ImageSetDefinition> _imageSetsSequence;
        private List<HangingProtocolLayoutPair> _layouts;

        /// <summary>
        /// CreationDateTime starts as the local construction time; Clone and deserialization
        /// overwrite it afterwards through the public setter.
        /// </summary>
        public HangingProtocol()
        {
            CreationDateTime = DateTime.Now;
            NumberOfPriorsReferenced = 0;
        }

        /// <summary>
        /// Required for XML serialization (Uid has no parameterless constructor)
        /// </summary>
        public string SerializableInstanceUid
        {
            // Reads through InstanceUid, so serializing a protocol that never had a UID first
            // generates one and writes that value out.
            get { return InstanceUid.AsString; }
            set { InstanceUid = new Uid(value); }
        }

        /// <summary>
        /// Hidden from XML because SerializableInstanceUid carries the same value as a string.
        /// </summary>
        [XmlIgnore]
        public Uid InstanceUid
        {
            get
            {
                // The first read fixes the UID; later reads return the same instance, which keeps
                // GenerateHashCode stable for the object's lifetime.
                if (_instanceUid == null)
                {
                    _instanceUid = Uid.Generate(6);
                }
                return _instanceUid;
            }
            set
            {
                // Null is rejected, so once a UID is assigned the getter never falls back to
                // generating a new one.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (value != _instanceUid)
                {
                    _instanceUid = value;
                }
            }
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Creator { get; set; }
        public DateTime CreationDateTime { get; set; }
        public string ExternalDisplayName { get; set; }
        public string SpineLabelingOptionName { get; set; }
        public uint NumberOfPriorsReferenced { get; set; }
        /// <summary>
        /// The getter never returns null; assigning null just makes the next read create a fresh
        /// empty sequence.
        /// </summary>
        public HangingProtocolDefinitionSequence DefinitionSequence
        {
            get
            {
                if (_definitionSequence == null)
                {
                    _definitionSequence = new HangingProtocolDefinitionSequence();
                }

                return _definitionSequence;
            }
            set
            {
                _definitionSequence = value;
            }
        }

        /// <summary>
        /// There is no setter, so callers and Clone fill the list returned here; the lazy creation
        /// keeps that list non-null.
        /// </summary>
        public List<ImageSetDefinition> ImageSetsSequence
        {
            get
            {
                if (_imageSetsSequence == null)
                {
                    _imageSetsSequence = new List<ImageSetDefinition>();
                }

                return _imageSetsSequence;
            }
        }
      
        /// <summary>
        /// First read initializes through the property setter, so the getter never returns null
        /// even after Layouts was set to null.
        /// </summary>
        public List<HangingProtocolLayoutPair> Layouts
        {
            get
            {
                if (_layouts == null )
                {
                    Layouts = new List<HangingProtocolLayoutPair>();
                }

                return _layouts;
            }
            set
            {
                _layouts = value;
            }
        }

        /// <summary>
        /// With definitions present this is the first definition's modality as text, e.g. a CT
        /// definition followed by an MR one yields the CT value; with none it falls back to
        /// StudyModality, which may be null.
        /// </summary>
        [XmlIgnore]
        public string DefaultModality
        {
            get
            {
                if (DefinitionSequence.Count > 0)
                {
                    return DefinitionSequence[0].Modality.ToString();
                }
                return StudyModality;
            }
        }

        [XmlIgnore]
        public string StudyModality
        {
            get; 
            set;
        }

        public Guid? LayoutGuid { get; set; }
        public Guid? MultiStudyLayoutGuid { get; set; }

        /// <summary>
        /// Builds a label from all definitions in order; returns an empty string when there are
        /// none. Example: definitions CT with alias HEAD and MR with alias NECK give "CT, MR (HEAD,
        /// NECK)".
        /// </summary>
        public static string GenerateName(HangingProtocol hp)
        {
            string name = string.Empty;

            if (hp.DefinitionSequence.Count > 0)
            {
                string modalities = null;
                string bodyParts = null;

                foreach (HangingProtocolDefinition d in hp.DefinitionSequence)
                {
                    if (string.IsNullOrEmpty(modalities))
                    {
                        modalities = d.Modality.ToString();
                    }
                    else
                    {
                        modalities = string.Join(", ", new string[] { modalities, d.Modality.ToString() });
                    }

                    // Empty when the definition has no aliases; a definition whose aliases are
                    // empty but which comes first leaves bodyParts empty, so the next non-empty
                    // set replaces it.
                    string s = string.Join(", ", d.BodyPartAliases.ToArray());

                    if (string.IsNullOrEmpty(bodyParts))
                    {
                        bodyParts = s;
                    }
                    else
                    {
                        bodyParts = string.Join(", ", new string[] { bodyParts, s });
                    }
                }

                name = modalities;
                // The parenthesised part appears only when some aliases were collected, e.g. a
                // single CT definition with no aliases gives just "CT".
                if (!string.IsNullOrEmpty(bodyParts))
                {
                    name += " (" + bodyParts + ")";
                }
            }

            return name;
        }

        #region ICloneable Members

        /// <summary>
        /// Deep copy that keeps the same InstanceUid, so the clone hashes like the original.
        /// Definitions, image sets and layout pairs are each cloned element by element, so edits to
        /// the clone's collections do not reach the original.
        /// </summary>
        public HangingProtocol Clone()
        {
            HangingProtocol c = new HangingProtocol();
            c.InstanceUid = this.InstanceUid;
            c.Name = this.Name;
            c.Description = this.Description;
            c.Creator = this.Creator;
            c.CreationDateTime = this.CreationDateTime;
            c.ExternalDisplayName = this.ExternalDisplayName;
            c.SpineLabelingOptionName = this.SpineLabelingOptionName;
            c.NumberOfPriorsReferenced = this.NumberOfPriorsReferenced;
            // Replaces the clone's lazily created sequence with a copy of this one.
            c.DefinitionSequence = this.DefinitionSequence.Clone();
            // ImageSetsSequence has no setter, so the copies are appended to the clone's own empty
            // list.
            foreach (ImageSetDefinition isd in ImageSetsSequence)
            {
                c.ImageSetsSequence.Add(isd.Clone());
            }

            foreach (HangingProtocolLayoutPair p in this.Layouts)
            {
                c.Layouts.Add(p.Clone());
            }

            return c;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region Object Members

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A non-HangingProtocol argument becomes null through "as", and the typed overload then
        /// returns whatever base.Equals gave for null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as HangingProtocol);
        }

        public bool Equals(HangingProtocol obj)
        {
            // A true result from the base skips the field comparison; the field comparison only
            // runs when the base says false and obj is non-null.
            bool isEqual = base.Equals(obj);

            if (!isEqual && obj != null)
            {
                // Strings compare with the current culture, and two nulls count as equal.
                // Definitions and image sets must match element by element in the same order.
                isEqual = (InstanceUid == obj.InstanceUid)
                    && (string.Equals(Name, obj.Name, StringComparison.CurrentCulture))
                    && (string.Equals(Description, obj.Description, StringComparison.CurrentCulture))
                    && (string.Equals(Creator, obj.Creator, StringComparison.CurrentCulture))
                    && (string.Equals(ExternalDisplayName, obj.ExternalDisplayName, StringComparison.CurrentCulture))
                    && (CreationDateTime == obj.CreationDateTime)
                    && (NumberOfPriorsReferenced == obj.NumberOfPriorsReferenced)
                    && DefinitionSequence.SequenceEqual(obj.DefinitionSequence)
                    && ImageSetsSequence.SequenceEqual(obj.ImageSetsSequence);

                if (isEqual)
                {
                    // Layouts must have the same count and match position by position under
                    // HangingProtocolLayoutPair's != operator; the first mismatch stops the loop.
                    if ((isEqual = (Layouts.Count == obj.Layouts.Count)) == true)
                    {
                        for (int i = 0; i < this.Layouts.Count; ++i)
                        {
                            if (Layouts[i] != obj.Layouts[i])
                            {
                                isEqual = false;
                                break;
                            }
                        }
                    }
                }
            }

            return isEqual;
        }

        /// <summary>
        /// Casting to object uses reference comparison for the null checks, so the overloaded
        /// operator does not call itself. Two nulls are equal, and null never equals a non-null
        /// protocol.
        /// </summary>
        public static bool operator ==(HangingProtocol lhs, HangingProtocol rhs)
        {
            bool isEqual = false;

            if (((object)lhs) == null)
            {
                return ((object)rhs == null);
            }
            else
            {
                isEqual = lhs.Equals(rhs);
            }

            return isEqual;
        }

        /// <summary>
        /// Mirrors operator ==, with the same null handling and the negated typed Equals.
        /// </summary>
        public static bool operator !=(HangingProtocol lhs, HangingProtocol rhs)
        {
            bool isNotEqual = false;

            if (((object)lhs) == null)
            {
                isNotEqual = ((object)rhs != null);
            }
            else
            {
                isNotEqual = !lhs.Equals(rhs);
            }

            return isNotEqual;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only the UID feeds the hash, so protocols that differ in content but share a UID
        /// collide. Because field-based equality also requires equal UIDs, equal protocols still
        /// hash alike.
        /// </summary>
        protected override int GenerateHashCode()
        {
            return InstanceUid.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// One matching criterion set for studies: modality, body part, laterality, three coded
    /// sequences and free-text body part aliases.
    /// </summary>
    public sealed class HangingProtocolDefinition : Model, ICloneable
    {
        private AnatomicRegionSequence _anatomicRegionSequence;
        private ProcedureCodeSequence _procedureCodeSequence;
        private ReasonForRequestedProcedureCodeSequence _reasonForRequestedProcedureCodeSequence;
        private BodyPartAliases _similarStudyDescriptions;

        /// <summary>
        /// BodyPart and Laterality start at their NotSet values; Modality keeps its enum default.
        /// </summary>
        public HangingProtocolDefinition()
        {
            BodyPart = BodyPart.BodyPartNotSet;
            Laterality = Laterality.LateralityNotSet;
        }

        public Modality Modality { get; set; }
        /// <summary>
        /// This getter and the other sequence getters below follow the same lazy pattern: never
        /// null on read, and a null assignment is replaced by an empty instance on the next read.
        /// </summary>
        public AnatomicRegionSequence AnatomicRegionSequence
        {
            get
            {
                if (_anatomicRegionSequence == null)
                {
                    _anatomicRegionSequence = new AnatomicRegionSequence();
                }

                return _anatomicRegionSequence;
            }
            set
            {
                _anatomicRegionSequence = value;
            }
        }

        public ProcedureCodeSequence ProcedureCodeSequence
        {
            get
            {
                if (_procedureCodeSequence == null)
                {
                    _procedureCodeSequence = new ProcedureCodeSequence();
                }
                return _procedureCodeSequence;
            }
            set
            {
                _procedureCodeSequence = value;
            }
        }

        public ReasonForRequestedProcedureCodeSequence ReasonForRequestedProcedureCodeSequence
        {
            get
            {
                if(_reasonForRequestedProcedureCodeSequence == null)
                {
                    _reasonForRequestedProcedureCodeSequence = new ReasonForRequestedProcedureCodeSequence();
                }
                return _reasonForRequestedProcedureCodeSequence;
            }
            set
            {
                _reasonForRequestedProcedureCodeSequence = value;
            }
        }

        public Laterality Laterality { get; set; }

        public BodyPart BodyPart { get; set; }

        /// <summary>
        /// Lazily created like the sequences; GenerateName joins these strings into the protocol's
        /// display name.
        /// </summary>
        public BodyPartAliases BodyPartAliases 
        { 
            get
            {
                if (_similarStudyDescriptions == null)
                {
                    _similarStudyDescriptions = new BodyPartAliases();
                }

                return _similarStudyDescriptions;
            }
            set
            {
                _similarStudyDescriptions = value;
            }
        }
        
        #region ICloneable Members

        /// <summary>
        /// Copies the value fields and clones each sequence through Clone&lt;T&gt;. Aliases are
        /// copied string by string into a fresh collection, so the clone owns all its collections.
        /// </summary>
        public HangingProtocolDefinition Clone()
        {
            HangingProtocolDefinition d = new HangingProtocolDefinition();
            d.Modality = Modality;
            d.BodyPart = this.BodyPart;
            d.Laterality = this.Laterality;
            
            d.AnatomicRegionSequence = this.AnatomicRegionSequence.Clone<AnatomicRegionSequence>();
            d.ProcedureCodeSequence = this.ProcedureCodeSequence.Clone<ProcedureCodeSequence>();
            d.ReasonForRequestedProcedureCodeSequence = this.ReasonForRequestedProcedureCodeSequence.Clone<ReasonForRequestedProcedureCodeSequence>();

            foreach (string s in this.BodyPartAliases)
            {
                d.BodyPartAliases.Add(s);
            }

            return d;
        }
        
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        
        #endregion

        #region Object Members

        public override bool Equals(object obj)
        {
            return Equals(obj as HangingProtocolDefinition);
        }
        
        /// <summary>
        /// Staged comparison: scalar fields first, then the three coded sequences through their own
        /// == operators, then the aliases. Each stage runs only if the previous one held.
        /// </summary>
        public bool Equals(HangingProtocolDefinition obj)
        {
            bool isEqual = base.Equals(obj);

            if (!isEqual && obj != null)
            {
                isEqual = (Modality == obj.Modality)
                    && (BodyPart == obj.BodyPart)
                    && (Laterality == obj.Laterality);
 
                if (isEqual)
                {
                    isEqual = (this.AnatomicRegionSequence == obj.AnatomicRegionSequence);
                    if (isEqual)
                    {
                        isEqual = (this.ProcedureCodeSequence == obj.ProcedureCodeSequence);
                        if (isEqual)
                        {
                            isEqual = (this.ReasonForRequestedProcedureCodeSequence == obj.ReasonForRequestedProcedureCodeSequence);
                            if (isEqual)
                            {
                                // Aliases compare by count and membership, so order does not
                                // matter: ["HEAD", "NECK"] equals ["NECK", "HEAD"].
                                if ((isEqual = (this.BodyPartAliases.Count == obj.BodyPartAliases.Count)) == true)
                                {
                                    foreach (string s in obj.BodyPartAliases)
                                    {
                                        if (!this.BodyPartAliases.Contains(s))
                                        {
                                            isEqual = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return isEqual;
        }
        
        /// <summary>
        /// Same null-safe pattern as HangingProtocol: object casts avoid recursion, two nulls are
        /// equal, and otherwise the typed Equals decides.
        /// </summary>
        public static bool operator ==(HangingProtocolDefinition lhs, HangingProtocolDefinition rhs)
        {
            bool isEqual = false;

            if (((object)lhs) == null)
            {
                return ((object)rhs == null);
            }
            else
            {
                isEqual = lhs.Equals(rhs);
            }

            return isEqual;
        }
        
        public static bool operator !=(HangingProtocolDefinition lhs, HangingProtocolDefinition rhs)
        {
            bool isNotEqual = false;

            if (((object)lhs) == null)
            {
                isNotEqual = ((object)rhs != null);
            }
            else
            {
                isNotEqual = !lhs.Equals(rhs);
            }

            return isNotEqual;
        }

        public override int GetHashCode ()
        {
            return base.GetHashCode();
        }
       
        #endregion
    }

    /// <summary>
    /// Display settings for one image box: position, tiling, zoom, cine playback and reformatting.
    /// Every setter raises OnPropertyChanged only when the value actually changes.
    /// </summary>
    public sealed class ImageBox : Model, ICloneable
    {
        /// <summary>
        /// Defaults describe one box with a single 1x1 tile, filling a 1 by 1 rectangle at the
        /// origin, tiled, scrolling horizontally, zoom level 1, and cine at 30 frames per second
        /// that starts automatically and uses the DICOM frame rate.
        /// </summary>
        private uint _number = 1;
        private RectangleF _spatialPosition = new RectangleF(0, 0, 1, 1);
        private ImageBoxLayoutType _layoutType = ImageBoxLayoutType.Tiled;
        private ImageBoxScrollDirection _scrollDirection = ImageBoxScrollDirection.Horizontal;
        private DisplaySetJustification _tileHorizontalJustification;
        private DisplaySetJustification _tileVerticalJustification;
        private uint _tileHorizontalDimension = 1;
        private uint _tileVerticalDimension = 1;
        private ZoomType _zoomType;
        private float _zoomLevel = 1.0f;
        private bool _showScale;
        private CinePlaybackSequencing _preferredPlaybackSequencing;
        private uint _recommendedDislayFrameRate = 30;
        private bool _autoStartCine = true;
        private bool _useDicomFrameRate = true;
        private ImageBoxReformattingOperation _reformattingOperation = ImageBoxReformattingOperation.Unknown;
        private ImageBox3DRenderingType _rendering3DType = ImageBox3DRenderingType.Volume;

        public ImageBox()
        {
        }

        /// <summary>
        /// Numbers start at 1; assigning 0 throws, and uint rules out negatives.
        /// </summary>
        public uint Number
        {
            get
            {
                return _number;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value must be greater than, or equal to, one.");
                }
                
                // The check comes before the equality test, so even an unchanged invalid value
                // throws; a valid but unchanged value raises no notification.
                if (value != _number)
                {
                    _number = value;
                    this.OnPropertyChanged("Number");
                }
            }
        }

        public RectangleF SpatialPosition
        {
            get
            {
                return _spatialPosition;
            }
            set
            {
                if (value != _spatialPosition)
                {
                    _spatialPosition = value;
                    this.OnPropertyChanged("SpatialPosition");
                }
            }
        }

        public ImageBoxLayoutType LayoutType
        {
            get
            {
                return _layoutType;
            }
            set
            {
                if (value != _layoutType)
                {
                    _layoutType = value;
                    this.OnPropertyChanged("LayoutType");
                }
            }
        }

        public ImageBoxScrollDirection ScrollDirection
        {
            get
            {
                return _scrollDirection;
            }
            set
            {
                if (value != _scrollDirection)
                {
                    _scrollDirection = value;
                    this.OnPropertyChanged("ScrollDirection");
                }
            }
        }
        
        public DisplaySetJustification TileHorizontalJustification
        {
            get
            {
                return _tileHorizontalJustification;
            }
            set
            {
                if (value != _tileHorizontalJustification)
                {
                    _tileHorizontalJustification = value;
                    this.OnPropertyChanged("TileHorizontalJustification");
                }
            }
        }

        public DisplaySetJustification TileVerticalJustification
        {
            get
            {
                return _tileVerticalJustification;
            }
            set
            {
                if (value != _tileVerticalJustification)
                {
                    _tileVerticalJustification = value;
                    this.OnPropertyChanged("TileVerticalJustification");
                }
            }
        }

        public uint TileHorizontalDimension
        {
            get
            {
                return _tileHorizontalDimension;
            }
            set
            {
                if (value != _tileHorizontalDimension)
                {
                    _tileHorizontalDimension = value;
                    this.OnPropertyChanged("TileHorizontalDimension");
                }
            }
        }

        public uint TileVerticalDimension
        {
            get
            {
                return _tileVerticalDimension;
            }
            set
            {
                if (value != _tileVerticalDimension)
                {
                    _tileVerticalDimension = value;
                    this.OnPropertyChanged("TileVerticalDimension");
                }
            }
        }

        /// <summary>
        /// Combined view of the two tile dimensions, cast between uint and int.
        /// </summary>
        public Size TileDimensions
        {
            get
            {
                return new Size((int)TileHorizontalDimension, (int)TileVerticalDimension);
            }
            set
            {
                if (value != TileDimensions)
                {
                    // An empty Size (0x0) resets to a single 1x1 tile. Any other size is stored as
                    // is, so Size(2, 3) gives 2 columns and 3 rows, and Size(0, 3) stores a
                    // horizontal dimension of 0.
                    if (value == default(Size))
                    {
                        _tileHorizontalDimension = 1;
                        _tileVerticalDimension = 1;
                    }
                    else
                    {
                        _tileHorizontalDimension = (uint)value.Width;
                        _tileVerticalDimension = (uint)value.Height;
                    }

                    // The fields are written directly, so only "TileDimensions" is raised.
                    // Listeners of TileHorizontalDimension or TileVerticalDimension receive
                    // nothing from this path.
                    this.OnPropertyChanged("TileDimensions");
                }
            }
        }

        public ZoomType Zoom
        {
            get
            {
                return _zoomType;
            }
            set
            {
                if (value != _zoomType)
                {
                    _zoomType = value;
                    this.OnPropertyChanged("Zoom");
                }
            }
        }

        public float ZoomLevel
        {
            get
            {
                return _zoomLevel;
            }
            set
            {
                if (value != _zoomLevel)
                {
                    _zoomLevel = value;
                    OnPropertyChanged("ZoomLevel");
                }
            }
        }

        public bool ShowScale
        {
            get
            {
                return _showScale;
            }
            set
            {
                if (value != _showScale)
                {
                    _showScale = value;
                    this.OnPropertyChanged("ShowScale");
                }
            }
        }
        
        public CinePlaybackSequencing PreferredPlaybackSequencing
        {
            get
            {
                return _preferredPlaybackSequencing;
            }
            set
            {
                if (value != _preferredPlaybackSequencing)
                {
                    _preferredPlaybackSequencing = value;
                    this.OnPropertyChanged("PreferredPlaybackSequencing");
                }
            }
        }

        public uint RecommendedDisplayFrameRate
        {
            get
            {
                return _recommendedDislayFrameRate;
            }
            set
            {
                if (value != _recommendedDislayFrameRate)
                {
                    _recommendedDislayFrameRate = value;
                    this.OnPropertyChanged("RecommendedDisplayFrameRate");
                }
            }
        }

        public bool AutoStartCine
        {
            get { return _autoStartCine; }
            set
            {
                if (value != _autoStartCine)
                {
                    _autoStartCine = value;
                    this.OnPropertyChanged("AutoStartCine");
                }
            }
        }

        public bool UseDicomFrameRate
        {
            get { return _useDicomFrameRate; }
            set
            {
                if (value != _useDicomFrameRate)
                {
                    _useDicomFrameRate = value;
                    this.OnPropertyChanged("UseDicomFrameRate");
                }
            }
        }
        
        public ImageBoxReformattingOperation ReformattingOperation
        {
            get
            {
                return _reformattingOperation;
            }
            set
            {
                if (value != _reformattingOperation)
                {
                    _reformattingOperation = value;
                    this.OnPropertyChanged("ReformattingOperation");
                }
            }
        }

        public ImageBox3DRenderingType Rendering3DType
        {
            get
            {
                return _rendering3DType;
            }
            set
            {
                if (value != _rendering3DType)
                {
                    _rendering3DType = value;
                    this.OnPropertyChanged("Rendering3DType");
                }
            }
        }

        /// <summary>
        /// Not copied by Clone and not used by Equals or GenerateHashCode, so it has no effect on
        /// box identity.
        /// </summary>
        internal DisplaySet DisplaySet
        {
            get;
            set;
        }
        
        #region ICloneable Members

        /// <summary>
        /// Copies every public setting through the setters, so Number validation runs again. Only
        /// values that differ from the new box's defaults raise change notifications.
        /// </summary>
        public ImageBox Clone()
        {
            ImageBox i = new ImageBox();
            i.Number = Number;
            i.SpatialPosition = new RectangleF(SpatialPosition.X, SpatialPosition.Y, SpatialPosition.Width, SpatialPosition.Height);
            i.LayoutType = LayoutType;
            i.ScrollDirection = ScrollDirection;
            i.TileHorizontalJustification = TileHorizontalJustification;
            i.TileVerticalJustification = TileVerticalJustification;
            i.TileHorizontalDimension = TileHorizontalDimension;
            i.TileVerticalDimension = TileVerticalDimension;
            i.Zoom = Zoom;
            i.ZoomLevel = ZoomLevel;
            i.ShowScale = ShowScale;
            i.PreferredPlaybackSequencing = PreferredPlaybackSequencing;
            i.RecommendedDisplayFrameRate = RecommendedDisplayFrameRate;
            i.AutoStartCine = AutoStartCine;
            i.UseDicomFrameRate = UseDicomFrameRate;
            i.ReformattingOperation = ReformattingOperation;
            i.Rendering3DType = Rendering3DType;
            return i;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        
        #endregion

        #region Object Members

        public override bool Equals(object obj)
        {
            return Equals(obj as ImageBox);
        }
        
        /// <summary>
        /// Compares every public setting; DisplaySet is left out. ZoomLevel uses exact float
        /// equality.
        /// </summary>
        public bool Equals(ImageBox obj)
        {
            bool isEqual = base.Equals(obj);

            if (!isEqual && obj != null)
            {
                isEqual = (Number == obj.Number)
                    && (SpatialPosition == obj.SpatialPosition)
                    && (LayoutType == obj.LayoutType)
                    && (ScrollDirection == obj.ScrollDirection)
                    && (TileHorizontalJustification == obj.TileHorizontalJustification)
                    && (TileVerticalJustification == obj.TileVerticalJustification)
                    && (TileHorizontalDimension == obj.TileHorizontalDimension)
                    && (TileVerticalDimension == obj.TileVerticalDimension)
                    && (Zoom == obj.Zoom)
                    && (ZoomLevel == obj.ZoomLevel)
                    && (ShowScale == obj.ShowScale)
                    && (PreferredPlaybackSequencing == obj.PreferredPlaybackSequencing)
                    && (RecommendedDisplayFrameRate == obj.RecommendedDisplayFrameRate)
                    && (AutoStartCine == obj.AutoStartCine)
                    && (UseDicomFrameRate == obj.UseDicomFrameRate)
                    && (ReformattingOperation == obj.ReformattingOperation)
                    && (Rendering3DType == obj.Rendering3DType);
            }

            return isEqual;
        }

        /// <summary>
        /// Null-safe operator: object casts avoid recursion, two nulls are equal, and otherwise the
        /// typed Equals decides.
        /// </summary>
        public static bool operator ==(ImageBox lhs, ImageBox rhs)
        {
            bool isEqual = false;

            if (((object)lhs) == null)
            {
                return ((object)rhs == null);
            }
            else
            {
                isEqual = lhs.Equals(rhs);
            }

            return isEqual;
        }

        public static bool operator !=(ImageBox lhs, ImageBox rhs)
        {
            bool isNotEqual = false;

            if (((object)lhs) == null)
            {
                isNotEqual = ((object)rhs != null);
            }
            else
            {
                isNotEqual = !lhs.Equals(rhs);
            }

            return isNotEqual;
        }

        public override int GetHashCode ()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// XORs every compared setting, so boxes that are equal by field hash alike. ZoomLevel is
        /// truncated first, so 1.2 and 1.9 both contribute 1. XOR is symmetric, so swapping
        /// equal-valued fields, such as 2x3 versus 3x2 tiles, leaves the hash unchanged.
        /// </summary>
        protected override int GenerateHashCode()
        {
            return (int)Number
                   ^ (int)LayoutType
                   ^ (int)ScrollDirection
                   ^ (int)TileHorizontalJustification
                   ^ (int)TileVerticalJustification
                   ^ (int)TileHorizontalDimension
                   ^ (int)TileVerticalDimension
                   ^ (int)Zoom
                   ^ (int)ZoomLevel
                   ^ (int)PreferredPlaybackSequencing
                   ^ (int)RecommendedDisplayFrameRate
                   ^ (int)ReformattingOperation
                   ^ (int)Rendering3DType
                   ^ SpatialPosition.GetHashCode()
                   ^ ShowScale.GetHashCode()
                   ^ AutoStartCine.GetHashCode()
                   ^ UseDicomFrameRate.GetHashCode();
        }
        
        #endregion
    }
}
