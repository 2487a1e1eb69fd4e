/*
 * Hosts a single drawing container and swaps it for a new one when the user picks a different view
 * type. GetCommands builds the view menu: each command shows as checked when the container's
 * FixedView matches its view, and executing it calls ReplaceNewFixedViewContainer with a freshly
 * created camera. A replacement first tears down the old container together with any extra
 * buttons, endoscopic controller and tool window (RemoveCurrentContainer). AddNewContainer then
 * creates, docks and zooms the new container and adds view-specific controls: mouse-mode and
 * orientation buttons for the oblique view, and a colon finder, camera controller and tool window
 * for the endoscopic and panorama views. The fusion subclasses override AddNewContainer to create
 * a different container type and skip that extra setup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.RegionGrowing;
using Meltavex.PACS.Graphics.Drawing.RegionGrowing.Views;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// View controler which allows you to switch between multiple view types.
    /// </summary>
    public class SwitchableContainer : BaseControl
    {
        /// <summary>
        /// Stored separately so a value set before any container exists is still applied, because
        /// AddNewContainer copies GuidLoader into the new container's ActiveLayer.
        /// </summary>
        private string _guidLoader;

        /// <summary>
        /// The one hosted view; switching views disposes it and creates a new instance rather than
        /// reusing it.
        /// </summary>
        protected DrawingContainerBase _drawingContainer;
        /// <summary>
        /// Only non-null while an endoscopic camera is shown; RemoveFunctionalityButtons disposes
        /// it and sets it back to null.
        /// </summary>
        protected EndoscopicCameraController _endoscopicController;
        /// <summary>
        /// Tool window created with the endoscopic controller; it is closed and cleared together
        /// with that controller.
        /// </summary>
        protected EndoscopicToolsView _eview;

        /// <summary>
        /// The current view type; AddNewContainer reads it to decide on labels, extra buttons and
        /// zoom, so it must be set before that call.
        /// </summary>
        protected FixedView _fixedView;

        protected SceneModel _scene;

        // Functionality buttons (ex. Crosshair, Orientation, Zoom Insert..)
        private readonly List<ButtonsControl> _functionalityBtns;

        /// <summary>
        /// Builds a new list on every call; each command acts on whichever SwitchableContainer it
        /// is executed for (the sc argument), not on a fixed instance.
        /// </summary>
        public static IEnumerable<IMeltavexCommand> GetCommands()
        {
            var result = new List<IMeltavexCommand>();
            // Each "result.Add(c = new ...)" both adds the command and assigns it to c, so the
            // lines that follow configure that same command.
            SwitchableContainerCommand c;
            var menu = Strings.MenuItemView;

            // Standard 2D views
            result.Add(c = new SwitchableContainerCommand("View_Ax", menu, Strings.MenuItemAxial));
            c.Group = "MPR";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.MPR;
            // The command for the view currently shown in the container appears checked.
            c.GetAppearance = sc => sc.FixedView == FixedView.Axial ? CommandAppearance.Checked : CommandAppearance.None;
            // A new camera is created for the chosen view; ReplaceNewFixedViewContainer only
            // rebuilds the container when this view differs from the current one.
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.Axial));
            result.Add(c = new SwitchableContainerCommand("View_Cor", menu, Strings.MenuItemCoronal));
            c.Group = "MPR";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.MPR;
            c.GetAppearance = sc => sc.FixedView == FixedView.Coronal ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.Coronal));
            result.Add(c = new SwitchableContainerCommand("View_Sag", menu, Strings.MenuItemSagittal));
            c.Group = "MPR";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.MPR;
            c.GetAppearance = sc => sc.FixedView == FixedView.Sagittal ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.Sagittal));
            result.Add(c = new SwitchableContainerCommand("View_oblique", menu, Strings.MenuItemOblique));
            c.Group = "MPR";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.MPR;
            c.GetAppearance = sc => sc.FixedView == FixedView.Oblique ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.Oblique));
            // The vessel views form their own group and need the Vessels licence instead of MPR.
            result.Add(c = new SwitchableContainerCommand("View_CurvedMPR", menu, Strings.MenuItemCurvedMPR));
            c.Group = "VESSEL";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.Vessels;
            c.GetAppearance = sc => sc.FixedView == FixedView.CurvedMPR ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.CurvedMPR));
            result.Add(c = new SwitchableContainerCommand("View_CrossCurve", menu, Strings.MenuItemCrossCurve));
            c.Group = "VESSEL";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.Vessels;
            c.GetAppearance = sc => sc.FixedView == FixedView.CrossCurve ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.CrossCurve));

            // Standard 3D Views
            result.Add(c = new SwitchableContainerCommand("View_3DMIP", menu, Strings.ThreeDMIP));
            c.Group = "3D";
            c.Fusion = false;
            c.GetAppearance = sc => sc.FixedView == FixedView.ThreeDMIP ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.ThreeDMIP));

            result.Add(c = new SwitchableContainerCommand("View_3D", menu, Strings.MenuItem3D));
            c.Group = "3D";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.ThreeD;
            c.GetAppearance = sc => sc.FixedView == FixedView.ThreeD ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.ThreeD));
            result.Add(c = new SwitchableContainerCommand("View_Orientation3D", menu, Strings.Orientation_3D));
            c.Group = "3D";
            c.Quality = CodeQuality.Disabled;
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.ThreeD;
            c.GetAppearance = sc => sc.FixedView == FixedView.Orientation_3D ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.Orientation_3D));
            result.Add(c = new SwitchableContainerCommand("View_CurvedMPR_3D", menu, Strings.MenuItemCurvedMPR3D));
            c.Group = "3D";
            c.Quality = CodeQuality.Disabled;
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.ThreeD;
            c.GetAppearance = sc => sc.FixedView == FixedView.CurvedMPR_3D ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.CurvedMPR_3D));
            // The endoscopic and panorama views share the COLON group and the Endoscopic licence;
            // both get the endoscopic tools in AddEndoscopicFunctionalityButtons.
            result.Add(c = new SwitchableContainerCommand("View_Endoscopic", menu, Strings.Endoscopic));
            c.Group = "COLON";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.Endoscopic;
            c.GetAppearance = sc => sc.FixedView == FixedView.Endoscopic ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.Endoscopic));
            result.Add(c = new SwitchableContainerCommand("View_Panorama", menu, Strings.Panorama));
            c.Group = "COLON";
            c.Fusion = false;
            c.LicenseRestrictions = LicensedFeature.Endoscopic;
            c.GetAppearance = sc => sc.FixedView == FixedView.Panorama ? CommandAppearance.Checked : CommandAppearance.None;
            c.Execute = sc => sc.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(FixedView.Panorama));

            // Reset
            result.Add(c = new SwitchableContainerCommand("View_Reset", menu, Strings.MenuItemReset));
            // Reset keeps the current container and camera type: it resets the camera and then
            // fires the scene's change signal with the container as the source.
            c.Execute = sc =>
            {
                sc.DrawingContainer.ResetCamera();
                sc.Scene.ChangeSignal.Fire(sc.DrawingContainer, true);
            };
            return result;
        }

        public string GuidLoader
        {
            // Never returns null; an unset value reads as an empty string.
            get { return _guidLoader == null ? string.Empty : _guidLoader; }
            set
            {
                _guidLoader = value;
                // Pushes the new value to the current container right away; later containers pick
                // it up in AddNewContainer.
                if (DrawingContainer != null)
                {
                    DrawingContainer.ActiveLayer = value;
                }
            }
        }

        /// <summary>
        /// Raised by OnContainerSelected with this control as the sender.
        /// </summary>
        public event EventHandler ContainerSelectedByClick;

        public event EventHandler ContainerResetAll;

        /// <summary>
        /// Create a Switchable control
        /// </summary>
        public SwitchableContainer()
        {
            // Scene and container stay unset here; DoInit has to run before anything reads Scene
            // or DrawingContainer.
            BackColor = Color.Black;
            _functionalityBtns = new List<ButtonsControl>();
        }

        /// <summary>
        /// Create a Switchable control
        /// </summary>
        public SwitchableContainer(SceneModel scene, ICamera camera)
            : this()
        {
            // Scene, view type and the first container are all set up through DoInit, which the
            // parameterless path must call itself.
            DoInit(scene, camera);
        }

        protected override void Dispose(bool disposing)
        {
            // The LostDevice handler is removed only while an endoscopic controller exists,
            // matching where AddEndoscopicFunctionalityButtons subscribes it.
            if (disposing && _endoscopicController != null)
            {
                Scene.GraphicsProvider.LostDevice -= GraphicsProvider_LostDevice;
            }

            base.Dispose(disposing);
        }

        public void DoInit(SceneModel scene, ICamera camera)
        {
            // The camera is passed to TrackDisposable before it is handed to the new container.
            TrackDisposable(camera);
            _scene = scene;
            // The view type is taken from the camera before AddNewContainer, which branches on
            // _fixedView.
            _fixedView = camera.FixedView;

            // Removing first means a repeated DoInit disposes the previous container and its extra
            // controls before the new ones are added.
            RemoveCurrentContainer();
            AddNewContainer(camera);
        }

        #region Public Properties

        /// <summary>
        /// The setter only swaps the reference; it neither adds the control to Controls nor
        /// disposes the old one.
        /// </summary>
        public DrawingContainerBase DrawingContainer
        {
            get { return _drawingContainer; }
            set { _drawingContainer = value; }
        }

        public FixedView FixedView
        {
            get { return _fixedView; }
            set
            {
                // Assignment only; changing the value does not rebuild the container on its own.
                if (_fixedView != value)
                {
                    _fixedView = value;
                }
            }
        }

        public SceneModel Scene
        {
            get { return _scene; }
            set { _scene = value; }
        }

        #endregion
        /// <summary>
        /// Create the new DrawingContainer corresponding to the selected fixed view type.
        /// </summary>.
        protected virtual void AddNewContainer(ICamera camera)
        {
            #region DrawingContainer

            // Create the control responsible for the viewing.
            // MPR, 3D, Endoscopic
            _drawingContainer = new DrawingContainer3D();
            // The container is initialised with the scene and camera before it is added and
            // docked.
            _drawingContainer.DoInit(_scene, camera);
            Controls.Add(_drawingContainer);
            // Dock.
            _drawingContainer.Dock = DockStyle.Fill;
            // Copies the layer from GuidLoader, which is never null.
            _drawingContainer.ActiveLayer = GuidLoader;

            // Update Labels
            if (FixedView != FixedView.Oblique && _functionalityBtns.Count == 0)
            {
                _drawingContainer.UpdatePatientSpecificLabels();
            }

            #endregion

            #region Other Setting

            // Only these three views get extra controls; AddFunctionalityButtons then checks the
            // same field again to pick which set.
            if (_fixedView == FixedView.Oblique ||
                _fixedView == FixedView.Endoscopic ||
                _fixedView == FixedView.Panorama)
            {
                AddFunctionalityButtons();
            }

            // Zoom-to-fill runs after the extra controls have been added.
            _drawingContainer.ZoomToFill();

            // For Cross curved view
            if (_fixedView == FixedView.CrossCurve)
            {
                // For the cross-curve view the fill zoom is cut to a quarter, e.g. a fill zoom of
                // 2.0 becomes 0.5. The cast on the next line expects a CameraCrossCurve; any other
                // camera type would make it throw.
                _drawingContainer.ViewSettings.Zoom *= .25f;
                ((_drawingContainer.Camera as CameraCrossCurve)).UpdatePosition(true);
            }

            #endregion
        }

        /// <summary>
        /// Remove current viewing control.
        /// </summary>
        private void RemoveCurrentContainer()
        {
            // Remove functionality buttons when needed.
            RemoveFunctionalityButtons();

            // Sever the ties between the viewing control and its parent control.
            if (_drawingContainer != null)
            {
                // The old container is disposed and then detached from Controls.
                _drawingContainer.Dispose();
                Controls.Remove(_drawingContainer);
            }
        }

        #region Events

        public void OnContainerSelected()
        {
            if (ContainerSelectedByClick != null)
                ContainerSelectedByClick(this, EventArgs.Empty);
        }

        public void OnContainerResetAll()
        {
            if (ContainerResetAll != null)
                ContainerResetAll(this, EventArgs.Empty);
        }
        #endregion

        #region Additional Functions

        /// <summary>
        /// Returns false for None. A view whose flags overlap FixedView.GroupVessel is valid only
        /// when the scene contains a SplineModel; all other views are valid.
        /// </summary>
        private bool IsViewValid(FixedView v)
        {
            if (v == FixedView.None)
                return false;

            var vessel = Scene.GetFirstDecendantOfType<SplineModel>();
            return (v & FixedView.GroupVessel) == 0 || vessel != null;
        }

        /// <summary>
        /// Replace the current container by a new container corresponding to the view type.
        /// 1-Atomaticly Replaces 
        /// 2-Adds function Buttons
        /// </summary>
        public void ReplaceNewFixedViewContainer(ICamera camera)
        {
            // The outgoing camera is unregistered before the view comparison, so this happens even
            // when no replacement follows.
            SceneModel.UnregisterCamera(_drawingContainer.Camera);
            // Choosing the view already shown does not rebuild the container.
            if (FixedView != camera.FixedView)
            {
                var oldView = FixedView;
                // FixedView is updated before AddNewContainer because that method reads it to pick
                // labels, buttons and zoom.
                FixedView = camera.FixedView;
                // The spline and position are read from the old camera before its container is
                // disposed. They are copied onto the new camera only if both cameras expose
                // ICameraCurveLocation, so moving between two curve-based views keeps the same
                // spline and position along it.
                var oldCurve = _drawingContainer.Camera as ICameraCurveLocation;
                ISplineModel sp = null;
                var location = new SplineLocation();
                if (oldCurve != null)
                {
                    sp = oldCurve.SplineCurve;
                    location = oldCurve.SplineLocation;
                }
                RemoveCurrentContainer();
                AddNewContainer(camera);
                var curve = _drawingContainer.Camera as ICameraCurveLocation;
                if (oldCurve != null && curve != null)
                {
                    curve.SplineCurve = sp;
                    curve.SplineLocation = location;
                }
                // Entering 3D turns clipping planes on and rebuilds their list; leaving 3D turns
                // them off; switches between other views leave the setting alone.
                if (camera.FixedView == FixedView.ThreeD)
                {
                    Scene.AnnotationSettings.ClippingPlaneVisible = true;
                    Scene.ReplaceClippingPlaneList();
                }
                else if (oldView == FixedView.ThreeD)
                {
                    // We just switched from 3D to something else so set clipping planes to false.
                    Scene.AnnotationSettings.ClippingPlaneVisible = false;
                }
            }
        }

        /// <summary>
        /// Remove all existing function buttons..
        /// </summary>
        private void RemoveFunctionalityButtons()
        {
            // Reset this.Controls
            if (_functionalityBtns.Count > 0)
            {
                // Each button group is taken out of Controls; null entries are skipped.
                foreach (var b in _functionalityBtns)
                {
                    if (b != null)
                    {
                        Controls.Remove(b);
                    }
                }
            }

            if (_endoscopicController != null)
            {
                // The endoscopic controller and its tool window are disposed and cleared, so the
                // next endoscopic view starts with new ones.
                _endoscopicController.Dispose();
                _endoscopicController = null;
            }

            if (_eview != null)
            {
                _eview.Close();
                _eview = null;
            }
        }

        /// <summary>
        /// Add new function buttons (ex. Cross Hair, Orientation for Oblique view)...
        /// </summary>
        public void AddFunctionalityButtons()
        {
            // Add new functionalityButtons
            switch (_fixedView)
            {
                // Views not listed here get no extra buttons.
                case FixedView.Oblique:
                    AddObliqueFunctionalityButtons();
                    break;
                case FixedView.Endoscopic:
                case FixedView.Panorama:
                {
                    AddEndoscopicFunctionalityButtons();
                    break;
                }
            }
        }

        /// <summary>
        /// Add the Oblique functionality buttons (ZoomInsert, Mouse function) to the container.
        /// </summary>
        public void AddObliqueFunctionalityButtons()
        {
            // Both button groups sit 3 pixels in from the container's top edge and from their side
            // edge.
            var BtnMarginRight = 3;
            var mouseBtnsDefs = new[]
                                    {
                                        new ButtonsControl.
                                            ButtonDefinition
                                            {
                                                // The first mouse-mode button starts checked with
                                                // InOut, the same mode SetCurrentLeftMouseMovingOp
                                                // falls back to when none is checked.
                                                Label = Strings.LabelScr,
                                                ToolTip = Strings.LabelScrToolTip,
                                                Tag = MovingOperation.InOut,
                                                Checked = true,
                                                Action = LeftMouseBtnClicked_EventHandler
                                            },
                                        new ButtonsControl.ButtonDefinition
                                            {
                                                Label = Strings.LabelRot,
                                                ToolTip = Strings.LabelRotToolTip,
                                                Tag = MovingOperation.Roll,
                                                Action = LeftMouseBtnClicked_EventHandler
                                            },
                                        new ButtonsControl.ButtonDefinition
                                            {
                                                Label = Strings.LabelObl,
                                                ToolTip = Strings.LabelOblToolTip,
                                                Tag = MovingOperation.Pitch,
                                                Action = LeftMouseBtnClicked_EventHandler
                                            }
                                    };

            // Add button group to top-right of the container.
            var mouseBtnsControl = new ButtonsControl(FlowDirection.TopDown);
            // The mouse-mode group is built with true as the second AddButtons argument, while the
            // orientation group uses false.
            mouseBtnsControl.AddButtons(mouseBtnsDefs, true);
            mouseBtnsControl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Anchored top-right, so the group keeps its distance from the right edge when the
            // control is resized.
            mouseBtnsControl.Location = new Point(Width - BtnMarginRight, BtnMarginRight);
            Controls.Add(mouseBtnsControl);
            _functionalityBtns.Add(mouseBtnsControl);
            // Brought to the front so it sits over the docked drawing container.
            mouseBtnsControl.BringToFront();

            // Generate the zoomInsertBtns.
            var zoomlistbtns = new List<ButtonsControl.ButtonDefinition>();
            zoomlistbtns.Add(
                new ButtonsControl.ButtonDefinition
                    {
                        Label = Strings.LabelAx,
                        ToolTip = Strings.LabelAxToolTip,
                        Tag = FixedView.Axial,
                        Action = (sender, e) =>
                                     {
                                         // Changing orientation replaces the camera transform, and
                                         // the selected left-mouse mode is then applied again so
                                         // the user's choice stays in effect.
                                         OrientationBtnClicked_EventHandler(sender, e);
                                         SetCurrentLeftMouseMovingOp(mouseBtnsControl);
                                     }
                    });
            zoomlistbtns.Add(
                new ButtonsControl.ButtonDefinition
                    {
                        Label = Strings.LabelSag,
                        ToolTip = Strings.LabelSagToolTip,
                        Tag = FixedView.Sagittal,
                        Action = (sender, e) =>
                                     {
                                         OrientationBtnClicked_EventHandler(sender, e);
                                         SetCurrentLeftMouseMovingOp(mouseBtnsControl);
                                     }
                    });
            zoomlistbtns.Add(
                new ButtonsControl.ButtonDefinition
                    {
                        Label = Strings.LabelCor,
                        ToolTip = Strings.LabelCorToolTip,
                        Tag = FixedView.Coronal,
                        Action = (sender, e) =>
                                     {
                                         OrientationBtnClicked_EventHandler(sender, e);
                                         SetCurrentLeftMouseMovingOp(mouseBtnsControl);
                                     }
                    });

            // Add button group to top-left of the container.
            var zoomInsertControl = new ButtonsControl(FlowDirection.TopDown);
            zoomInsertControl.AddButtons(zoomlistbtns, false);
            zoomInsertControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            zoomInsertControl.Location = new Point(BtnMarginRight, BtnMarginRight);
            Controls.Add(zoomInsertControl);
            _functionalityBtns.Add(zoomInsertControl);
            zoomInsertControl.BringToFront();
        }

        /// <summary>
        /// The event handler for the Orientation buttons
        /// </summary>
        private void OrientationBtnClicked_EventHandler(object sender, EventArgs e)
        {
            // Get the selected button
            var btn = sender as Button;
            // Only buttons whose Tag is a FixedView change the orientation; anything else is
            // ignored.
            if (btn != null && btn.Tag is FixedView)
            {
                // The new transform is the initial rotation for the chosen view followed by a
                // translation to the current world centre, so the plane turns but stays centred on
                // the same point.
                var current = DrawingContainer.Camera.WorldCenter;

                // Replace the transformation matrix in current viewing with the new one
                DrawingContainer.Camera.ToParentTransform = CameraModel.GetInitialTransformation((FixedView)btn.Tag) *
                                                            Matrix.Translation(current);

                // Refresh Dicom image
                DrawingContainer.Camera.ChangeSignal.Fire(DrawingContainer, false);
            }
        }

        /// <summary>
        /// Add the Endoscopic functionality buttons (EndoButton) to the container
        /// </summary>
        public void AddEndoscopicFunctionalityButtons()
        {
            // Only an endoscopic camera gets these tools; for any other camera nothing is added
            // and the controller stays null.
            var endocam = _drawingContainer.Camera as CameraEndoscopic;
            if (endocam == null)
                return;
            // The camera is registered here and unregistered by ReplaceNewFixedViewContainer on
            // the next view switch.
            SceneModel.RegisterCamera(_drawingContainer.Camera);

            // Get the finder
            var finder = Scene.GetFirstDecendantOfType<ColonFinderModel>();
            // An existing colon finder in the scene is reused. Otherwise one is created for the
            // current series, added to the active session and started asynchronously.
            if (finder == null)
            {
                // Create the Colon center line finder
                finder = new ColonFinderModel {SeriesGuid = Scene.CurrentSeriesID};
                finder.ToParentTransform = Matrix.Identity;
                Scene.ActiveSession.Children.Add(finder);
                finder.RunFinderAsync(_drawingContainer, null);
            }
            // When the finder's current spline index changes, the camera's spline is set to the
            // scene spline with the matching Id, or to null when the finder has no current spline
            // data.
            finder.PropertyChanged += (s, e) =>
                                          {
                                              switch (e.PropertyName)
                                              {
                                                  case "CurrentSplineIndex":
                                                  {
                                                      var splinedata = finder.CurrentSplineData;
                                                      if (splinedata == null)
                                                      {
                                                          endocam.SplineCurve = null;
                                                          return;
                                                      }
                                                      endocam.SplineCurve =
                                                          Scene.GetAllDecendantsOfType<ISplineModel>()
                                                                .FirstOrDefault(sp => sp.Id == splinedata.SplineId);
                                                  }
                                                      break;
                                              }
                                          };
            // Create the colon camera controller for the endoscopic viewing
            _endoscopicController = new EndoscopicCameraController
                                   {
                                       ColonFinder = finder,
                                       SynchronizationObject = this,
                                       Bookmarks = endocam.BookMarks,
                                       CommandContext = new CommandContext {Root = _drawingContainer},
                                       IsEndoscopic = endocam.FixedView == FixedView.Endoscopic,
                                       FOVDegrees = endocam.ViewSettings.FOVDegrees
                                   };
            // The controller is also passed to TrackDisposable, besides being disposed explicitly
            // in RemoveFunctionalityButtons.
            TrackDisposable(_endoscopicController);
            // Losing the graphics device pauses camera movement through
            // GraphicsProvider_LostDevice.
            Scene.GraphicsProvider.LostDevice += GraphicsProvider_LostDevice;
            _endoscopicController.PropertyChanged += (s, e) =>
                                                         {
                                                             switch (e.PropertyName)
                                                             {
                                                                 // A new look direction is copied into the view
                                                                 // settings, and the scene is signalled for the
                                                                 // pre-image stage and image draw type.
                                                                 case "CameraDirection":
                                                                     _drawingContainer.ViewSettings.EndoscopicDirection
                                                                         =
                                                                         _endoscopicController.CameraDirection;
                                                                     Scene.ChangeSignal.Fire(_drawingContainer, false,
                                                                                             DrawStage.Stage1_PreImage,
                                                                                             DrawType.Image);
                                                                     break;
                                                                 case "CurrentPosition":
                                                                     // The flag marks that the camera is being moved by
                                                                     // the controller, so the SplineLocationChanged
                                                                     // handler below does not write the position back.
                                                                     // The finally block clears it even if SetLocation
                                                                     // throws.
                                                                     _updatingCamera = true;
                                                                     try
                                                                     {
                                                                         var len = _endoscopicController.
                                                                             CurrentPosition;

                                                                         endocam.SetLocation((float)len);
                                                                     }
                                                                     finally
                                                                     {
                                                                         _updatingCamera = false;
                                                                     }
                                                                     break;
                                                             }
                                                         };
            endocam.SplineLocationChanged += (sender, e) =>
                                                 {
                                                     // Only a camera move that did not come from the
                                                     // controller pauses movement and resyncs the
                                                     // controller's position to the distance along the
                                                     // curve.
                                                     if (!_updatingCamera)
                                                     {
                                                         _endoscopicController.MovementPaused = true;
                                                         _endoscopicController.CurrentPosition =
                                                             endocam.ComputeDistanceToCurveOrigin();
                                                     }
                                                 };
            endocam.SplineCurveChanged += (s, e) =>
                                              {
                                                  var sp = endocam.SplineCurve;
                                                  // With no spline, the total length falls back to 1
                                                  // instead of 0 and the bookmarks are cleared.
                                                  _endoscopicController.TotalLengthMM = sp == null ? 1 : sp.Spline.TotalLength;
                                                  _endoscopicController.Bookmarks = sp == null ? null : sp.Bookmarks;
                                              };

            // Create the buttons for the view
            _eview = new EndoscopicToolsView { DataContext = _endoscopicController };
            _drawingContainer.TrackDialog(_eview, DialogPositioning.None);
            _eview.Show();
        }

        /// <summary>
        /// Set only for the duration of a controller-driven SetLocation call.
        /// </summary>
        private bool _updatingCamera = false;
        private void GraphicsProvider_LostDevice(object sender, EventArgs e)
        {
            if (_endoscopicController != null)
                _endoscopicController.MovementPaused = true;
        }

        /// <summary>
        /// Left Mouse Button Click event handler for Oblique container
        /// </summary>
        private void LeftMouseBtnClicked_EventHandler(object sender, EventArgs e)
        {
            // Get the selected button
            var btn = sender as RadioButton;
            // Only a checked radio button with a MovingOperation tag applies its mode, so a
            // notification from a button that is not checked changes nothing.
            if (btn != null && btn.Checked && btn.Tag is MovingOperation && DrawingContainer != null)
            {
                var selectedMode = (MovingOperation)btn.Tag;
                // Replace the mouse settings in current viewing with the new one
                DrawingContainer.ControlSettings.ReplaceLeftMouseBindings_Oblique(selectedMode);
            }
        }

        /// <summary>
        /// Scans the mouse-mode group for the checked radio button and applies its operation,
        /// falling back to InOut when none is checked or there is no container.
        /// </summary>
        private void SetCurrentLeftMouseMovingOp(ButtonsControl mouseBtnsControl)
        {
            // Get the currenly selected button
            var operation = MovingOperation.InOut;
            if (DrawingContainer != null)
            {
                foreach (ButtonBase btn in mouseBtnsControl.ButtonControls.Values)
                {
                    var mouse = btn as RadioButton;
                    if (mouse != null && mouse.Checked)
                    {
                        operation = (MovingOperation)mouse.Tag;
                        break;
                    }
                }
            }

            // Replace the mouse settings in current viewing with the new one
            DrawingContainer.ControlSettings.ReplaceLeftMouseBindings_Oblique(operation);
        }
        #endregion
    }
	
	/// <summary>
	/// Uses a FusionContainer3D in place of the standard container. The parameterless constructor
	/// sets nothing up, so DoInit must be called afterwards, and that call then runs this class's
	/// AddNewContainer.
	/// </summary>
	public class SwitchableFusionContainer : SwitchableContainer
    {
        public SwitchableFusionContainer()
        {
        }

        public SwitchableFusionContainer(SceneModel scene, ICamera camera)
            : base(scene, camera)
        {
        }

        protected override void AddNewContainer(ICamera camera)
        {
            // The container receives the scene and camera through its constructor instead of
            // DoInit; unlike the base method, no layer, labels, functionality buttons or zoom are
            // set up here.
            _drawingContainer = new FusionContainer3D(_scene,camera);
            _drawingContainer.Dock = DockStyle.Fill;
            Controls.Add(_drawingContainer);
        }
    }

    /// <summary>
    /// Same pattern as the fusion container but with a FusionAlignmentContainer. The base
    /// constructor calls DoInit, which runs this override before this constructor's own body; the
    /// override only uses fields that DoInit has already set.
    /// </summary>
    public class SwitchableFusionAlignmentContainer : SwitchableContainer
    {

        public SwitchableFusionAlignmentContainer(SceneModel scene, ICamera camera)
            : base(scene, camera)
        {
        }

        protected override void AddNewContainer(ICamera camera)
        {
            _drawingContainer = new FusionAlignmentContainer(_scene,camera);
            _drawingContainer.Dock = DockStyle.Fill;
            Controls.Add(_drawingContainer);
        }
    }
}
