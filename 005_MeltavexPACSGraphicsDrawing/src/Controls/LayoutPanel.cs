/*
 * Hosts four view containers that share one SceneModel, places them in a 2x2, 3:1 or 3-over-1
 * arrangement, loads image stacks into the scene on a BackgroundWorker, and saves and restores
 * layout presets, preferences and annotation sessions. Loading starts in the static LoadImages.
 * For each panel it creates the containers, builds the layout, shows a progress overlay and may
 * run a benchmark. It then starts one shared worker, which builds stacks and marshals scene
 * additions to the UI thread, and each panel's completion handler shows labels and releases loader
 * memory. CreateSavedSetting and ApplySavedSetting capture and restore presets, with
 * GetLayoutSplits and ApplyLayoutSplits walking the split tree in the same order. GetCommands
 * exposes menu commands that later act on a panel or drawing container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

using Meltavex.PACS.Graphics.Drawing.Controls.Dialogs;
using Meltavex.PACS.Graphics.Benchmark;
using Meltavex.PACS.Graphics.Drawing.Modules.Highlighting;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// Owns the scene, the window level manager, the annotation sessions, the four switchable
    /// containers and the graphics prefs for one panel. It also raises PropertyChanged for
    /// ActiveSession and User.
    /// </summary>
    public class LayoutPanel : DrawingControl, IContainer3D, INotifyPropertyChanged
    {
        /// <summary>
        /// The current arrangement. Change it through the LayoutType property so unmaximize,
        /// rebuild and zoom all run; only ApplySavedSetting writes this field directly and calls
        /// DoLayout itself.
        /// </summary>
        private LayoutType _layoutType;
        private List<LabelBase> _labels;
        private ProgressControl _progressControl;
        /// <summary>
        /// One worker is shared by every panel loaded in the same LoadImages call. The field is
        /// non-null only while loading runs, and Dispose waits on it while it is busy.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        private MPR3DPresetsViewModel _presetsViewmodel;
        /// <summary>
        /// The floating presets toolbar window. InitToolBarDock creates a new one on each call,
        /// while _presetsViewmodel is created once and then reused.
        /// </summary>
        protected MPR3DPresets _presetsWindow;
        protected SceneModel _scene;
        protected List<DrawingModel> _volumes;
        /// <summary>
        /// CreateInitialControls fills this with exactly four containers. Every layout puts indexes
        /// 0 to 2 in the small cells and index 3 in the large cell, and presets match their window
        /// properties to containers by these indexes.
        /// </summary>
        protected List<SwitchableContainer> _switchableControls;
        /// <summary>
        /// Root of the 2x2 layout; _splitVertical and _splitHorizontal are the roots of the 3:1 and
        /// 3-over-1 layouts. Only the root for the current layout is added to Controls by DoLayout.
        /// </summary>
        protected TiledLayoutPanel _tiledPanel;
        protected SplitContainer _splitVertical;
        protected SplitContainer _splitHorizontal;
        /// <summary>
        /// Null until ApplyPrefs runs or the Prefs setter succeeds. ApplyPrefs and SavePrefs both
        /// create default prefs when it is still null.
        /// </summary>
        protected GraphicsFrameworkPrefs _prefs;
        private IWindowLevel _wlManager;
        /// <summary>
        /// Resolved lazily by the ActiveSession getter, which adopts the scene's session when
        /// nothing has been set.
        /// </summary>
        private Session _activeSession;
        private string _user;

        #region commands
        /// <summary>
        /// Only builds command descriptors. Each Execute or GetAppearance lambda receives the
        /// target panel or container later, when the command system invokes it, so nothing here
        /// touches a panel.
        /// </summary>
        public static IEnumerable<IMeltavexCommand> GetCommands()
        {
            var commands = new List<IMeltavexCommand>();
            LayoutPanelCommand cmd;
            DrawingContainerCommand dcCmd;

            var Layout = Strings.Layout;

            // WINDOWS MENUS
            commands.Add(cmd = new LayoutPanelCommand("Layout_22", new[] { Layout, Strings.MenuItemLayout2x2 }) { Group = "WINDOWS", Fusion = false });
            // The checked mark follows the current LayoutType, so the menu shows which arrangement
            // is active.
            cmd.GetAppearance = lp => lp.LayoutType == LayoutType.Layout2_2 ? CommandAppearance.Checked : CommandAppearance.None;
            cmd.Execute = lp => { if (lp.LayoutType != LayoutType.Layout2_2) { lp.LayoutType = LayoutType.Layout2_2; } };

            commands.Add(cmd = new LayoutPanelCommand("Layout_3:1", new[] { Layout, Strings.MenuItemLayout3x1 }) { Group = "WINDOWS", Fusion = false });
            cmd.GetAppearance = lp => lp.LayoutType == LayoutType.Layout3_1 ? CommandAppearance.Checked : CommandAppearance.None;
            cmd.Execute = lp => { if (lp.LayoutType != LayoutType.Layout3_1) { lp.LayoutType = LayoutType.Layout3_1; } };

            commands.Add(cmd = new LayoutPanelCommand("Layout_3/1", new[] { Layout, Strings.MenuItemLayout3over1 }) { Group = "WINDOWS", Fusion = false });
            cmd.GetAppearance = lp => lp.LayoutType == LayoutType.Layout3over1 ? CommandAppearance.Checked : CommandAppearance.None;
            cmd.Execute = lp => { if (lp.LayoutType != LayoutType.Layout3over1) { lp.LayoutType = LayoutType.Layout3over1; } };

            commands.Add(cmd = new LayoutPanelCommand("Layout_33", new[] { Layout, Strings.MenuItemLayout3x3 }) { Group = "WINDOWS", Quality = CodeQuality.Disabled });
            cmd.LicenseRestrictions = LicensedFeature.None;
            cmd.GetAppearance = lp => lp.LayoutType == LayoutType.Layout3_3 ? CommandAppearance.Checked : CommandAppearance.None;
            cmd.Execute = lp => { if (lp.LayoutType != LayoutType.Layout3_3) { lp.LayoutType = LayoutType.Layout3_3; } };

            // These three commands take a drawing container instead of the panel, so they act on
            // whichever container the command system resolves.
            commands.Add(dcCmd = new DrawingContainerCommand("Layout_Maximize_Restore", new[] { Layout, Strings.MenuItemLayoutMaxRestore }) { Group = "WINDOWS", Fusion = false });
            dcCmd.Execute = dc => { dc.MaximizeAndRestoreView(); };

            commands.Add(dcCmd = new DrawingContainerCommand("Layout_Maximize", new[] { Layout, Strings.Maximize }) { Group = "WINDOWS", Quality = CodeQuality.Beta, Fusion = false });
            dcCmd.Execute = dc => { dc.MaximizeView(); };

            commands.Add(dcCmd = new DrawingContainerCommand("Layout_Restore", new[] { Layout, Strings.MenuItemRestore }) { Group = "WINDOWS", Quality = CodeQuality.Debug, Fusion = false });
            dcCmd.Execute = dc => { dc.RestoreView(); };


            // PRESET TOOLBARS
            commands.Add(cmd = new LayoutPanelCommand("Layout_SavePreset", new[] { Layout, Strings.SavePreset }) { Fusion = false, Quality = CodeQuality.Release });
            cmd.Execute = lp =>
                {
                    // A snapshot of the active view is offered for cropping. On OK, the cropped
                    // thumbnail becomes the preset icon and the description text becomes the
                    // preset name.
                    ThumbnailDialog thumbform = new ThumbnailDialog(48);
                    thumbform.SetCroppableImage(lp.GetSwitchableCtnBitmap());


                    if (thumbform.ShowDialog() == DialogResult.OK)
                    {
                        // SavedSettings can be null with default or imported prefs, so the list is
                        // created on the first save.
                        if (lp._prefs.SavedSettings == null)
                        {
                            lp._prefs.SavedSettings = new List<LayoutProperties>();
                        }

                        lp._prefs.SavedSettings.Add(lp.CreateSavedSetting(thumbform.description_textBox.Text, thumbform.GetThumbnail()));
                        // Has no effect until the toolbar has been opened once, because
                        // RefreshLayoutToolbarButtons returns early while the view model is null.
                        lp.RefreshLayoutToolbarButtons();
                    }
                };

            commands.Add(cmd = new LayoutPanelCommand("Layout_EditPresets", new[] { Layout, Strings.EditPresets }) { Group = "PRESETS", Fusion = false, Quality = CodeQuality.Release });
            cmd.Execute = lp =>
                {
                    // The manager receives the live SavedSettings list, so its edits change the
                    // prefs directly. The toolbar's EditAction passes clones instead.
                    new PresetManager()
                        {
                            SavedPresets = lp._prefs.SavedSettings
                        }.ShowDialog();

                    lp.RefreshLayoutToolbarButtons();
                };

            commands.Add(cmd = new LayoutPanelCommand("Layout_PresetToolbar", new[] { Layout, Strings.PresetToolbar }) { Group = "PRESETS", Fusion = false, Quality = CodeQuality.Release });
            cmd.GetAppearance = lp => lp.IsToolbarVisible ? CommandAppearance.Checked : CommandAppearance.None;
            cmd.Execute = lp =>
                {
                    // Closing does not clear _presetsWindow, so IsToolbarVisible then depends on
                    // IsVisible. Reopening builds a new window through InitToolBarDock(true),
                    // which also turns on auto-show in the prefs.
                    if (lp.IsToolbarVisible)
                    {
                        lp._presetsWindow.Close();
                    }
                    else
                    {
                        lp.InitToolBarDock(true);
                    }
                };

            // TOOLS MENUS
            commands.Add(cmd = new LayoutPanelCommand("Layout_ExportPrefs", new[] { Layout, Strings.ExportPreferences }) { Group = "PREFS", Quality = CodeQuality.Beta });
            cmd.Execute = lp =>
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.FileName = "GraphicsPreferences.xml";
                    saveFileDialog.Filter = "Xml files (*.xml)|*.xml;|All files (*.*)|*.*";
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.Title = "Export Preferences";

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        XmlDocument doc = new XmlDocument();
                        try
                        {
                            // Reading lp.Prefs first runs SavePrefs, which closes every tracked
                            // dialog and copies annotation settings and macros into the prefs.
                            // Loading into XmlDocument makes sure the text parses before it is
                            // written. Any failure, such as an unwritable path, goes only to
                            // Trace.
                            doc.LoadXml(lp.Prefs);
                            doc.Save(saveFileDialog.FileName);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex.Message);
                        }
                    }
                };

            commands.Add(cmd = new LayoutPanelCommand("Layout_ImportPrefs", new[] { Layout, Strings.ImportPreferences }) { Group = "PREFS", Quality = CodeQuality.Beta });
            cmd.Execute = lp =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "Xml files (*.xml)|*.xml;|All files (*.*)|*.*";
                    openFileDialog.FilterIndex = 1;
                    openFileDialog.Multiselect = false;
                    openFileDialog.Title = "Import Preferences";

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            using (StreamReader reader = new StreamReader(openFileDialog.FileName))
                            {
                                string prefAsString = reader.ReadToEnd();
                                // The Prefs setter keeps the old prefs when the text does not
                                // deserialize. New prefs reach the scene only when DoLayout next
                                // calls ApplyPrefs, but the toolbar buttons are rebuilt at once
                                // from the new preset lists.
                                lp.Prefs = prefAsString;
                                lp.RefreshLayoutToolbarButtons();
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex.Message);
                        }
                    }
                };

            // Creates one focus command per container index 0 to 3, so Layout_SelectBox1 focuses
            // container 0 and Layout_SelectBox4 focuses container 3.
            for (int i = 0; i < 4; ++i)
            {
                // A for-loop variable is shared by all iterations. Without this per-iteration
                // copy, every lambda would read the value left after the loop, 4, and index past
                // the four containers.
                int j = i;
                commands.Add(cmd = new LayoutPanelCommand("Layout_SelectBox" + (j + 1), new[] { Layout, string.Format(Strings.SelectImagebox0, j + 1) }) { Group = "BOX", Quality = CodeQuality.Debug, Fusion = false });
                cmd.Execute = lp => { lp._switchableControls[j].DrawingContainer.Focus(); };
            }

            return commands;
        }
        #endregion

        #region Constructors

        private ObservableCollection<Session> _sessions = new ObservableCollection<Session>();
        internal LayoutPanel()
        {
            // The scene must exist before ActiveSession is read on the next line, because the
            // getter seeds _sessions from Scene.ActiveSession when the list is empty. That read
            // adds the scene's own session, with a still-null user, and the setter hands it back
            // to the scene and fires a redraw.
            _scene = new SceneModel();
            _scene.ActiveSession = ActiveSession;
            _volumes = new List<DrawingModel>();
            // The window level manager works on the same scene that the containers draw from.
            _wlManager = new WindowLevelManager(_scene);
            this.DialogTracker = new DialogTracker(this);
        }

        internal LayoutPanel(IGraphicsProvider graphicsProvider)
            : this()
        {
            // The provider is stored on both the panel and the scene. LoadImages runs the
            // benchmark only when the scene's provider is non-null.
            this.GraphicsProvider = graphicsProvider;
            this.Scene.GraphicsProvider = graphicsProvider;
        }
        #endregion

        #region Event Handlers

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region Properties

        public ObservableCollection<Session> Sessions
        {
            get
            {
                return _sessions;
            }
        }

        public Session ActiveSession
        {
            get
            {
                // When nothing is active and the list is empty, the scene's session is adopted
                // with the current user and added. The last session in the list is then assigned
                // through the setter, so the attach, redraw and notification steps all run.
                if (_activeSession == null)
                {
                    if (_sessions.Count == 0)
                    {
                        var session = this.Scene.ActiveSession;
                        session.User = this.User;
                        _sessions.Add(session);
                    }

                    ActiveSession = _sessions.Last();
                }

                return _activeSession;
            }
            set
            {
                // Assigning the session that is already active does nothing, so it fires no extra
                // redraw or notification.
                if (value != _activeSession)
                {
                    // Detach the old session
                    if (_activeSession != null)
                    {
                        // The old session is detached and flagged inactive before the new one is
                        // applied, so this setter leaves only the new session marked active.
                        _activeSession.Remove(this);
                        _activeSession.IsActive = false;
                    }

                    // Attach the new session
                    _activeSession = value;
                    if (_activeSession != null)
                    {
                        _activeSession.Apply(this);
                        _activeSession.IsActive = true;
                    }

                    // Trigger an update
                    this.Scene.ActiveSession = _activeSession;
                    // A pre-image stage redraw makes the views repaint with the new session's
                    // content.
                    this.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image);

                    // Notify event listeners of the change
                    this.OnPropertyChanged("ActiveSession");
                }
            }
        }

        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    this.OnPropertyChanged("User");

                    // If the user is not set for the session yet then set it
                    if (String.IsNullOrWhiteSpace(ActiveSession.User))
                    {
                        ActiveSession.User = _user;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // we check BackgroundWorker against null here. This is because if Dispose gets called again on LayoutPanel, but during
                // the BackgroundWorker's RunWorkerCompleted code (which calls dispose), things can get a little out of hand. it means we need
                // to protect ourselves against this condition.
                while (_backgroundWorker != null && _backgroundWorker.IsBusy)
                {
                    _backgroundWorker.CancelAsync();
                    Thread.Sleep(100);
                }

                // Cleared so that a repeated Dispose skips the wait loop.
                _backgroundWorker = null;

                if (_scene != null)
                {
                    // The scene is disposed and cleared before the child controls and the
                    // switchable containers are disposed.
                    _scene.Dispose();
                    _scene = null;
                }
                foreach (Control control in this.Controls)
                {
                    control.Dispose();
                }
                if (_switchableControls != null)
                {
                    foreach (var ctn in _switchableControls)
                    {
                        ctn.Dispose();
                    }
                    _switchableControls = null;
                }
                if (_presetsWindow != null)
                {
                    _presetsWindow = null;
                }
                if (DialogTracker != null)
                {
                    DialogTracker.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        public DialogTracker DialogTracker { get; private set; }

        public LayoutType LayoutType
        {
            get
            {
                return _layoutType;
            }
            set
            {
                if (_layoutType != value)
                {
                    // Any maximized 3D container is restored before the rebuild, because the new
                    // layout rearranges every container.
                    MaximizedHandler();
                    _layoutType = value;
                    // DoLayout removes all child controls and rebuilds the chosen arrangement.
                    // ZoomToFillContainers then refits each view to its new cell.
                    DoLayout();
                    ZoomToFillContainers();
                }
            }
        }

        public SceneModel Scene
        {
            get
            {
                return _scene;
            }
        }

        public IWindowLevel WindowLevelManager
        {
            get
            {
                return _wlManager;
            }
        }

        public List<SwitchableContainer> SwitchableControls
        {
            get
            {
                return _switchableControls;
            }
        }
        #endregion

        protected virtual void CreateInitialControls(IEnumerable<IImageLoader> loaders)
        {
            FixedView[] fixedViews;

            // The fourth view depends on licensing: a beta build or a ThreeD license gets a 3D
            // view, otherwise it gets an oblique MPR view. Indexes 0 to 2 are axial, coronal and
            // sagittal in both cases.
            if (Licensing.IsBeta || Licensing.IsLicensed(LicensedFeature.ThreeD))
            {
                fixedViews = new FixedView[] { FixedView.Axial, FixedView.Coronal, FixedView.Sagittal, FixedView.ThreeD };
            }
            else
            {
                fixedViews = new FixedView[] { FixedView.Axial, FixedView.Coronal, FixedView.Sagittal, FixedView.Oblique };
            }

            _switchableControls = new List<SwitchableContainer>();
            // Each of the four containers shares _scene but gets its own camera for its fixed
            // view, and reports image captures and reset-all requests back to this panel.
            for (int index = 0; index < 4; ++index)
            {
                FixedView fov = fixedViews[index];

                SwitchableContainer sc = new SwitchableContainer();
                _switchableControls.Add(sc);
                sc.Dock = DockStyle.Fill;
                sc.Margin = new Padding(0);
                sc.Padding = new Padding(0);
                sc.DoInit(_scene, CameraModel.CreateCamera(fov));
                sc.ImageCaptured += OnChildImageCaptured;
                sc.ContainerResetAll += new System.EventHandler(ResetAllContainers_EventHandler);
                // Every container records the first loader's PresentationId. loaders.First throws
                // InvalidOperationException on an empty sequence, so at least one loader is
                // required.
                sc.GuidLoader = loaders.First().PresentationId;
            }
        }

        // To update the windowlevel percentage/display particularly for single modal MP series after closing a split container
        protected void ResetAllContainers_EventHandler(object sender, System.EventArgs e)
        {
            // Nulls are skipped at each level, because the list or a container's drawing container
            // may not exist yet.
            if (_switchableControls != null)
            {
                foreach (SwitchableContainer container in _switchableControls)
                {
                    if (container != null)
                    {
                        if (container.DrawingContainer != null)
                            container.DrawingContainer.ResetAll();
                    }
                }
            }
        }

        protected virtual void DoLayout()
        {
            // ClearControls removes every child, including any progress overlay or error label.
            // ResetLastSize empties each 3D container's recorded size so that the next layout pass
            // stores a fresh one.
            ClearControls();
            ResetLastSize();

            if (_layoutType == LayoutType.Layout2_2)
            {
                SetupLayout2x2();
            }
            else if (_layoutType == LayoutType.Layout3_1)
            {
                SetupLayout3x1();
            }
            else if (_layoutType == LayoutType.Layout3over1)
            {
                SetupLayout3over1();
            }

            // ApplyPrefs runs after every rebuild and creates default prefs when none were set.
            // This is how prefs set through the Prefs property reach the scene.
            this.ApplyPrefs();
        }

        protected void ResetLastSize()
        {
            if (_switchableControls != null)
                foreach (var scn in _switchableControls)
                {
                    // Only DrawingContainer3D carries _lastsize; other container types fail the
                    // as-cast and are skipped.
                    var dc = scn.DrawingContainer as DrawingContainer3D;
                    if (dc != null)
                        dc._lastsize = System.Drawing.Size.Empty;
                }
        }

        private void SetupLayout2x2()
        {
            // A 2 by 2 table receives the four containers in list order, and the table's layout
            // events store each 3D container's size.
            _tiledPanel = new TiledLayoutPanel(2, 2);
            TrackDisposable(_tiledPanel);
            _tiledPanel.Dock = DockStyle.Fill;
            _tiledPanel.Table.Controls.AddRange(this._switchableControls.ToArray());
            this.Controls.Add(_tiledPanel);

            _tiledPanel.Table.Layout += LayoutUpdated_EventHandler;
        }

        /// <summary>
        /// Builds a left column of three stacked views beside one large right view. For a 900 by
        /// 900 panel: the vertical splitter sits at 300; split0 gives container 0 the top 300
        /// pixels of the left column; split1, 600 high with its splitter at 300, shares the rest
        /// between containers 1 and 2; container 3 gets the right area.
        /// </summary>
        private void SetupLayout3x1()
        {
            int splitterWidth = 1;
            Color backgroundColor = System.Drawing.Color.White;
            Color panelBackgroundColor = System.Drawing.Color.Black;
            //
            // ROW 1
            //
            _splitVertical = new SplitContainer();
            _splitVertical.TabStop = false;
            _splitVertical.BackColor = backgroundColor;
            _splitVertical.SplitterWidth = splitterWidth;
            _splitVertical.Dock = DockStyle.Fill;
            // Size is set before SplitterDistance so the distance is placed within the intended
            // dimensions, not within the default size of a new SplitContainer.
            _splitVertical.Size = new Size(this.Width, this.Height);
            _splitVertical.Orientation = System.Windows.Forms.Orientation.Vertical;
            _splitVertical.SplitterDistance = this.Width / 3;
            _splitVertical.Panel1.BackColor = panelBackgroundColor;
            _splitVertical.Panel2.BackColor = panelBackgroundColor;
            _splitVertical.Panel2.Controls.Add(_switchableControls[3]);

            SplitContainer split0 = new SplitContainer();
            split0.TabStop = false;
            split0.BackColor = backgroundColor;
            split0.SplitterWidth = splitterWidth;
            split0.Dock = DockStyle.Fill;
            split0.Size = new Size(this.Width / 3, this.Height);
            split0.Orientation = System.Windows.Forms.Orientation.Horizontal;
            split0.SplitterDistance = this.Height / 3;
            split0.Panel1.BackColor = panelBackgroundColor;
            split0.Panel2.BackColor = panelBackgroundColor;
            split0.Panel1.Controls.Add(_switchableControls[0]);
            _splitVertical.Panel1.Controls.Add(split0);

            SplitContainer split1 = new SplitContainer();
            split1.TabStop = false;
            split1.BackColor = backgroundColor;
            split1.SplitterWidth = splitterWidth;
            split1.Dock = DockStyle.Fill;
            split1.Size = new Size(this.Width / 3, 2 * this.Height / 3);
            split1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            split1.SplitterDistance = this.Height / 3;
            split1.Panel1.BackColor = panelBackgroundColor;
            split1.Panel2.BackColor = panelBackgroundColor;
            split1.Panel1.Controls.Add(_switchableControls[1]);
            split1.Panel2.Controls.Add(_switchableControls[2]);
            // split1 sits inside split0's bottom panel, which sits inside _splitVertical's left
            // panel. GetLayoutSplits therefore meets _splitVertical first, then split0, then
            // split1.
            split0.Panel2.Controls.Add(split1);

            this.Controls.Add(_splitVertical);
            TrackDisposable(_splitVertical);
            _splitVertical.Layout += LayoutUpdated_EventHandler;
        }

        /// <summary>
        /// Builds three side-by-side views across the top third with container 3 filling the
        /// bottom. For a 900 by 900 panel: the horizontal splitter sits at 300; split0, 900 wide,
        /// gives container 0 the left 300; split1, 600 wide with its splitter at 300, shares the
        /// rest between containers 1 and 2.
        /// </summary>
        private void SetupLayout3over1()
        {
            int splitterWidth = 1;
            Color backgroundColor = System.Drawing.Color.White;
            Color panelBackgroundColor = System.Drawing.Color.Black;
            //
            // ROW 1
            //
            _splitHorizontal = new SplitContainer();
            _splitHorizontal.TabStop = false;
            _splitHorizontal.BackColor = backgroundColor;
            _splitHorizontal.SplitterWidth = splitterWidth;
            _splitHorizontal.Dock = DockStyle.Fill;
            _splitHorizontal.Size = new Size(this.Width, this.Height);
            _splitHorizontal.Orientation = System.Windows.Forms.Orientation.Horizontal;
            _splitHorizontal.SplitterDistance = this.Height / 3;
            _splitHorizontal.Panel1.BackColor = panelBackgroundColor;
            _splitHorizontal.Panel2.BackColor = panelBackgroundColor;
            _splitHorizontal.Panel2.Controls.Add(_switchableControls[3]);

            SplitContainer split0 = new SplitContainer();
            split0.TabStop = false;
            split0.BackColor = backgroundColor;
            split0.SplitterWidth = splitterWidth;
            split0.Dock = DockStyle.Fill;
            split0.Size = new Size(this.Width, this.Height / 3);
            split0.Orientation = System.Windows.Forms.Orientation.Vertical;
            split0.SplitterDistance = this.Width / 3;
            split0.Panel1.BackColor = panelBackgroundColor;
            split0.Panel2.BackColor = panelBackgroundColor;
            split0.Panel1.Controls.Add(_switchableControls[0]);
            _splitHorizontal.Panel1.Controls.Add(split0);

            SplitContainer split1 = new SplitContainer();
            split1.TabStop = false;
            split1.BackColor = backgroundColor;
            split1.SplitterWidth = splitterWidth;
            split1.Dock = DockStyle.Fill;
            split1.Size = new Size(2 * this.Width / 3, this.Height / 3);
            split1.Orientation = System.Windows.Forms.Orientation.Vertical;
            split1.SplitterDistance = this.Width / 3;
            split1.Panel1.BackColor = panelBackgroundColor;
            split1.Panel2.BackColor = panelBackgroundColor;
            split1.Panel1.Controls.Add(_switchableControls[1]);
            split1.Panel2.Controls.Add(_switchableControls[2]);
            // The nesting mirrors the 3:1 layout, so split ratios are recorded in the order
            // _splitHorizontal, split0, split1.
            split0.Panel2.Controls.Add(split1);

            this.Controls.Add(_splitHorizontal);
            TrackDisposable(_splitHorizontal);
            _splitHorizontal.Layout += LayoutUpdated_EventHandler;
        }

        /// <summary>
        /// Runs on layout events of the current layout root and stores each 3D container's current
        /// size in _lastsize; ResetLastSize empties that value before every rebuild.
        /// </summary>
        protected void LayoutUpdated_EventHandler(object sender, LayoutEventArgs e)
        {
            if (_switchableControls != null)
                foreach (var scn in _switchableControls)
                {
                    var dc = scn.DrawingContainer as DrawingContainer3D;
                    if (dc != null)
                        dc._lastsize = dc.Size;
                }

        }
        protected void ClearControls()
        {
            // The tiled table and the 3:1 root are unhooked before all children are removed, so
            // those removed roots no longer write container sizes.
            if (_tiledPanel != null && _tiledPanel.Table != null)
            {
                _tiledPanel.Table.Layout -= LayoutUpdated_EventHandler;
            }

            if (_splitVertical != null)
            {
                _splitVertical.Layout -= LayoutUpdated_EventHandler;
            }

            this.Controls.Clear();
        }

        /// <summary>
        /// Refits every container's view to its cell after a layout change or a preset that changed
        /// the layout or splits.
        /// </summary>
        private void ZoomToFillContainers()
        {
            if (_switchableControls != null)
            {
                foreach (SwitchableContainer sc in _switchableControls)
                {
                    if (sc.DrawingContainer != null)
                    {
                        sc.DrawingContainer.ZoomToFill();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the scene tree Scene, then FrameOfReferenceModel, then SubSeriesModel, then
        /// Image3DGrid. Stacks with the same frame-of-reference UID share one frame node with an
        /// identity transform; each stack gets its own subseries node and grid. The grid's
        /// transform is the stack's reference coordinate system. DoWork runs this on the UI thread
        /// through Invoke.
        /// </summary>
        private void AddImages(IImageStack imageStack)
        {
            var frameOfReferenceModel = _scene.GetAllDecendantsOfType<FrameOfReferenceModel>().FirstOrDefault(r => r.FrameOfReferenceUID == imageStack.PixelOrientation.FrameOfReferenceUID);

            if (frameOfReferenceModel == null)
            {
                frameOfReferenceModel = new FrameOfReferenceModel()
                                            {
                                                FrameOfReferenceUID = imageStack.PixelOrientation.FrameOfReferenceUID,
                                                ToParentTransform = Matrix.Identity
                                            };

                Scene.Children.Add(frameOfReferenceModel);
            }

            SubSeriesModel subseriesModel = new SubSeriesModel() { ToParentTransform = Matrix.Identity };
            frameOfReferenceModel.Children.Add(subseriesModel);

            Image3DGrid image3DGrid = new Image3DGrid(imageStack.PixelDistributer)
            { ToParentTransform = imageStack.PixelOrientation.ReferenceCoordinateSystemTransform };
            subseriesModel.Children.Add(image3DGrid);

            // _volumes keeps every grid this panel has added.
            _volumes.Add(image3DGrid);
        }

        private void ShowProgressControl()
        {
            _progressControl = new ProgressControl();
            // Centres the overlay: an 800 by 600 panel and a 200 by 100 control give (300, 250).
            // BringToFront puts it above the layout that DoLayout has just added.
            _progressControl.Location = new Point((this.Width - _progressControl.Width) / 2,
                                                  (this.Height - _progressControl.Height) / 2);

            this.Controls.Add(_progressControl);
            _progressControl.BringToFront();
        }

        /// <summary>
        /// Loads one set of loaders into several panels with a single worker. DoWork runs once for
        /// all panels, progress is broadcast to every overlay, and each panel's own completion
        /// handler runs when the work ends.
        /// </summary>
        private static void LoadImages(IEnumerable<IImageLoader> loaders, IEnumerable<LayoutPanel> panels)
        {
            BackgroundWorker bw = new BackgroundWorker();
            foreach (var panel in panels)
            {
                // The per-panel steps run in a fixed order: loaders go to the scene, then the
                // containers, the layout and the progress overlay are created, and then the
                // benchmark runs, since it uses that overlay.
                panel.Scene.ImageLoaders.AddRange(loaders);
                panel.CreateInitialControls(loaders);
                panel.DoLayout();
                panel.ShowProgressControl();

                if (panel.Scene.GraphicsProvider != null)
                {
                    // The benchmark runs synchronously on this thread, before the worker starts.
                    panel.RunBenchmark();
                }
                panel._backgroundWorker = bw;
                panel._progressControl.Cancelled += (a, b) =>
                {
                    // Cancelling on any panel's overlay cancels the shared worker. The checks
                    // avoid a second CancelAsync once cancellation is already pending.
                    if (bw != null && bw.IsBusy && !bw.CancellationPending)
                    {
                        bw.CancelAsync();
                    }
                };
                // Completed handlers run in subscription order, so every panel's
                // Background_RunWorkerCompleted runs before the timer lambda below. When started
                // from a WinForms UI thread, BackgroundWorker raises ProgressChanged and
                // RunWorkerCompleted on that thread.
                bw.RunWorkerCompleted += panel.Background_RunWorkerCompleted;
            }

            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;
            bw.DoWork += Background_DoWork;
            bw.ProgressChanged += (sender, e) =>
                {
                    // The percentage goes to every panel that still shows an overlay; panels whose
                    // overlay is already gone are skipped.
                    foreach (var panel in panels)
                    {
                        if (panel._progressControl != null)
                        {
                            panel._progressControl.UpdateValue(e.ProgressPercentage);
                        }
                    }
                };

            LoadParams loadParams = new LoadParams();
            loadParams.Loaders = loaders;
            loadParams.Panels = panels;
            loadParams.Timer = new Stopwatch();
            loadParams.Timer.Start();
            bw.RunWorkerCompleted += (a, b) =>
                {
                    loadParams.Timer.Stop();

                    // Reapply highlights
                    panels.First().Scene.MarkHighlightsDirty();
                };

            // The work starts only after every handler is attached. LoadParams carries the loaders
            // and panels to DoWork as its argument.
            bw.RunWorkerAsync(loadParams);
        }

        /// <summary>
        /// Runs on the worker thread in two phases. First every loader builds its stacks. Then each
        /// valid stack is wired into every panel and its pixels are distributed. Progress from both
        /// phases goes through ProgressTracker children to the worker.
        /// </summary>
        private static void Background_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadParams loadParams = e.Argument as LoadParams;
            BackgroundWorker bw = sender as BackgroundWorker;
            if (loadParams == null || bw == null)
            {
                return;
            }
            // The argument is echoed as the result, so the completed handler can reach the
            // LoadParams.
            e.Result = e.Argument;

            var pt = new ProgressTracker("Loading Images", bw);
            var loadTracker = pt.NewChild("Loading Headers", .3);
            // Progress is split between two children weighted 0.3 for headers and 0.7 for pixels.
            // With loaders holding 50 and 150 images, each child gets 200 units of work.
            var pixelTracker = pt.NewChild("Loading Pixels", .7);

            int total = loadParams.Loaders.Sum(l => l.Images.Count);
            // With no images, no work units are added.
            if (total > 0)
            {
                loadTracker.AddWork(total);
                pixelTracker.AddWork(total);
            }

            try
            {
                // All loaders build their stacks before any stack reaches the scene, so header
                // loading finishes completely before pixel work begins.
                foreach (IImageLoader loader in loadParams.Loaders)
                {
                    Trace.WriteLine("Build Stacks");
                    loader.BuildStacks(loadTracker);
                }
                foreach (IImageLoader loader in loadParams.Loaders)
                {
                    foreach (var stack in loader.Stacks)
                    {
                        // An invalid stack is skipped entirely: it gets no histogram, no scene
                        // node, no labels and no pixel distribution.
                        if (stack.IsValid)
                        {
                            // One histogram is made per stack, and its Changed event feeds every
                            // panel's scene.
                            Histogram histogram = new Histogram(stack.PixelInfo);
                            histogram.AddDistributer(stack.PixelDistributer);
                            foreach (LayoutPanel panel in loadParams.Panels)
                            {
                                IImageStack stk = stack;
                                LayoutPanel pnl = panel;

                                histogram.Changed += panel.Scene.OnHistogramChanged;

                                // Control.Invoke needs a window handle, so the worker polls every
                                // 100 ms until the panel's handle has been created.
                                while (!panel.IsHandleCreated)// i.e. when changing layout Hp4 -> Hp3
                                    Thread.Sleep(100);//wait till created, otherwise throws exception (happens only first time when booting up & MouseFire_EventHandler fails)

                                // Invoke blocks the worker until AddImages finishes on the UI
                                // thread. If Invoke throws, DoWork returns at once: the remaining
                                // stacks are not loaded, and the completed handler sees neither an
                                // error nor a cancellation.
                                try
                                {
                                    //don't understand why this is on the UI thread, but ok...
                                    panel.Invoke(new MethodInvoker(() => pnl.AddImages(stk)));
                                }
                                catch (Exception)
                                {
                                    return;
                                }

                                // When the stack's pixels are all distributed, the panel's scene
                                // updates its volume settings from the stack's pixel info. The
                                // lambda uses the stk and pnl locals captured for this iteration.
                                stk.PixelDistributer.PixelsDone += (a, b) =>
                                    pnl.Scene.UpdateVolumeSettings(stk.PixelDistributer.PixelRegion.PixelInfo, EventArgs.Empty);

                                panel.InitiateLabels(loader);
                                // Each distinct trigger time is added once per scene, so stacks
                                // that share a trigger time do not repeat it.
                                if (!panel.Scene.TriggerTimes.Contains(stack.PixelDistributer.PixelRegion.PixelInfo.TriggerTime))
                                {
                                    panel.Scene.TriggerTimes.Add(stack.PixelDistributer.PixelRegion.PixelInfo.TriggerTime);
                                }
                            }
                            // Pixels are distributed only after every panel is wired, so the
                            // PixelsDone handlers are already subscribed.
                            stack.DistributePixels(pixelTracker);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation that surfaces as OperationCanceledException is reported through
                // e.Cancel, so the completed handler takes its cancelled branch. Any other
                // exception is rethrown and arrives there as e.Error.
                e.Cancel = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs once per panel on the thread that started the worker. It removes the overlay, then
        /// handles the error, cancelled or success outcome.
        /// </summary>
        private void Background_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //Dispose of progress bar
            if (_progressControl != null)
            {
                this.Controls.Remove(_progressControl);
                _progressControl.Dispose();
                _progressControl = null;
            }

            if (e.Error != null)
            {
                // On error, the message replaces the view through DisplayErrorMessage and the
                // exception is logged, even if the panel is disposed.
                var errorMessage = GenerateErrorMessage(e.Error);
                DisplayErrorMessage(errorMessage);
                GraphicsLogging.LogError(e.Error);
            }
            else if (e.Cancelled && !this.IsDisposed)
            {
                this.HandleCancelledLoading();
            }
            else if (!this.IsDisposed)
            {
                // On success, the labels are shown first, then the preset window level is applied,
                // and the toolbar opens automatically when the prefs ask for it, except on fusion
                // panels.
                DisplayInfoLabels();

                this.TryUpdateWindowLevel(); // place here so that it doesn't fire before pixels are actually distributed
                if(!(this is LayoutPanelFusion) && _prefs != null && _prefs.PresetsToolbarAutoShow)
                {
                    this.InitToolBarDock(false);
                }
            }

            // Loader memory and stack distributers are released after every outcome, whether
            // success, error or cancel.
            if (Scene != null)
            {
                foreach (var loader in Scene.ImageLoaders)
                {
                    loader.ReleaseMemory();
                    if (loader.Stacks != null)
                    {
                        foreach (var stack in loader.Stacks)
                        {
                            stack.ReleaseDistributer();
                        }
                    }
                }
            }

            // Clearing the reference means Dispose no longer waits on this finished worker.
            _backgroundWorker = null;
        }

        private void TryUpdateWindowLevel()
        {
            // The preset window and level are applied only when the manager is set to use them.
            if (this.WindowLevelManager != null && this.WindowLevelManager.UsePresetWindowLevel)
            {
                this.WindowLevelManager.SetWindowAndLevel(this.WindowLevelManager.WindowPreset, this.WindowLevelManager.LevelPreset, true);
            }
        }

        /// <summary>
        /// Virtual so that subclasses can react differently to a cancelled load; by default it
        /// shows the cancel message in place of the views.
        /// </summary>
        protected virtual void HandleCancelledLoading()
        {
            DisplayErrorMessage(Strings.ProgressCancelMPR);
        }

        protected virtual void InitToolBarDock(bool openPresetsToolbarExplicitly)
        {
            // Each call makes a new window and registers it with DialogTracker, so SavePrefs and
            // Dispose can close it. The view model is built once, with the active container, the
            // prefs and the first call's flag.
            _presetsWindow = new MPR3DPresets();
            this.DialogTracker.AddDialog(_presetsWindow, DialogPositioning.None);
            if (_presetsViewmodel == null)
            {
                _presetsViewmodel = new MPR3DPresetsViewModel(this.ActiveDrawingContainer, this._prefs, openPresetsToolbarExplicitly);
            }

            _presetsWindow.DataContext = _presetsViewmodel;
            this.RefreshLayoutToolbarButtons();

            // An explicit open sets auto-show, so later loads open the toolbar from
            // Background_RunWorkerCompleted.
            if (openPresetsToolbarExplicitly)
            {
                this._prefs.PresetsToolbarAutoShow = true;
            }

            _presetsWindow.Show();
        }

        private bool IsToolbarVisible
        {
            get
            {
                // False when the toolbar was never created or its window is no longer visible.
                return _presetsWindow != null && _presetsWindow.IsVisible;
            }
        }

        /// <summary>
        /// Each preset button calls ApplySavedSetting when chosen. OptionsAction builds a context
        /// menu at the mouse position: read-only built-in presets offer only Copy, while saved
        /// presets also offer Edit and Delete.
        /// </summary>
        private void WireupPreset(LayoutProperties preset, bool isReadonly)
        {
            Preset prsToAdd = new Preset(preset, ApplySavedSetting);
            _presetsViewmodel.AddPreset(prsToAdd);

            prsToAdd.OptionsAction = delegate()
            {
                ContextMenuStrip styleMenuStrip = new ContextMenuStrip();
                ToolStripMenuItem menuItem;

                if (!isReadonly)
                {
                    styleMenuStrip.Items.Add(menuItem = new ToolStripMenuItem(Strings.MenuItemEdit));
                    menuItem.Click += delegate(object sender, EventArgs e)
                    {
                        // The editor works on the preset's own LayoutProperties object, so edits
                        // apply in place. The buttons are rebuilt only on OK.
                        if (new PresetEditor() { SavedPreset = prsToAdd.LayoutProperty }.ShowDialog() == DialogResult.OK)
                        {
                            RefreshLayoutToolbarButtons();
                        }
                    };
                }

                styleMenuStrip.Items.Add(menuItem = new ToolStripMenuItem(Strings.Copy));
                menuItem.Click += delegate(object sender, EventArgs e)
                {
                    PresetEditor pe = new PresetEditor();
                    // The preset is deep-cloned and renamed, so "Chest" becomes "Chest-Copy". It
                    // is added to SavedSettings only on OK, so Cancel leaves no copy behind.
                    LayoutProperties clonedPreset = prsToAdd.LayoutProperty.Clone(true);
                    clonedPreset.Name = clonedPreset.Name + "-Copy";
                    pe.SavedPreset = clonedPreset;
                    if (pe.ShowDialog() == DialogResult.OK)
                    {
                        _prefs.SavedSettings.Add(clonedPreset);
                        RefreshLayoutToolbarButtons();
                    }
                };

                if (!isReadonly)
                {

                    styleMenuStrip.Items.Add(menuItem = new ToolStripMenuItem(Strings.Delete));
                    menuItem.Click += delegate(object sender, EventArgs e)
                    {
                        // Removes this exact LayoutProperties object from the saved list, then
                        // rebuilds the buttons.
                        _prefs.SavedSettings.Remove(prsToAdd.LayoutProperty);
                        RefreshLayoutToolbarButtons();
                    };
                }

                styleMenuStrip.Show(Cursor.Position);
            };            
        }

        /// <summary>
        /// Rebuilds every toolbar button from the prefs and reattaches the save and edit actions.
        /// It does nothing until InitToolBarDock has created the view model.
        /// </summary>
        private void RefreshLayoutToolbarButtons()
        {
            if (_presetsViewmodel == null)
            {
                return;
            }

            _presetsViewmodel.ClearPresets();

            if(_prefs.SavedSettings != null)
            {
                foreach (var item in _prefs.SavedSettings)
                {
                    WireupPreset(item, false);
                }
            }

            // Built-in presets are added after the saved ones, so saved presets come first on the
            // toolbar.
            foreach (var item in _prefs.BuiltinSettings)
            {
                WireupPreset(item, true);
            }

            // Works like the Layout_SavePreset command, but starts the description as "Saved
            // Preset".
            _presetsViewmodel.SaveAction = () =>
            {
                ThumbnailDialog thumbform = new ThumbnailDialog(48);
                thumbform.SetCroppableImage(this.GetSwitchableCtnBitmap());
                thumbform.description_textBox.Text = "Saved Preset";

                if (thumbform.ShowDialog() == DialogResult.OK)
                {
                    if (_prefs.SavedSettings == null)
                    {
                        _prefs.SavedSettings = new List<LayoutProperties>();
                    }
                    _prefs.SavedSettings.Add(this.CreateSavedSetting(thumbform.description_textBox.Text, thumbform.GetThumbnail()));
                    RefreshLayoutToolbarButtons();
                }
            };

            _presetsViewmodel.EditAction = () =>
            {
                //Open edit presets dialog
                var presetManager = new PresetManager();
                if (_prefs != null && _prefs.SavedSettings != null)
                {
                    // The manager edits deep clones, so Cancel discards every change; OK replaces
                    // the whole saved list. The dialog is not shown at all when there is no saved
                    // list.
                    presetManager.SavedPresets = _prefs.SavedSettings.Select(s => s.Clone(true)).ToList();
                    if (presetManager.ShowDialog() == DialogResult.OK)
                    {
                        _prefs.SavedSettings = presetManager.SavedPresets;
                        RefreshLayoutToolbarButtons();
                    }
                }
            };
        }


        protected void DisplayErrorMessage(string msg)
        {
            // A yellow, centred label fills the panel. Only the 2x2 layout is removed; with the
            // split layouts the label sits in front of them after BringToFront.
            Label errorLabel = new Label();
            errorLabel.Dock = DockStyle.Fill;
            errorLabel.ForeColor = Color.Yellow;
            errorLabel.TextAlign = ContentAlignment.MiddleCenter;
            errorLabel.Text = msg;
            if (_tiledPanel != null)
            {
                _tiledPanel.Table.Layout -= LayoutUpdated_EventHandler;
                this.Controls.Remove(_tiledPanel);
            }
            this.Controls.Add(errorLabel);

            errorLabel.BringToFront();
        }

        /// <summary>
        /// Called on the worker thread for every panel and valid stack. The warning list is
        /// replaced only when the loader returns warnings. Study and demographics labels are stored
        /// once per PresentationId, so further stacks from the same loader do not duplicate them.
        /// </summary>
        private void InitiateLabels(IImageLoader dicomLoader)
        {
            var warningLabels = dicomLoader.GetWarningLabels();

            if (warningLabels.Count > 0)
            {
                Scene.WarningLabels = new List<LabelBase>();
                Scene.WarningLabels.AddRange(warningLabels);
            }

            if (!Scene.StudyLabels.ContainsKey(dicomLoader.PresentationId))
            {
                var studyLabels = dicomLoader.GetStudyLabels();
                if (studyLabels.Count > 0)
                {
                    Scene.StudyLabels.Add(dicomLoader.PresentationId, studyLabels);
                }
            }

            if (!Scene.DemographicsLabels.ContainsKey(dicomLoader.PresentationId))
            {
                var patientLabels = dicomLoader.GetDemographicsLabels();
                if (patientLabels.Count > 0)
                {
                    Scene.DemographicsLabels.Add(dicomLoader.PresentationId, patientLabels);
                }
            }
        }

        private void DisplayInfoLabels()
        {
            // Patient-specific labels are skipped for oblique views. View-specific labels are
            // refreshed for every container, and a change signal is then fired for each one.
            foreach (SwitchableContainer switchableControl in _switchableControls)
            {
                DrawingContainerBase drawingControl = switchableControl.DrawingContainer;
                if (drawingControl != null)
                {
                    if (drawingControl.FixedView != FixedView.Oblique)
                    {
                        drawingControl.UpdatePatientSpecificLabels();
                    }
                    drawingControl.UpdateViewSpecificLabels();

                    Scene.ChangeSignal.Fire(drawingControl, true);
                }
            }
        }

        protected override void OnPaintGDI(PaintEventArgs e)
        {
            // Draws a red border inset 4 pixels on each side: for a 200 by 100 panel it spans
            // (4,4) to (196,96). The base painting runs afterwards.
            e.Graphics.DrawRectangle(new Pen(Color.Red), 4, 4, this.Width - 8, this.Height - 8);
            base.OnPaintGDI(e);
        }

        // BenchmarkTest

        private static string BenchmarkFile
        {
            get
            {
                // The file is kept under a fixed subfolder of the common application data folder,
                // which all users of the machine share.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Meltavex", "Graphics", _xmlFile);
            }
        }

        private static string _xmlFile;

        static LayoutPanel()
        {
            // The static constructor sets the file name once, before BenchmarkFile is first used.
            _xmlFile = "benchmark.xml";
        }

        /// <summary>
        /// Needs the progress overlay, so ShowProgressControl must run first. A still-valid result
        /// read from the file is reused; otherwise the benchmark runs synchronously, reports to the
        /// overlay, and its result is saved. When several panels load together, the first one saves
        /// the file and later panels normally read it.
        /// </summary>
        private void RunBenchmark()
        {
            // Set the splash screen progress back to 0%, and change the caption
            _progressControl.SetBenchmarkProgress();

            // Disable the cursor while the benchmark runs
            Cursor cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;

            // Run the benchmark (if this has already been run, then it will return the result from the file. otherwise it will actually activate the benchmark)
            BenchmarkTest benchmarkResults;

            if (TryGetBenchmarkResults(out benchmarkResults))
            {
                GraphicsRuntime.Benchmark = benchmarkResults;
            }
            else
            {
                GraphicsRuntime.StartBenchmark(this.Scene.GraphicsProvider, _progressControl.UpdateValue);
                if (GraphicsRuntime.Benchmark != null)
                {
                    SaveResults(GraphicsRuntime.Benchmark);
                }
            }

            // Restore the cursor and the splash screen progress
            this.Cursor = cursor;
            _progressControl.RestoreProgress();
        }

        /// <summary>
        /// A missing file, a parse error or an empty stage list all end in false through the catch.
        /// A result counts as valid only when the first run of the first stage has zero errors and
        /// its age in whole days lies between 0 and BenchmarkExpiration inclusive.
        /// </summary>
        private static bool TryGetBenchmarkResults(out BenchmarkTest benchmark)
        {
            benchmark = null;

            try
            {
                var serializer = new XmlSerializer(typeof(BenchmarkTest));
                using (var fs = File.OpenRead(BenchmarkFile))
                {
                    benchmark = serializer.Deserialize(fs) as BenchmarkTest;
                }

                if (benchmark != null && benchmark.BenchmarkStages[0].StageRuns[0].Errors == 0)
                {
                    // With an expiration of 30, a result from 30 days ago is accepted and one from
                    // 31 days ago is rejected. A RunAt date later than today gives a negative age
                    // and is also rejected.
                    var diffdays = (DateTime.Now.Date - benchmark.RunAt.Date).Days;
                    Trace.WriteLine("Benchmark results are " + diffdays + " days old");
                    if (diffdays < 0 || diffdays > GraphicsRuntime.BenchmarkExpiration)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return false;
        }

        public static void SaveResults(BenchmarkTest benchmark)
        {
            if (benchmark != null)
            {
                // Creates the directory when it is missing. File.Create overwrites any earlier
                // file, and every failure goes only to Trace.
                var serializer = new XmlSerializer(benchmark.GetType());

                try
                {
                    var directory = Path.GetDirectoryName(BenchmarkFile);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    using (var fs = File.Create(BenchmarkFile))
                    {
                        serializer.Serialize(fs, benchmark);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Set/retrieve the labels from the containers.
        /// </summary>
        public List<LabelBase> Labels
        {
            get
            {
                return _labels;
            }
            set
            {
                _labels = value;
            }
        }

        /// <summary>
        /// Turn on/off showing all annotations.
        /// </summary>
        public bool ShowAnnotations { get; set; }

        /// <summary>
        /// Gets or sets the display preferences for the Graphics Controls
        /// </summary>
        public string Prefs
        {
            get
            {
                // Reading this property has side effects: SavePrefs closes every tracked dialog
                // and copies the scene's annotation settings and macros into _prefs. A
                // serialization failure yields an empty string.
                SavePrefs();
                var result = "";
                try
                {
                    result = SerializingBase.SerializeToString(_prefs);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Unable to serialize preferences." + Environment.NewLine + ex.Message);
                }

                return result;
            }
            set
            {
                // A null or empty value is ignored. When the text fails to deserialize, the
                // InvalidOperationException that XmlSerializer raises is traced, and the previous
                // prefs stay in place.
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        _prefs = SerializingBase.DeserializeFromString<GraphicsFrameworkPrefs>(value);
                    }
                    catch (InvalidOperationException ex)
                    {
                        Trace.WriteLine(String.Format("Unable to deserialize preferences. {0}",
                            (ex.InnerException != null) ? ex.InnerException.Message : ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the given annotations to the view.
        /// </summary>
        /// <param name="serializedAnnotation">An annotation returned by <see cref="GetSerializedAnnotations"/>.</param>
        public void AddSerializedAnnotation(String serializedAnnotation, bool readOnly = false)
        {
            if (!String.IsNullOrEmpty(serializedAnnotation))
            {
                try
                {
                    var bundle = SerializingBase.DeserializeFromString<SessionBundle>(serializedAnnotation);

                    foreach (var session in bundle.Sessions)
                    {
                        // The OR keeps sessions that are already read-only read-only; readOnly can
                        // only add the flag, never remove it.
                        session.Readonly |= readOnly;
                    }

                    // The bundle adds its sessions to this panel. A deserialization failure is
                    // traced and nothing is added.
                    bundle.Add(this);
                }
                catch (InvalidOperationException ex)
                {
                    Trace.WriteLine(String.Format("Unable to deserialize annotations. {0}",
                        (ex.InnerException != null) ? ex.InnerException.Message : ex.Message));
                }
            }
        }

        /// <summary>
        /// Gets the current annotations serialized into a string.
        /// </summary>
        public string GetSerializedAnnotations()
        {
            var result = String.Empty;
            try
            {
                var bundle = SessionBundle.Get(this);

                // Only serizalize if there is something there
                if (bundle.Sessions.Any(s => !s.IsEmpty))
                {
                    result = SerializingBase.SerializeToString(bundle);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Unable to serialize annotations." + Environment.NewLine + ex.Message);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Load images into the drawing container
        /// </summary>
        public virtual void LoadImages(IEnumerable<IImageLoader> loaders)
        {
            // Single-panel form of the shared static loader.
            LoadImages(loaders, new[] {this});
        }

        public virtual void LoadImages(IEnumerable<IImageLoader> loaders, IEnumerable<IContainer3D> containers)
        {
            // Every container must be a LayoutPanel; otherwise Cast throws InvalidCastException
            // when the sequence is enumerated.
            LoadImages(loaders, containers.Cast<LayoutPanel>());
        }



        #region Display Preferences

        private void MaximizedHandler()
        {
            //unmaximize if maximized and viewtype changes
            if (_switchableControls != null)
                foreach (var scn in _switchableControls)
                {
                    // Only DrawingContainer3D containers are unmaximized; other container types
                    // are left as they are.
                    var dc = scn.DrawingContainer as DrawingContainer3D;
                    if(dc != null)
                        dc.Unmaximize();
                }
        }

        /// <summary>
        /// Restores a preset in a fixed order: license check, layout, splits, per-window fixed view
        /// and view settings, optional zoom, annotations, volume settings, then command actions.
        /// Every part whose flag is set in Ignore is skipped.
        /// </summary>
        private void ApplySavedSetting(LayoutProperties savedSetting)
        {
            bool willZoom = false;

            if (!savedSetting.IsLicensed)
            {
                MessageBox.Show(String.Format("Unable to run \"{0}\" without a license.", savedSetting.Name), "Error");
                return;
            }

            // The whole restore runs inside ChangeSignal.SuspendedBlock, and the using statement
            // ends that block even when a step throws.
            using (ChangeSignal.SuspendedBlock)
            {
                if (!savedSetting.Ignore.HasFlag(SavedProperty.Layout) && savedSetting.LayoutType != _layoutType)
                {
                    // Writes the field and calls DoLayout directly, skipping the LayoutType
                    // setter's unmaximize and immediate zoom. Zooming is decided later through
                    // willZoom.
                    _layoutType = savedSetting.LayoutType;
                    DoLayout();

                    willZoom = true;
                }

                if (!savedSetting.Ignore.HasFlag(SavedProperty.LayoutSplits) && savedSetting.LayoutSplits != null)
                {
                    // Splits are applied after the new layout exists, so the queue order matches
                    // the split tree that CreateSavedSetting recorded for the same layout type.
                    ApplyLayoutSplits(this, new Queue<float>(savedSetting.LayoutSplits));

                    willZoom = true;
                }

                // Window properties are paired with containers by index, up to the shorter list; a
                // preset with three entries leaves container 3 unchanged.
                for (int i = 0; i < Math.Min(savedSetting.WindowProperties.Count, _switchableControls.Count); ++i)
                {
                    WindowProperties wp = savedSetting.WindowProperties[i];
                    SwitchableContainer ctn = _switchableControls[i];

                    if (!savedSetting.Ignore.HasFlag(SavedProperty.FixedView))
                    {
                        // Replaces the container's view with a new one whose camera matches the
                        // saved fixed view.
                        ctn.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(wp.FixedView));
                    }

                    if (!savedSetting.Ignore.HasFlag(SavedProperty.ViewSettings))
                    {
                        ctn.DrawingContainer.ViewSettings = wp.ViewSettings.Clone() as ViewSettings;
                        // Applied view settings cancel the zoom-to-fill, so a layout or split
                        // change followed by saved view settings keeps the saved zoom.
                        willZoom = false;
                    }
                }

                if (willZoom)
                {
                    ZoomToFillContainers();
                }

                if (!savedSetting.Ignore.HasFlag(SavedProperty.AnnotationSettings))
                {
                    Scene.AnnotationSettings = savedSetting.AnnotationSettings;
                }

                if (!savedSetting.Ignore.HasFlag(SavedProperty.VolumeSettings3D) && savedSetting.VolumeSettings3D != null)
                {
                    // Clones are passed to the scene, so later scene changes do not alter the
                    // stored preset.
                    Scene.SetCurrentVolumeSettings(FixedView.ThreeD, savedSetting.VolumeSettings3D.Clone(true));
                }

                if (!savedSetting.Ignore.HasFlag(SavedProperty.VolumeSettingsEndo) && savedSetting.VolumeSettingsEndo != null)
                {
                    Scene.SetCurrentVolumeSettings(FixedView.Endoscopic, savedSetting.VolumeSettingsEndo.Clone(true));
                }

                if (!savedSetting.Ignore.HasFlag(SavedProperty.VolumeSettingsMPR) && savedSetting.VolumeSettingsMPR != null)
                {
                    // MPR settings are stored under the axial view key.
                    Scene.SetCurrentVolumeSettings(FixedView.Axial, savedSetting.VolumeSettingsMPR.Clone(true));
                }

                if (!savedSetting.Ignore.HasFlag(SavedProperty.Actions) && savedSetting.Actions != null)
                {
                    // Commands run one at a time by name, with this panel as the root. The context
                    // is refreshed before each command so it reflects what the previous command
                    // changed.
                    CommandContext ctx = new CommandContext { Root = this };
                    foreach (string cmd in savedSetting.Actions)
                    {
                        ctx.OnContextChanged();
                        ICommandResult asyncResult = StaticCommandManager.RunCommand(cmd, ctx);
                        if (asyncResult != null && !asyncResult.CompletedSynchronously)
                        {
                            // An asynchronous command is awaited in 100 ms slices, and
                            // Application.DoEvents pumps messages so the UI thread keeps
                            // processing during the wait.
                            while (!asyncResult.AsyncWaitHandle.WaitOne(100))
                                Application.DoEvents();
                        }

                        // The first command that returns no result or completes in error stops the
                        // remaining actions.
                        if (asyncResult == null || asyncResult.CompletedInError)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set the layout splits of the current indow, any child SplitContainers get the next float out of the provided
        /// queue and set the 'distance' to that level on the appropriate axis
        /// </summary>
        /// <param name="control"></param>
        /// <param name="splits"></param>
        internal static void ApplyLayoutSplits(Control control, IEnumerable<float> splits)
        {
            // if the splits are null or empty, do nothing
            if (control != null && splits != null && splits.Count() > 0)
            {
                // Non-empty splits are copied into a queue that the recursive overload consumes as
                // it walks the controls.
                ApplyLayoutSplits(control, new Queue<float>(splits));
            }
        }

        /// <summary>
        /// A preorder depth-first walk: each SplitContainer takes the next ratio and sets its
        /// distance to that ratio times its width when vertical or its height when horizontal. A
        /// ratio of 0.333 on a 1200-wide vertical split gives Round(399.6) = 400. The walk stops
        /// once the queue is empty.
        /// </summary>
        private static void ApplyLayoutSplits(Control control, Queue<float> splits)
        {
            if (splits.Count == 0)
            {
                return;
            }

            if (control is SplitContainer)
            {
                var sc = (SplitContainer)control;

                float zoom = splits.Dequeue();
                // Zero, NaN and infinite ratios are still dequeued but not applied, so later
                // ratios stay matched to their split containers.
                if (!Single.IsInfinity(zoom) && !Single.IsNaN(zoom) && zoom != 0)
                {
                    sc.SplitterDistance = (int)Math.Round((double)(zoom * (sc.Orientation == System.Windows.Forms.Orientation.Vertical ? sc.Width : sc.Height)));
                }
            }

            foreach (var sub in control.Controls)
            {
                ApplyLayoutSplits((Control)sub, splits);
            }
        }

        /// <summary>
        /// Traverses the control and its children in order, looking for SplitContainers and recording
        /// their splitter distance in an array
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        internal static float[] GetLayoutSplits(Control control)
        {
            if (control != null)
            {
                Queue<float> splits = new Queue<float>();
                GetLayoutSplits(control, splits);
                return splits.ToArray();
            }

            // A null control yields an empty array.
            return new float[0];
        }

        /// <summary>
        /// Uses the same preorder walk as ApplyLayoutSplits, so the positions in the array line up
        /// when a preset is restored. A splitter at 300 in a 900-wide vertical split records
        /// 0.3333. A zero width or height gives Infinity or NaN from float division rather than an
        /// exception, and ApplyLayoutSplits skips those values.
        /// </summary>
        private static void GetLayoutSplits(Control control, Queue<float> splits)
        {
            if (control is SplitContainer)
            {
                var sc = (SplitContainer)control;

                float zoom = (float)sc.SplitterDistance / (float)(sc.Orientation == System.Windows.Forms.Orientation.Vertical ? sc.Width : sc.Height);
                splits.Enqueue(zoom);
            }

            foreach (var sub in control.Controls)
            {
                GetLayoutSplits((Control)sub, splits);
            }
        }

        protected DrawingContainerBase ActiveDrawingContainer
        {
            get
            {
                // Prefers the container that the command context reports as active, then falls
                // back to container 0. It returns null when neither exists.
                var result = CommandContext.FindActiveObjects<DrawingContainerBase>(this).FirstOrDefault();
                if (result == null && _switchableControls != null)
                {
                    result = _switchableControls[0].DrawingContainer;
                }
                return result;
            }
        }

        protected virtual Bitmap GetSwitchableCtnBitmap()
        {
            // Renders the image and tool layers of the active container, encodes them as a BMP in
            // memory, and returns a Bitmap decoded from that stream. GDI+ needs the stream kept
            // open for the bitmap's lifetime, so the stream is not disposed here.
            Bitmap windowBits = ActiveDrawingContainer.RenderToBitmap(DrawType.Image | DrawType.Tool);
            MemoryStream windowStream = new MemoryStream();
            windowBits.Save(windowStream, ImageFormat.Bmp);

            // for some reason we have to create two bitmaps here, otherwise it doesn't work.
            return new Bitmap(windowStream);
        }

        protected virtual LayoutProperties CreateSavedSetting(string name, Bitmap thumbnail)
        {
            // Captures the layout type, the split ratios, the annotation settings, cloned volume
            // settings for the 3D, endoscopic and MPR views, and each container's fixed view and
            // cloned view settings, in container index order.
            LayoutProperties settings = new LayoutProperties();

            settings.Name = name;
            settings.LayoutType = _layoutType;
            settings.LayoutSplits = GetLayoutSplits(this);

            settings.AnnotationSettings = Scene.AnnotationSettings;
            settings.VolumeSettings3D = Scene.GetCurrentVolumeSettings(FixedView.ThreeD).Clone(true);
            settings.VolumeSettingsEndo = Scene.GetCurrentVolumeSettings(FixedView.Endoscopic).Clone(true);
            settings.VolumeSettingsMPR = Scene.GetCurrentVolumeSettings(FixedView.Axial).Clone(true);

            settings.WindowProperties = new List<WindowProperties>();
            foreach (SwitchableContainer sc in this._switchableControls)
            {
                var wp = new WindowProperties();
                wp.FixedView = sc.FixedView;
                wp.ViewSettings = sc.DrawingContainer.ViewSettings.Clone() as ViewSettings;
                settings.WindowProperties.Add(wp);
            }

            if (thumbnail != null)
            {
                settings.Icon = thumbnail;
            }
            else
            {// MPRXHD-866: Dirty hack necessary to force the tiled layout to update. TOOLBAR LAYOUT ICONS DO NOT WORK OTHERWISE
                using (var bmp = ActiveDrawingContainer.RenderToBitmap(DrawType.Image | DrawType.Tool))
                {
                    // Without a thumbnail, the rendered view is scaled to 48 pixels high with its
                    // aspect ratio kept: 600 by 400 gives a factor of 8.33 and a 72 by 48 icon.
                    // The result is decoded from a BMP stream, as in GetSwitchableCtnBitmap.
                    var factor = bmp.Height / 48.0f;
                    var scaledWidth = (int)(bmp.Width / factor);
                    using (var bmp2 = new Bitmap(bmp, scaledWidth, 48))
                    {
                        MemoryStream thumbStream = new MemoryStream();
                        bmp2.Save(thumbStream, ImageFormat.Bmp);
                        settings.Icon = new Bitmap(thumbStream);
                    }
                }
            }

            return settings;
        }

        private bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Applies the window's prefs, in the event a window receives no prefs, it will create it's own and
        /// then apply those
        /// </summary>
        protected virtual void ApplyPrefs()
        {
            if (_prefs == null)
            {
                _prefs = new GraphicsFrameworkPrefs();
            }

            // Reset the singleton's memory and update its window positions as needed.
            if (_prefs.DialogPositionMemory == null)
            {
                // When the prefs carry no position memory, the process-wide singleton is stored
                // into them. Otherwise the prefs' memory replaces the singleton, so dialog
                // positions follow the prefs just applied.
                _prefs.DialogPositionMemory = DialogPositionMemory.Singleton;
            }
            else
            {
                DialogPositionMemory.Singleton = _prefs.DialogPositionMemory;
            }

            // showing individual labels
            if (Scene != null)
            {
                if (_prefs.AnnotationSettings != null)
                {
                    // A full settings object in the prefs replaces the scene's settings. Without
                    // one, only the three visibility flags are copied onto the existing settings.
                    Scene.AnnotationSettings = _prefs.AnnotationSettings;
                }
                else
                {
                    Scene.AnnotationSettings.CrossLocalizeVisible = _prefs.CrossLocalizeVisible;
                    Scene.AnnotationSettings.PointCrossLocalizeVisible = _prefs.PointCrossLocalizeVisible;
                    Scene.AnnotationSettings.ClippingPlaneVisible = _prefs.ClippingPlaneVisible;
                }

                //Only apply the prefs if the scene hasn't been populated by annotations. The preference to have macros
                //needs to behave like the annotation stuff, but since it is a new feature I'm implementing it w/ care and 
                //only applying the macros if there are none already.
                if (_prefs.HighlightMacros != null && _scene.Macros.Count == 0)
                {
                    // DoLayout calls ApplyPrefs on every rebuild, so the Macros.Count check also
                    // keeps a layout change from adding the macros a second time.
                    foreach (var macro in _prefs.HighlightMacros)
                    {
                        Scene.Macros.Add(macro);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the renderwindow's prefs, so that it can be retrieved later. Pretty simple stuff really
        /// </summary>
        protected virtual void SavePrefs()
        {
            if (_prefs == null)
            {
                _prefs = new GraphicsFrameworkPrefs();
            }

            // Closes the panel's tracked dialogs, including the presets toolbar, and every
            // container's dialogs. Reading Prefs therefore closes all open dialogs.
            DialogTracker.CloseAllDialogs();
            foreach (var dc in GetAllDrawingContainers())
            {
                dc.CloseAllDialogs();
            }

            if (Scene != null)
            {
                _prefs.AnnotationSettings = Scene.AnnotationSettings;
                // ToList stores a separate list, so later additions to the scene's macro
                // collection do not appear in the prefs.
                _prefs.HighlightMacros = Scene.Macros.ToList();
            }
        }

        private void ApplyVesselmetricLayout()
        {
        }

        #endregion

        #region Utility Methods

        public virtual IEnumerable<IDrawingContainer> GetAllDrawingContainers()
        {
            // A lazy iterator that yields each container's DrawingContainer in index order.
            // Enumerating it before CreateInitialControls fills the list throws, because the list
            // is still null.
            foreach (var dc in _switchableControls) yield return dc.DrawingContainer;
        }

        #endregion
    }
}
