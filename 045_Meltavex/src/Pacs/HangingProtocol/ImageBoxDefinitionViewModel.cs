/*
 * Wraps one ImageBoxDefinition for editing and display. Most properties write through to the model
 * and raise PropertyChanged only when the value changes. The view model also keeps a display Name.
 * While no display-set document is assigned, Name uses a default built from a Strings.Empty
 * resource and this box's image set label. Once a document is assigned, Name combines the
 * document's state, label, selected and total image counts and its own image set label. The
 * Document setter moves the event subscriptions from the old document to the new one, so those
 * name parts stay current while a document is attached.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Globalization;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.HangingProtocol {
    /// <summary>
    /// Instances of this class together represent a dynamic view of the model,
    /// which is a HangingProtocol.  This view of each ImageBox consists of
    /// expressing which DisplaySetDocument (if any) will populate the 
    /// ImageBox when the HangingProtocol is used.  Other dynamic states
    /// are also recorded, like mouse selection of the ImageBox, and
    /// ordering information for how a HangingProtocol might be asserted.
    /// </summary>
    internal class ImageBoxDefinitionViewModel : ViewModel<ImageBoxDefinition>, ISelectable, INotifyPropertyChanged {
        /// <summary>
        /// Cached fallback Name, rebuilt whenever ImageSetLabel changes. It is read by
        /// UpdateNameProperty when no document is attached.
        /// </summary>
        private String _defaultName = string.Empty;
        private string _imageSetLabel = string.Empty;
        private bool _isSelected;
        private DisplaySetDocumentViewModel _document;

        /// <summary>
        /// UpdateDefaultName must run before InitializeModel, because InitializeModel sets Name
        /// from _defaultName when no document is present. At construction the label is empty, so
        /// the default is just the resource in parentheses.
        /// </summary>
        public ImageBoxDefinitionViewModel(ImageBoxDefinition model)
            : base(model) {
            UpdateDefaultName();
            InitializeModel(Model);
        }

        /// <summary>
        /// Clears Name and drops the document reference, then lets the base class finish disposal.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                DeinitializeModel(Model);
                this._document = null;
            }
            base.Dispose(disposing);
        }


        public bool IsSelected {
            get { return _isSelected; }
            set {
                if(value != _isSelected) {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// The default name is rebuilt before Name so a box without a document shows the new label
        /// at once. When a document is attached, Name takes its parenthesized label from the
        /// document's own time-based image set instead.
        /// </summary>
        public string ImageSetLabel {
            get { return _imageSetLabel; }
            set {
                if (value != _imageSetLabel) {
                    _imageSetLabel = value;
                    UpdateDefaultName();
                    UpdateNameProperty();
                    OnPropertyChanged("ImageSetLabel");
                }
            }
        }

        /// <summary>
        /// Assigning null is allowed and switches Name back to the default. The old document is
        /// unhooked before the field changes, so its later events no longer rename this box.
        /// PropertyChanging is raised before anything is touched.
        /// </summary>
        public DisplaySetDocumentViewModel Document {
            get { return _document; }
            set {
                if (value != _document) {
                    OnPropertyChanging("Document");
                    if (_document != null) {
                        DeinitializeDocument(_document);
                    }
                    _document = value;
                    if (_document != null) {
                        InitializeDocument(_document);
                    }
                    UpdateNameProperty();
                    OnPropertyChanged("Document");
                }
            }
        }

        /// <summary>
        /// This and the model-backed properties that follow compare against the model's current
        /// value first, so assigning an equal value writes nothing and raises no event.
        /// </summary>
        public uint Number {
            get { return Model.Number; }
            set {
                if (value != Model.Number) {
                    Model.Number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        public ImageBoxLayoutType LayoutType {
            get { return Model.LayoutType; }
            set {
                if (value != Model.LayoutType) {
                    Model.LayoutType = value;
                    OnPropertyChanged("LayoutType");
                }
            }
        }

        public ImageBoxReformattingOperation ReformattingOperation {
            get { return Model.ReformattingOperation; }
            set {
                if (value != Model.ReformattingOperation) {
                    Model.ReformattingOperation = value;
                    OnPropertyChanged("ReformattingOperation");
                }
            }
        }

        public RectangleF SpatialPosition {
            get { return Model.SpatialPosition; }
            set {
                if (value != Model.SpatialPosition) {
                    Model.SpatialPosition = value;
                    OnPropertyChanged("SpatialPosition");
                }
            }
        }

        public RectangleF SpatialScale {
            get { return Model.SpatialScale; }
            set { Model.SpatialScale = value; }
        }

        public DisplaySetJustification HorizontalJustification {
            get { return Model.TileHorizontalJustification; }
            set {
                if (value != Model.TileHorizontalJustification) {
                    Model.TileHorizontalJustification = value;
                    OnPropertyChanged("HorizontalJustification");
                }
            }
        }

        public DisplaySetJustification VerticalJustification {
            get { return Model.TileVerticalJustification; }
            set {
                if (value != Model.TileVerticalJustification) {
                    Model.TileVerticalJustification = value;
                    OnPropertyChanged("VerticalJustification");
                }
            }
        }

        public bool ShowScale {
            get { return Model.ShowScale; }
            set {
                if (value != Model.ShowScale) {
                    Model.ShowScale = value;
                    OnPropertyChanged("ShowScale");
                }
            }
        }

        public System.Drawing.Size TileDimensions {
            get { return Model.TileDimensions; }
            set {
                if (value != Model.TileDimensions) {
                    Model.TileDimensions = value;
                    OnPropertyChanged("TileDimensions");
                }
            }
        }

        public ZoomType ZoomType {
            get { return Model.ZoomType; }
            set {
                if (value != Model.ZoomType) {
                    Model.ZoomType = value;
                    OnPropertyChanged("ZoomType");
                }
            }
        }

        public float ZoomLevel {
            get { return Model.ZoomLevel; }
            set {
                if (value != Model.ZoomLevel) {
                    Model.ZoomLevel = value;
                    OnPropertyChanged("ZoomLevel");
                }
            }
        }

        public bool AutoStartCine {
            get { return Model.AutoStartCine; }
            set {
                if (value != Model.AutoStartCine) {
                    Model.AutoStartCine = value;
                    OnPropertyChanged("AutoStartCine");
                }
            }
        }

        public uint RecommendedDisplayFrameRate {
            get { return Model.RecommendedDisplayFrameRate; }
            set {
                if (value != Model.RecommendedDisplayFrameRate) {
                    Model.RecommendedDisplayFrameRate = value;
                    OnPropertyChanged("RecommenedDisplayFrameRate");
                }
            }
        }

        public CinePlaybackSequencing PreferredPlaybackSequencing {
            get { return Model.PreferredPlaybackSequencing; }
            set {
                if (value != Model.PreferredPlaybackSequencing) {
                    Model.PreferredPlaybackSequencing = value;
                    OnPropertyChanged("PreferredPlaybackSequencing");
                }
            }
        }

        public bool UseDicomFrameRate {
            get { return Model.UseDicomFrameRate; }
            set {
                if (value != Model.UseDicomFrameRate) {
                    Model.UseDicomFrameRate = value;
                    OnPropertyChanged("UseDicomFrameRate");
                }
            }
        }

        public int SlabThickness {
            get { return Model.SlabThickness; }
            set {
                if (value != Model.SlabThickness) {
                    Model.SlabThickness = value;
                    OnPropertyChanged("SlabThickness");
                }
            }
        }

        /// <summary>
        /// Only State is handled, because only the Loading, Saving or Cancelling prefix of Name
        /// depends on it.
        /// </summary>
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
            case "State":
                UpdateNameProperty();
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Shared by both file collections, since either one changes the selected/total count in
        /// Name's suffix.
        /// </summary>
        private void OnDocumentDicomFilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            UpdateNameProperty();
        }

        private void InitializeModel(ImageBoxDefinition model) {
            UpdateNameProperty();
        }

        private void DeinitializeModel(ImageBoxDefinition model) {
            this.Name = string.Empty;
        }

        /// <summary>
        /// Subscribes to state changes and to both the full and the selected file collections.
        /// These are the document sources Name is built from.
        /// </summary>
        private void InitializeDocument(DisplaySetDocumentViewModel document) {
            document.PropertyChanged += OnDocumentPropertyChanged;
            document.DicomFiles.CollectionChanged += OnDocumentDicomFilesCollectionChanged;
            document.SelectedDicomFiles.CollectionChanged += OnDocumentDicomFilesCollectionChanged;
        }

        private void DeinitializeDocument(DisplaySetDocumentViewModel document) {
            document.PropertyChanged -= OnDocumentPropertyChanged;
            document.DicomFiles.CollectionChanged -= OnDocumentDicomFilesCollectionChanged;
            document.SelectedDicomFiles.CollectionChanged -= OnDocumentDicomFilesCollectionChanged;
        }

        /// <summary>
        /// Builds, for example, "&lt;Loading&gt; - CT Chest - 3/10 &lt;ImagesSelected&gt; (Prior)"
        /// for a loading document labelled "CT Chest" with 3 of 10 files selected and image set
        /// label "Prior". States other than Cancelling, Loading and Saving add no prefix. The
        /// counts are taken with Count() over each collection on every call.
        /// </summary>
        private void UpdateNameProperty() {
            if (this.Document == null || this.Document.Model == null) {
                this.Name = _defaultName;
                return;
            }
            var documentNameBuilder = new System.Text.StringBuilder();
            string prefixString = string.Empty;
            string suffixString = string.Empty;
            string labelString = string.Empty;
            string parenthesizedImageSetString = string.Empty;
            labelString = Document.Model.DisplaySet.Label;
            //prefix
            switch (this.Document.State) {
            case DocumentState.Cancelling:
                prefixString = string.Format(CultureInfo.CurrentCulture, "{0} - ", Strings.Cancelling);
                break;
            case DocumentState.Loading:
                prefixString = string.Format(CultureInfo.CurrentCulture, "{0} - ", Strings.Loading);
                break;
            case DocumentState.Saving:
                prefixString = string.Format(CultureInfo.CurrentCulture, "{0} - ", Strings.Saving);
                break;
            default:
                break;
            }
            //suffix
            suffixString = String.Format(CultureInfo.CurrentCulture, " - {0}/{1} {2}", Document.SelectedDicomFiles.Count(), Document.DicomFiles.Count(), Strings.ImagesSelected);
            //parenthesized image set string
            if (Document.Model.ImageSetContentController != null &&
                !String.IsNullOrWhiteSpace(Document.Model.ImageSetContentController.TimeBasedImageSet.ImageSetLabel)) {
                parenthesizedImageSetString = String.Format(CultureInfo.CurrentCulture, " ({0})", Document.Model.ImageSetContentController.TimeBasedImageSet.ImageSetLabel);
            }
            Name = String.Format(CultureInfo.CurrentCulture, "{0}{1}{2}{3}", prefixString, labelString, suffixString, parenthesizedImageSetString);
        }

        /// <summary>
        /// With label "Prior" this gives "(&lt;Empty&gt;) (Prior)". A blank or whitespace label
        /// gives just "(&lt;Empty&gt;)", where &lt;Empty&gt; is the Strings.Empty resource.
        /// </summary>
        private void UpdateDefaultName() {
            string parenthesizedImageSetString = string.Empty;
            if (!String.IsNullOrWhiteSpace(this.ImageSetLabel)) {
                parenthesizedImageSetString = String.Format(CultureInfo.CurrentCulture, " ({0})", this.ImageSetLabel);
            }
            _defaultName = String.Format(CultureInfo.CurrentCulture, "({0}){1}", Strings.Empty, parenthesizedImageSetString);
        }
    }
}
