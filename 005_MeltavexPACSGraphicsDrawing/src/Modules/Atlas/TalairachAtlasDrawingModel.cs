/*
 * Runs a Talairach brain-map annotation: a click workflow acquires the AC and PC points and three
 * mid-sagittal points, after which a bounding box is sized and the model turns to atlas lookups.
 * OnClickCreate moves each click into model space and passes it to ProcessWorkflowClick or, once
 * the workflow is Done, to ProcessClick, which highlights atlas structures in the scene and
 * updates the coordinate strings. _state holds the points and planes shared by the workflow, Draw,
 * AdjustCameras and the coordinate conversions. Initialize must run before any member that uses
 * _atlas, _state or _workflow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics;
using Meltavex.Common.ComponentModel;
using Meltavex.PACS.Collections;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
    /// <summary>
    /// TalairachAtlasDrawingModel
    /// </summary>
    public class TalairachAtlasDrawingModel : DrawingModel, INotifyPropertyChanged, IAtlasPointTransformer
    {
        /// <summary>
        /// Dispose
        /// </summary>
        public new void Dispose()
        {
            // Removes each scene highlight this model added and then fires one scene change so the
            // views redraw without them. The list is then dropped, so a later read of
            // InternalHighlights starts a fresh one.
            if (_highlights != null)
            {
                var s = (TopModel as SceneModel);
                foreach (string h in _highlights)
                {
                    s.ClearHighlight(h);
                }
                s.ChangeSignal.Fire(null, false);
                _highlights.Clear();
                _highlights = null;
            }
            // The helper objects are released before the model detaches from its parent and runs
            // the base disposal. Because this method is declared with new, it runs only when
            // called through a TalairachAtlasDrawingModel reference.
            _atlas = null;
            _state = null;
            _workflow = null;
            RemoveFromParent();
            base.Dispose();
        }
        
        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            get { return "Talairach Brain Map"; }
        }

        /// <summary>
        /// WorkflowStepText
        /// </summary>
        public string WorkflowStepText
        {
            // Reads from _workflow, so this works only after Initialize. Listeners are told it
            // changed after workflow clicks and after capture toggles.
            get { return _workflow.CurrentWorkflowText; }
        }
      
        /// <summary>
        /// ModelValid is true when the user is done selecting points
        /// for the Talairach grid.
        /// </summary>
        public override bool ModelValid
        {
            get
            {
                bool done = false;
                // While clicks are being captured for lookups, the model stays invalid even after
                // the workflow reaches Done. That keeps MouseMode on ClickCreate and lets
                // DoesIntersect accept clicks.
                if (!_captureClicks)
                {
                    done = (_workflow.CurrentWorkflowStep == TalairachWorkflow.WorkflowSteps.Done);
                }
                return done;
            }
        }

        /// <summary>
        /// MouseMode sets the mouse mode depending on whether or
        /// not the model is considered valid.
        /// </summary>
        public override AnnotationMouseMode MouseMode
        {
            get
            {
                // make active when not ready, allows to stop talairach workflow a the first pt if the image gets moved unexpectedly
                if (this.ModelValid == false)
                {
                    return AnnotationMouseMode.ClickCreate;
                }
                else
                {
                    return base.MouseMode;
                }
            }
        }

        /// <summary>
        /// IsVisibleInContainer returns true, so the model
        /// is visible in every container.
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        /// <summary>
        /// ProportionalGridCoordinates
        /// </summary>
        public string ProportionalGridCoordinates
        {
            get { return _proportionalGridCoords; }
            private set
            {
                // The change is raised only when the text differs, so repeated clicks that produce
                // the same coordinates notify nobody.
                if (value != _proportionalGridCoords)
                {
                    _proportionalGridCoords = value;
                    OnPropertyChanged("ProportionalGridCoordinates");
                }
            }
        }

        /// <summary>
        /// TalairachSpatialCoordinates
        /// </summary>
        public string TalairachSpatialCoordinates
        {
            get { return _talairachSpatialCoords; }
            private set
            {
                if (value != _talairachSpatialCoords)
                {
                    _talairachSpatialCoords = value;
                    OnPropertyChanged("TalairachSpatialCoordinates");
                }
            }
        }

        /// <summary>
        /// Structures are the anatomical structures
        /// that came from the lookup on the atlas.
        /// </summary>
        public IReadOnlyObservableCollection<StructureViewModel> Structures
        {
            get { return InternalStructures; }
        }

        /// <summary>
        /// ShowHemispheres hides/shows the Hemipshere results
        /// in the structures list from the atlas.
        /// </summary>
        public bool ShowHemispheres
        {
            get
            {
                // The Show flags have no backing field of their own. They read and write the
                // atlas's include flags directly, so Initialize must have created _atlas first.
                return _atlas.IncludeHemispheres;
            }
            set
            {
                if (value != _atlas.IncludeHemispheres)
                {
                    _atlas.IncludeHemispheres = value;
                    OnPropertyChanged("ShowHemispheres");
                }
            }
        }

        /// <summary>
        /// ShowLobes hides/shows the Lobe results
        /// in the structures list from the atlas.
        /// </summary>
        public bool ShowLobes
        {
            get
            {
                return _atlas.IncludeLobes;
            }
            set
            {
                if (value != _atlas.IncludeLobes)
                {
                    _atlas.IncludeLobes = value;
                    OnPropertyChanged("ShowLobes");
                }
            }
        }

        /// <summary>
        /// ShowGyri hides/shows the Gyrus results
        /// in the structures list from the atlas.
        /// </summary>
        public bool ShowGyri
        {
            get
            {
                return _atlas.IncludeGyri;
            }
            set
            {
                if (value != _atlas.IncludeGyri)
                {
                    _atlas.IncludeGyri = value;
                    OnPropertyChanged("ShowGyri");
                }
            }
        }

        /// <summary>
        /// ShowTissueType hides/shows the Tissue Type results
        /// in the structures list from the atlas.
        /// </summary>
        public bool ShowTissueType
        {
            get
            {
                return _atlas.IncludeTissueType;
            }
            set
            {
                if (value != _atlas.IncludeTissueType)
                {
                    _atlas.IncludeTissueType = value;
                    OnPropertyChanged("ShowTissueType");
                }
            }
        }

        /// <summary>
        /// ShowCellType hides/shows the Cell Type results
        /// in the structures list from the atlas.
        /// </summary>
        public bool ShowCellType
        {
            get
            {
                return _atlas.IncludeCellType;
            }
            set
            {                
                if (value != _atlas.IncludeCellType)   
                {
                    _atlas.IncludeCellType = value;
                    OnPropertyChanged("ShowCellType");
                }
            }
        }

        /// <summary>
        /// ShowProgress determines whether or not to display the progress bar.
        /// </summary>
        public bool ShowProgress
        {
            get { return _showProgress; }
            private set
            {
                if (value != _showProgress)
                {
                    _showProgress = value;
                    OnPropertyChanged("ShowProgress");
                }
            }
        }

        /// <summary>
        /// ProgressValue of the progress bar.
        /// </summary>
        public float ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (value != _progressValue)
                {
                    _progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        /// <summary>
        /// CaptureClicksCommand is the command to enable or
        /// disable capturing clicks on the viewport. This
        /// is so the user can view the image unaffected by
        /// the Talairach grid.
        /// </summary>
        public ICommand CaptureClicksCommand
        {
            get
            {
                // The command is created on first read and then reused, so ProcessWorkflowClick
                // refreshes CanExecute only if a command object already exists.
                if (_captureClicksCmd == null)
                {
                    _captureClicksCmd = new DelegateCommand(CaptureClicks, CanCaptureClicks);
                }
                return _captureClicksCmd;
            }
        }

        /// <summary>
        /// CaptureClicksCommandText
        /// </summary>
        public string CaptureClicksCommandText
        {
            get
            {
                // Names the action the next press performs: "Capture Clicks" while capture is off,
                // "Suspend" while it is on.
                return (_captureClicks == false) ? "Capture Clicks" : "Suspend";
            }
        }

        #region IAtlasPointTransformer Implementation
        Region3i IAtlasPointTransformer.Bounds
        {
            // The atlas translation is given the pixel-region bounds of the first Image3DGrid
            // found under the top model.
            get { return this.InternalImage3dGrid.PixelRegion.Bounds; }
        }

        Vector3 IAtlasPointTransformer.GetTransformedPoint(Vector3 v)
        {
            // Maps a grid coordinate into world space with the grid's ToWorldTransform, then into
            // Talairach millimetres one axis at a time through the orientation state.
            Vector3 pos = Vector3.TransformCoordinate(new Vector3(v.X, v.Y, v.Z), this.InternalImage3dGrid.ToWorldTransform);
            return new Vector3(_state.GetXmm(pos), _state.GetYmm(pos), _state.GetZmm(pos));
        }        
        #endregion IAtlasPointTransformer Implementation

        /// <summary>
        /// PropertyChanged is the event when a public property
        /// on this model changes state.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private Image3DGrid InternalImage3dGrid
        {
            get
            {
                // The first Image3DGrid descendant of the top model is looked up on first access
                // and cached for every later access.
                if (_i3dGrid == null)
                {
                    _i3dGrid = TopModel.GetFirstDecendantOfType<Image3DGrid>();
                }
                return _i3dGrid;
            }
        }
        private IList<string> InternalHighlights
        {
            get
            {
                // Created on demand, including again after Dispose has set the field to null.
                if (_highlights == null)
                {
                    _highlights = new List<string>();
                }
                return _highlights;
            }
        }
        private ObservableCollectionEx<StructureViewModel> InternalStructures
        {
            get
            {
                if (_structures == null)
                {
                    _structures = new ObservableCollectionEx<StructureViewModel>();
                }
                return _structures;
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            // The workflow takes _state in its constructor and records the acquired points into
            // it, so the state must exist before the workflow is built.
            _atlas = new TalairachAtlas();
            _atlas.Initialize();
            _state = new TalairachOrientationState();
            _workflow = new TalairachWorkflow(_state);    
        }

        /// <summary>
        /// MouseToWorld
        /// </summary>
        /// <param name="mousePoint"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            // Mouse positions are projected onto the container's default drawing plane, not onto a
            // picked surface.
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        /// <summary>
        /// DoesIntersect
        /// </summary>
        /// <param name="mousePoint"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            bool intersects = false;
            // Each acquisition step accepts clicks only in the view where its point is placed: AC
            // and PC on sagittal, the superior and inferior mid-sagittal points on coronal, and
            // the posterior point on axial. In Done the capture toggle decides. Steps not listed,
            // such as SizeBoundingBox, never intersect.
            switch (_workflow.CurrentWorkflowStep)
            {
                case TalairachWorkflow.WorkflowSteps.AcquireAC:
                case TalairachWorkflow.WorkflowSteps.AcquirePC:
                    intersects = container.FixedView == FixedView.Sagittal;
                    break;
                case TalairachWorkflow.WorkflowSteps.AcquireMidSagittalSuperior:
                case TalairachWorkflow.WorkflowSteps.AcquireMidSagittalInferior:
                    intersects = container.FixedView == FixedView.Coronal;
                    break;
                case TalairachWorkflow.WorkflowSteps.AcquireMidSagittalPosterior:
                    intersects = container.FixedView == FixedView.Axial;
                    break;
                case TalairachWorkflow.WorkflowSteps.Done:
                    intersects = _captureClicks;
                    break;
            }
            // Combined with ModelValid, Done with capture off yields false, which leaves the image
            // free for ordinary interaction.
            return intersects && (ModelValid == false);
        }

        /// <summary>
        /// Draw is the drawing routine for the model which 
        /// draw the Talairach and all associated lines.
        /// </summary>
        /// <param name="e"></param>
        public override void Draw(ImageDrawingArgs e)
        {
            TalairachWorkflow.WorkflowSteps step = _workflow.CurrentWorkflowStep;
            if (step != TalairachWorkflow.WorkflowSteps.SizeBoundingBox &&
                step != TalairachWorkflow.WorkflowSteps.Done)
            {
                // A selected annotation is drawn yellow; otherwise the model's own colour is used.
                var color = (IsAnnotationSelected == false) ? Color : PixelValue.Yellow;

                // lastStep counts the points already acquired. AcquireAC leaves it at 0, so
                // nothing is drawn. AcquirePC gives 1 and a single AC dot, and
                // AcquireMidSagittalSuperior gives 2 and the AC-PC line.
                // AcquireMidSagittalInferior gives 3, which is that line plus the superior dot,
                // and AcquireMidSagittalPosterior gives 4 and both lines.
                uint lastStep = 0;
                switch (step)
                {
                    case TalairachWorkflow.WorkflowSteps.AcquirePC:
                        lastStep = 1;
                        break;
                    case TalairachWorkflow.WorkflowSteps.AcquireMidSagittalSuperior:
                        lastStep = 2;
                        break;
                    case TalairachWorkflow.WorkflowSteps.AcquireMidSagittalInferior:
                        lastStep = 3;
                        break;
                    case TalairachWorkflow.WorkflowSteps.AcquireMidSagittalPosterior:
                        lastStep = 4;
                        break;
                }
                if (lastStep == 1)
                {
                    var pts = new Vector3[] { _state.ACPoint };
                    e.Renderer.DrawSimple(DrawingType.Dots, pts, color, ToWorldTransform);
                }
                if (lastStep > 1)
                {
                    var pts = new Vector3[] { _state.ACPoint, _state.PCPoint };
                    e.Renderer.DrawSimple(DrawingType.LineList, pts, color, ToWorldTransform);
                }
                if (lastStep == 3)
                {
                    var pts = new Vector3[] { _state.MidSagittalSuperiorPoint };
                    e.Renderer.DrawSimple(DrawingType.Dots, pts, color, ToWorldTransform);
                }
                if (lastStep > 3)
                {
                    var pts = new Vector3[] { _state.MidSagittalSuperiorPoint, _state.MidSagittalInferiorPoint };
                    e.Renderer.DrawSimple(DrawingType.LineList, pts, color, ToWorldTransform);
                }
            }
        }
        
        /// <summary>
        /// OnClickCreate forwards to the InputHandler for
        /// subcomponent input to this model.
        /// </summary>
        /// <param name="args"></param>
        public override void OnClickCreate(MouseDrawingArgs args)
        {
            base.OnClickCreate(args);
            // The world-space click is moved into this model's local space. That is the space
            // _state's points are kept in, and Draw maps them back with ToWorldTransform.
            Vector3 v = Vector3.TransformCoordinate(args.WorldCurrent, this.FromWorldTransform);
            // Once the workflow is Done, clicks only drive lookups and return early, without the
            // change signal or the step-text notification that follows.
            if (_workflow.CurrentWorkflowStep == TalairachWorkflow.WorkflowSteps.Done)
            {
                ProcessClick(v);
                return;
            }
            ProcessWorkflowClick(v);
            ChangeSignal.Fire(args.DrawingContainer, false);            
            OnPropertyChanged("WorkflowStepText");
        }
       
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void AdjustCameras()
        {
            // Builds three mutually perpendicular unit axes from the acquired points. ri is normal
            // to the plane spanned by the superior-inferior and posterior-inferior directions, ou
            // is perpendicular to both ri and the AC-PC direction ap, and _i completes the set as
            // ri cross ou.
            Vector3 ap = Vector3.Normalize(_state.ACPoint - _state.PCPoint);
            Vector3 su = Vector3.Normalize(_state.MidSagittalSuperiorPoint - _state.MidSagittalInferiorPoint);
            Vector3 an = Vector3.Normalize(_state.MidSagittalPosteriorPoint - _state.MidSagittalInferiorPoint);
            Vector3 ri = Vector3.Normalize(Vector3.Cross(su, an));
            Vector3 ou = Vector3.Normalize(Vector3.Cross(ri, ap));
            Vector3 _i = Vector3.Normalize(Vector3.Cross(ri, ou));

            // Each axial, coronal and sagittal camera is placed at the state's origin with its own
            // tangent and up pair taken from these axes. Cameras with any other fixed view keep
            // their transform.
            Vector3 position = _state.GetOrigin();
            foreach (CameraModel cam in TopModel.GetAllDecendantsOfType<CameraModel>())
            {
                if (cam.FixedView == FixedView.Axial)
                {
                    cam.ToParentTransform = Matrix.FromPositionTangentUpRH(position, ou, -_i);
                }
                else if (cam.FixedView == FixedView.Coronal)
                {
                    cam.ToParentTransform = Matrix.FromPositionTangentUpRH(position, _i, ou);
                }
                else if (cam.FixedView == FixedView.Sagittal)
                {
                    cam.ToParentTransform = Matrix.FromPositionTangentUpRH(position, ri, ou);
                }
            }
        }

        private void ProcessWorkflowClick(Vector3 v)
        {
            if (_workflow.CanSetPoint())
            {
                _workflow.SetPoint(v);
                // Reaching SizeBoundingBox means the last point was just placed. The planes are
                // built from the points, the cameras are realigned and the box is shown as a
                // child. The command is re-queried because CanCaptureClicks turns true in this
                // step.
                if (_workflow.CurrentWorkflowStep == TalairachWorkflow.WorkflowSteps.SizeBoundingBox)
                {
                    // bounding box acquired
                    _state.CreatePlanes();
                    AdjustCameras();
                    Children.Add(_state.BoundingBox);
                    if (_captureClicksCmd != null)
                    {
                        _captureClicksCmd.RaiseCanExecuteChanged();
                    }
                }
            }
        }
        private void ProcessClick(Vector3 v)
        {
            // Clicks outside the bounding box leave the structures and coordinate strings
            // unchanged.
            if (IsInBox(v))
            {
                UpdateStructures(v);
                UpdateTalairachSpatialCoords(v);
                UpdateProportionalGridCoords(v);
            }
        }

        private void UpdateProportionalGridCoords(Vector3 v)
        {
            string x = _state.GetGridX(v);
            string y = _state.GetGridY(v);
            string z = _state.GetGridZ(v);

            // The grid labels are joined in y-x-z order, not x-y-z.
            this.ProportionalGridCoordinates = string.Format("{0}-{1}-{2}", y, x, z);
        }
        private void UpdateTalairachSpatialCoords(Vector3 v)
        {
            // The casts truncate toward zero: millimetre values of -12.7, 3.9 and 20.2 give "-12,
            // 3, 20".
            int x = (int)_state.GetXmm(v);
            int y = (int)_state.GetYmm(v);
            int z= (int)_state.GetZmm(v);

            this.TalairachSpatialCoordinates = string.Format("{0}, {1}, {2}", x, y, z);
        }

        private void UpdateStructures(Vector3 v)
        {
            // Earlier results are cleared first, so the highlight list and the structure list
            // reflect only the latest click.
            RemoveHighlights();
            InternalStructures.Clear();
            // The atlas is queried at whole-millimetre coordinates, truncated the same way as the
            // displayed Talairach text.
            var v3s = new Vector3s((int)_state.GetXmm(v), (int)_state.GetYmm(v), (int)_state.GetZmm(v));
            SceneModel scene = TopModel as SceneModel;
            // Highlights are attached to the first image loader's presentation; First throws if
            // the scene has no loaders.
            string id = scene.ImageLoaders.First().PresentationId;
            foreach (AtlasItem item in _atlas.GetStructures(v3s))
            {
                var vm = new StructureViewModel(item.Name, GetColor(item.Color));
                string key = string.Format(item.Name, item.Color);
                // Each key is recorded so that RemoveHighlights and Dispose can later clear
                // exactly these highlights.
                InternalHighlights.Add(key);
                InternalStructures.Add(vm);
                scene.AddHighlight(id, item.Points, item.Color, key, true, null);
            }
            // A single change signal is fired after all items rather than one per highlight.
            scene.ChangeSignal.Fire(null, false);
        }

        private System.Windows.Media.Color GetColor(HighlightColor c)
        {
            // A colour outside the listed cases keeps the default value, in which every channel,
            // alpha included, is zero.
            System.Windows.Media.Color clr = new System.Windows.Media.Color();
            switch (c)
            {
                case HighlightColor.Blue:
                    clr = System.Windows.Media.Color.FromRgb(0, 0, 255);
                    break;
                case HighlightColor.Cyan:
                    clr = System.Windows.Media.Color.FromRgb(0, 255, 255);
                    break;
                case HighlightColor.Green:
                    clr = System.Windows.Media.Color.FromRgb(0, 255, 0);
                    break;
                case HighlightColor.Magenta:
                    clr = System.Windows.Media.Color.FromRgb(255, 0, 255);
                    break;
                case HighlightColor.Red:
                    clr = System.Windows.Media.Color.FromRgb(255, 0, 0);
                    break;
                case HighlightColor.White:
                    clr = System.Windows.Media.Color.FromRgb(255, 255, 255);
                    break;
                case HighlightColor.Yellow:
                    clr = System.Windows.Media.Color.FromRgb(255, 255, 0);
                    break;
            }
            return clr;
        }

        private void RemoveHighlights()
        {
            SceneModel scene = TopModel as SceneModel;
            string id = scene.ImageLoaders.First().PresentationId;
            // Only the keys this model recorded are cleared; other highlights in the scene are
            // left alone.
            foreach (string key in InternalHighlights)
            {
                scene.ClearHighlight(key);
            }
            InternalHighlights.Clear();
        }

        private bool IsInBox(Vector3 v)
        {
            // A point counts as inside only if it lies strictly on the positive side of every box
            // plane. A point exactly on a plane is outside, and an empty plane list would accept
            // every point.
            return _state.BoundingBox.Planes.TrueForAll(o =>
            {
                return Plane.DotCoordinate(o.WorldCrossPlane, v) > 0;
            });            
        }
            
        private bool CanCaptureClicks(object state)
        {
            // The command is enabled from the moment the last point is placed, so the first press
            // can finish the bounding box.
            return _workflow.CurrentWorkflowStep == TalairachWorkflow.WorkflowSteps.SizeBoundingBox
                || _workflow.CurrentWorkflowStep == TalairachWorkflow.WorkflowSteps.Done;
        }
            
        private void CaptureClicks(object state)
        {
            // if we called the first time, complete the workflow process
            if (_workflow.CanSetBoundingBox())
            {
                // Fixes the box in the workflow, removes the box child that ProcessWorkflowClick
                // added and asks the scene to redraw.
                _workflow.SetBoundingBox();
                Children.Remove(_state.BoundingBox);
                (TopModel as SceneModel).ChangeSignal.Fire(null, false);
            }
            // toggle capture clicks
            _captureClicks = !_captureClicks;
            // The atlas is translated into image space only on the first switch to capturing, with
            // progress reported through ProgressUpdate. _atlasTranslated stops later toggles from
            // repeating the translation.
            if (_captureClicks && !_atlasTranslated)
            {
                _atlasTranslated = true;
                _atlas.TranslateToImageSpace(this, new Action<ProgressStatus, float>(ProgressUpdate));
            }
            // Toggling capture also changes ModelValid, and with it MouseMode and DoesIntersect.
            OnPropertyChanged("WorkflowStepText");
            OnPropertyChanged("CaptureClicksCommandText");
        }

        void ProgressUpdate(ProgressStatus status, float percentComplete)
        {
            // Starting resets and shows the bar, and Update passes the reported value through.
            // Complete pins the value at 100 and hides the bar. Any other status is ignored.
            switch (status)
            {
                case ProgressStatus.Starting:
                    ProgressValue = 0f;
                    ShowProgress = true;
                    break;
                case ProgressStatus.Update:
                    ProgressValue = percentComplete;
                    break;
                case ProgressStatus.Complete:
                    ProgressValue = 100f;
                    ShowProgress = false;
                    break;
            }
        }

        /// <summary>
        /// Created by Initialize and set to null by Dispose.
        /// </summary>
        private TalairachAtlas _atlas;
        private TalairachWorkflow _workflow;
        private TalairachOrientationState _state;
        
        private Image3DGrid _i3dGrid;
        private ObservableCollectionEx<StructureViewModel> _structures;
        private IList<string> _highlights;
        
        private string _proportionalGridCoords = string.Empty;
        private string _talairachSpatialCoords = string.Empty;
        private bool _showProgress = false;
        private float _progressValue = 0f;
        /// <summary>
        /// Set once the atlas translation has been started, so it runs at most once per model.
        /// </summary>
        private bool _atlasTranslated = false;

        /// <summary>
        /// True while clicks on the image perform atlas lookups. It starts false and flips on each
        /// command press.
        /// </summary>
        private bool _captureClicks = false;
        private DelegateCommand _captureClicksCmd;
        
    }
}
