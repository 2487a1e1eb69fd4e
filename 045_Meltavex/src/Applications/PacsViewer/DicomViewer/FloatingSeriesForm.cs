/*
 * Floating tool window that shows one display set document in a tiled image box and sizes its tile
 * grid from the document's image count. Its view model is created lazily with a 1x1 tiled
 * definition. The view model's PropertyChanging and PropertyChanged handlers move the
 * DocumentChanged subscription from the old document to the new one, so changes to the current
 * document redraw the grid while the form is visible. The image box exists only from OnLoad until
 * Dispose, which is why members that use it check for null. Location and size are written to
 * DialogPreferences as the window loads, moves, resizes and closes, and mouse activation is
 * reported to the owning LightBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocolStudyPresenter;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public class FloatingSeriesForm : ViewerChildWindow
    {
        private LightBox _studyForm;
        private List<ImageDocumentViewModel> _imageDocs = new List<ImageDocumentViewModel>();
        private Panel _seriesPanel;
        private IContainer _components;

        private TiledImageBox _tiledImageBox;
        private bool _closeDownForm;
        private ImageBoxDefinitionViewModel _dataContext;
        /// <summary>
        /// This class holds the layout information about this floating Dialog
        /// </summary>
        private DialogPreferences _preferences;

        #region Constructor

        public FloatingSeriesForm(Form parent, LightBox lightBox, IDialogPreferenceProvider prefProvider) : base(parent, prefProvider)
        {
            // The base constructor has already received prefProvider by the time this check
            // throws.
            if (prefProvider == null)
            {
                throw new ArgumentException(Strings.R_SeriesChooserDialog0003);
            }
            
            AllowInternalChangesToImageboxLayout = true;
            _studyForm = lightBox;
            // GetPreferences is virtual, so an override in a derived class runs here before that
            // class's own constructor body.
            _preferences = GetPreferences(prefProvider);
            InitializeComponent();

            // Scaling is turned off while the form is rescaled by hand from AutoScaleBaseSize to
            // AutoScaleDimensions, then set back to Inherit. Scale runs only when the widths
            // differ; with a base of 6x13 and dimensions of 8x16 the factor is about 1.33x1.23.
            // The design dimensions are read before the mode changes: Mono clears them on any change of AutoScaleMode.
            SizeF factor = AutoScaleDimensions;
            AutoScaleMode = AutoScaleMode.None;
            if (!DesignMode)
            {
                if (factor.Width != AutoScaleBaseSize.Width)
                {
                    SizeF scale = new SizeF(factor.Width / AutoScaleBaseSize.Width, factor.Height / AutoScaleBaseSize.Height);
                    Scale(scale);
                    AutoScaleBaseSize = factor.ToSize();
                }
            }
            AutoScaleMode = AutoScaleMode.Inherit;

            // The main form's background color is copied once here, so later changes to it do not
            // reach the panel.
            _seriesPanel.BackColor = App.Instance.MainForm.BackgroundColor;
            
        }
        #endregion

        #region Properties
        /// <summary>
        /// The view model is created on first access with a single 1x1 tiled definition. The
        /// handlers wired here keep DocumentChanged attached only to the current Document, and
        /// UpdateKeyImagesSeriesLayout later sets the real tile size through the image box.
        /// </summary>
        internal ImageBoxDefinitionViewModel DataContext
        {
            get
            {
                if (_dataContext == null)
                {
                    var imageBoxDef = new ImageBoxDefinition();
                    imageBoxDef.LayoutType = ImageBoxLayoutType.Tiled;
                    imageBoxDef.TileDimensions = new Size(1, 1);

                    _dataContext = new ImageBoxDefinitionViewModel(imageBoxDef);
                    _dataContext.PropertyChanging += OnDataContextPropertyChanging;
                    _dataContext.PropertyChanged += OnDataContextPropertyChanged;
                }

                return _dataContext;
            }
        }

        /// <summary>
        /// Joins the resource prefix with the name of the document's parent, using an empty name
        /// when there is no document or no parent. Text is set from this only in
        /// CreateTiledImageBox, at load.
        /// </summary>
        protected virtual string TitleText
        {
            get
            {
                string studyName = string.Empty;

                if (DataContext.Document != null && DataContext.Document.Parent != null)
                {
                    studyName = DataContext.Document.Parent.Name;
                }

                return string.Format("{0}{1}", Strings.R_FloatingSeriesForm0001, studyName);
            }
        }

        public bool AllowInternalChangesToImageboxLayout { get; set; }

        /// <summary>
        /// This is our lightBox's main form StudyForm
        /// </summary>
        public LightBox StudyForm
        {
            get { return _studyForm; }
        }

        public DialogPreferences FloatingSeriesPreferences
        {
            get { return _preferences; }
        }

        public ImageControl ActiveChild
        {
            get { return _tiledImageBox.GetActiveImageControl(); }
        }

        //returns a list of selected image documents image docs in a floating series form
        //its tile image box document display set document 
        public List<ImageDocumentViewModel> SelectedImageDocuments
        {
            get { return _tiledImageBox.DisplaySetDocument.SelectedImageDocuments; }
        }

        public event KeyEventHandler CmdKeyDown;
        /// <summary>
        /// While any handler is attached to CmdKeyDown, every command key is passed to it and
        /// reported as handled by returning true. With no handler the method returns false, and the
        /// base implementation is not called.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (CmdKeyDown != null)
            {
                CmdKeyDown(this, new KeyEventArgs(keyData));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both subscription helpers do nothing until OnLoad has created the image box.
        /// </summary>
        private void UnSubscribeMouseEvents()
        {
            if (_tiledImageBox != null)
            {
                _tiledImageBox.MouseActivate -= OnMouseActivate;
            }
        }

        private void SubscribeToMouseEvents()
        {
            if (_tiledImageBox != null)
            {
                _tiledImageBox.MouseActivate += OnMouseActivate;
            }
        }

        /// <summary>
        /// The location is computed from the size the form has before the next line applies the
        /// saved size.
        /// </summary>
        public void LoadLocation()
        {
            Location = _preferences.GetLocation(Size, _studyForm);
            Size = _preferences.Size;
        }

        /// <summary>
        /// A hidden form skips the update, and OnVisibleChanged recomputes the layout when the form
        /// is shown, so changes made while it was hidden are applied then.
        /// </summary>
        private void OnDisplaySetChanged(DicomDocument sender)
        {
            if (Visible)
            {
                // Update the tile layout.
                UpdateKeyImagesSeriesLayout();
            }
        }
        #endregion  //End of Properties

        #region Render

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                UpdateKeyImagesSeriesLayout();
            }
        }

        /// <summary>
        /// This runs before Document is replaced and unhooks the outgoing document. With
        /// OnDataContextPropertyChanged, it keeps DocumentChanged subscribed on the current
        /// document only.
        /// </summary>
        private void OnDataContextPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Document":
                    if (DataContext.Document != null)
                    {
                        DataContext.Document.DocumentChanged -= OnDisplaySetChanged;
                    }
                    break;
            }
        }

        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Document":
                    if (DataContext.Document != null)
                    {
                        DataContext.Document.DocumentChanged += OnDisplaySetChanged;
                    }
                    break;
            }
        }

        protected virtual DialogPreferences GetPreferences(IDialogPreferenceProvider prefProvider)
        {
            return prefProvider.GetPreferences(this);
        }

        #endregion

        #region Form Methods
        /// <summary>
        /// Leaves the grid unchanged while the active study is not loaded or the document has no
        /// images. Otherwise it picks the smallest grid in the table that holds every image, with
        /// columns equal to rows or one more. For example, 7 images pass the 6-image step and get
        /// 3x3, and 13 images get 4x4. Above 64 images the grid stays 8x8, so some images then have
        /// no tile of their own.
        /// </summary>
        private void UpdateKeyImagesSeriesLayout()
        {
            // ActiveStudy is read whenever a LightBox was given; without one, the load-state check
            // is skipped.
            if (_studyForm != null && _studyForm.ActiveStudy.Model.State != DocumentState.Loaded)
            {
                return;
            }

            var imageCount = (DataContext.Document == null) ? 0 : DataContext.Document.ImageCount;
            if (imageCount == 0)
            {
                return;
            }

            var columns = (uint)1;
            var rows = (uint)1;

            if (imageCount == 1)
            {
                columns = 1;
                rows = 1;
            }
            else if (imageCount <= 2)
            {
                columns = 2;
                rows = 1;
            }
            else if (imageCount <= 4)
            {
                columns = 2;
                rows = 2;
            }
            else if (imageCount <= 6)
            {
                columns = 3;
                rows = 2;
            }
            else if (imageCount <= 9)
            {
                columns = 3;
                rows = 3;
            }
            else if (imageCount <= 12)
            {
                columns = 4;
                rows = 3;
            }
            else if (imageCount <= 16)
            {
                columns = 4;
                rows = 4;
            }
            else if (imageCount <= 20)
            {
                columns = 5;
                rows = 4;
            }
            else if (imageCount <= 25)
            {
                columns = 5;
                rows = 5;
            }
            else if (imageCount <= 30)
            {
                columns = 6;
                rows = 5;
            }
            else if (imageCount <= 36)
            {
                columns = 6;
                rows = 6;
            }
            else if (imageCount <= 42)
            {
                columns = 7;
                rows = 6;
            }
            else if (imageCount <= 49)
            {
                columns = 7;
                rows = 7;
            }
            else if (imageCount <= 56)
            {
                columns = 8;
                rows = 7;
            }
            else if (imageCount <= 64)
            {
                columns = 8;
                rows = 8;
            }
            else if (imageCount > 64)
            {
                columns = 8;
                rows = 8;
            }

            // Size takes columns as its width and rows as its height. Nothing is applied while the
            // image box does not exist yet.
            if (_tiledImageBox != null)
            {
                _tiledImageBox.DataContext.TileDimensions = new Size((int)columns, (int)rows);
            }
        }

        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null) _components.Dispose();
            }

            // The handler is detached while _tiledImageBox is still set, because
            // UnSubscribeMouseEvents does nothing once the field is null.
            if (_tiledImageBox != null)
            {
                UnSubscribeMouseEvents();
                _tiledImageBox.Dispose();
                _tiledImageBox = null;
            }

            if (_dataContext != null)
            {
                // Document is cleared while the PropertyChanging handler is still attached, so it
                // can unhook DocumentChanged from the last document before the handlers themselves
                // are removed.
                _dataContext.Document = null;
                _dataContext.PropertyChanging -= OnDataContextPropertyChanging;
                _dataContext.PropertyChanged -= OnDataContextPropertyChanged;
                _dataContext = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FloatingSeriesForm));
            this._seriesPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();

            // _seriesPanel
            resources.ApplyResources(this._seriesPanel, "_seriesPanel");
            this._seriesPanel.Name = "_seriesPanel";

            // FloatingSeriesForm
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._seriesPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FloatingSeriesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion

        #region Window Handlers

        /// <summary>
        /// The image box must exist before SubscribeToMouseEvents, which does nothing while the box
        /// is null. The window title is set from TitleText while the box is created.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // First save the location to our preferences
            SaveLocationPreferences();

            CreateTiledImageBox();
            SubscribeToMouseEvents();
            _tiledImageBox.Show();
        }

        /// <summary>
        /// Bounds are stored only in the Normal state, so a maximized or minimized size never
        /// replaces the saved one.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                _preferences.SetLocation(Location, _studyForm);
                _preferences.Size = Size;
            }

            base.OnClosed(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Visible && WindowState == FormWindowState.Normal)
            {
                // Don't save the preferences if the current state is maximized.
                _preferences.Size = Size;
            }
        }

        /// <summary>
        /// Each move stores the position through SaveLocationPreferences, which acts only while the
        /// form is visible.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);

            SaveLocationPreferences();
        }

        #endregion Window Handlers

        /// <summary>
        /// The box fills the series panel and takes the form's view model and layout flag. Changing
        /// AllowInternalChangesToImageboxLayout after load does not reach a box that already
        /// exists.
        /// </summary>
        private void CreateTiledImageBox()
        {
            _tiledImageBox = new TiledImageBox(true)
                {
                    ShowCloseButton = false,
                    ShowMaximizeButton = false,
                    ShowWindowMenu = false,
                    Dock = DockStyle.Fill,
                    AllowInternalChangesToLayoutSize = AllowInternalChangesToImageboxLayout,
                    DataContext = DataContext
                };

            _seriesPanel.Controls.Add(_tiledImageBox);

            Text = TitleText;
        }

        /// <summary>
        /// When the image box is mouse-activated, this form's box is reported to the LightBox.
        /// </summary>
        private void OnMouseActivate(object sender, EventArgs e)
        {
            if (_studyForm != null)
            {
                _studyForm.SetFloatingSeriesActiveImageBox(_tiledImageBox);
            }
        }

        /// <summary>
        /// This method saves the location and size of the floating dialog
        /// </summary>
        private void SaveLocationPreferences()
        {
            if (Visible)
            {
                // SetLocation is given the LightBox with the location, so the location is skipped
                // without one; the size is still saved.
                if (_studyForm != null)
                {
                    _preferences.SetLocation(Location, _studyForm);
                }
                _preferences.Size = Size;
            }
        }

        /// <summary>
        /// The flag is stored in _closeDownForm before Close starts the closing handlers.
        /// </summary>
        public void CloseForm(bool close)
        {
            _closeDownForm = close;
            Close();
        }
    }
}
