/*
 * Lets a user click on an image to look up the atlas structures at that point and highlight them
 * in the imaging scene. While click capture is on, the model reports itself invalid, which
 * switches its mouse mode to click-create and makes it claim every hit test. OnClickCreate then
 * maps the click's world point into another 3D image model's space and passes it to
 * UpdateStructures. UpdateStructures replaces the previous highlights and the Structures list with
 * one entry per structure returned by the fMRI view model's atlas. The highlight keys are kept so
 * that later updates and disposal can clear them from the scene, and the grid, view model and
 * collections are all created or looked up on first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;
using Meltavex.Common.ComponentModel;
using Meltavex.PACS.Collections;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation
{
    /// <summary>
    /// Draw does nothing, so all visible output goes through scene highlights; PropertyChanged is
    /// raised for ShowProgress, ProgressValue and CaptureClicksCommandText so bindings can refresh.
    /// </summary>
    internal class ActivationAtlasDrawingModel : DrawingModel, INotifyPropertyChanged
    {
        // ..............................................................
        //
        // Member Variables
        //
        // ..............................................................

        // ..............................................................
        private Image3DGrid _i3dGrid;

        private ActivationAtlas _atlas;

        /// <summary>
        /// Keys of the highlights UpdateStructures added to the scene; created on demand by
        /// InternalHighlights and set back to null on disposal, so null means there is nothing to
        /// clear.
        /// </summary>
        private IList<string> _highlights;

        private ObservableCollectionEx<StructureViewModel> _structures;

        private bool _showProgress;

        private float _progressValue;

        /// <summary>
        /// While true, ModelValid is false, which turns on click-create mouse mode and makes
        /// DoesIntersect report a hit; only CaptureClicks changes it.
        /// </summary>
        private bool _captureClicks;

        /// <summary>
        /// Guards the CloseTransformedMaps call in CaptureClicks so it runs at most once per
        /// instance, however often capture is toggled.
        /// </summary>
        private bool _hasClosedTransformedMaps = false;

        // ................................................................
        //
        // Commands
        //
        // ................................................................

        private DelegateCommand _captureClicksCmd;

        // ................................................................
        //
        // fMRI Members
        //
        // ................................................................
        private fMriViewModel _fMriViewModel;

        /// <summary>
        /// Handed to fMriViewModel when fMriVM first creates it.
        /// </summary>
        private IfMriTestProvider _fMriTestProvider;

        public ActivationAtlasDrawingModel(IfMriTestProvider testProvider)
        {
            _fMriTestProvider = testProvider;
            Cursor = LeftClickCursor;
        }

        /// <summary>
        /// Clears each stored highlight key from the scene and fires a single change signal for all
        /// of them, then drops the atlas and disposes the view model if it was ever created, before
        /// detaching and running base disposal.
        /// </summary>
        protected override void DisposeManaged()
        {
            // Get rid of any highlights we may have added to the scene
            if (_highlights != null)
            {
                // Get the imaging scene for the active presentation.
                var scene = this.TopModel as SceneModel;

                // Iterate the highlights and remove each one.
                foreach (var highlight in _highlights)
                {
                    scene.ClearHighlight(highlight);
                }
                scene.ChangeSignal.Fire(null, false);

                _highlights.Clear();
                _highlights = null;
            };
            _atlas = null;

            if (_fMriViewModel != null)
            {
                _fMriViewModel.Dispose();
                _fMriViewModel = null;
            }

            this.RemoveFromParent();
            base.DisposeManaged();
        }
        
        // ..............................................................
        //
        // Public Drawing Model Properties
        //
        // ..............................................................

        // ..............................................................
        public override string Name
        {
            get
            {
                return "fMRI Activation";
            }
        }

        /// <summary>
        /// Created on first access from the test provider, the scene and the image grid; creating
        /// it reads InternalImage3dGrid, which fills the _i3dGrid cache that UpdateStructures later
        /// reads directly.
        /// </summary>
        public fMriViewModel fMriVM
        {
            get 
            {
                if (_fMriViewModel == null) 
                {
                    _fMriViewModel = new fMriViewModel(_fMriTestProvider, TopModel as SceneModel, InternalImage3dGrid);
                }
                return _fMriViewModel;
            }
        }

        // ..............................................................
        public override bool ModelValid
        {
            // Invalid only while clicks are being captured; MouseMode and DoesIntersect both read
            // this, so it is the single switch for click handling.
            get
            {
                bool valid = true;
                if (this._captureClicks)
                    valid = false;
                
                return valid;
            }
        }

        // ..............................................................
        public override AnnotationMouseMode MouseMode
        {
            get
            {
                AnnotationMouseMode retVal;

                // ClickCreate while capturing, the mode whose handler here is OnClickCreate; None
                // otherwise, so ordinary clicks are ignored.
                if (!this.ModelValid)
                {
                    retVal = AnnotationMouseMode.ClickCreate;
                }
                else
                {
                    retVal = AnnotationMouseMode.None;
                }

                return retVal;
            }
        }

        // ..............................................................
        public override bool HasClickMenu
        {
            get { return false; }
        }

        // ..............................................................
        /// <summary>
        ///     "Always" visible
        /// </summary>
        /// <param name="container">
        ///     The parent drawing container (relative to the wireframe).
        /// </param>
        /// <returns>
        ///     Always true.
        /// </returns>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        // ..............................................................
        public IReadOnlyObservableCollection<StructureViewModel> Structures
        {
            get { return this.InternalStructures; }
        }

        // ..............................................................
        public bool ShowProgress
        {
            get { return this._showProgress; }
            private set
            {
                // Setters raise PropertyChanged only when the value actually changes, so repeated
                // identical updates cause no extra notifications.
                if (value != this._showProgress)
                {
                    this._showProgress = value;
                    OnPropertyChanged("ShowProgress");
                }
            }
        }

        // ..............................................................
        public float ProgressValue
        {
            get { return this._progressValue; }
            set
            {
                if (value != this._progressValue)
                {
                    this._progressValue = value;
                    this.OnPropertyChanged("ProgressValue");
                }
            }
        }

        // ..............................................................
        public ICommand CaptureClicksCommand
        {
            get
            {
                if (this._captureClicksCmd == null)
                {
                    // Built once and reused; CanCaptureClicks always returns true, so the command
                    // is never disabled.
                    this._captureClicksCmd = new DelegateCommand(this.CaptureClicks, this.CanCaptureClicks);
                }
                return this._captureClicksCmd;
            }
        }

        // ..............................................................
        public String CaptureClicksCommandText
        {
            get
            {
                // Names the action the next execution performs: "Capture Clicks" when idle,
                // "Suspend" while capturing.
                if (!this._captureClicks)
                {
                    return "Capture Clicks";
                }
                else
                {
                    return "Suspend";
                }
            }
        }
        
        // ..............................................................
        //
        //  Internal Propeties
        //
        // ..............................................................

        private Image3DGrid InternalImage3dGrid
        {
            // Finds the first Image3DGrid under TopModel and caches it; a null result is not
            // cached, so the search repeats on later calls until a grid exists.
            get
            {
                var grid = this._i3dGrid;
                if (grid == null)
                {
                    grid = this.TopModel.GetFirstDecendantOfType<Image3DGrid>();
                    this._i3dGrid = grid;
                }
                return grid;
            }
        }

        /// <summary>
        /// Lazily creates the key list, so callers never see null even after disposal has reset the
        /// field.
        /// </summary>
        private IList<string> InternalHighlights
        {
            get
            {
                if (this._highlights == null)
                {
                    this._highlights = new List<string>();
                }
                return this._highlights;
            }
        }

        private ObservableCollectionEx<StructureViewModel> InternalStructures
        {
            get
            {
                if (this._structures == null)
                {
                    this._structures = new ObservableCollectionEx<StructureViewModel>();
                }
                return this._structures;
            }
        }


        // ..............................................................
        //
        //  Public Methods
        //
        // ..............................................................
        
        public void Initialize()
        {
            // Creates and initializes a separate ActivationAtlas held in _atlas; the structure
            // lookups in this class go through fMriVM.Atlas instead.
            _atlas = new ActivationAtlas(/* Use Default DataPath*/);
            _atlas.Initialize();
        }

        /// <summary>
        ///     This method replicates the tools method because the base method
        ///     returns the point relative to the current containers current presentation
        ///     with the current presentations world to local transform applied. I need the raw
        ///     world value for this tool to correctly compute the in atlas coordinate.
        /// </summary>
        /// <param name="mousePoint">
        ///     The mouse point relative to the current drawing container.
        /// </param>
        /// <param name="container">
        ///     The presentation container for the tool the mouse was clicked on.
        /// </param>
        /// <returns>
        ///     The world point the mouse point represents with the current presentations
        ///     world to local transform removed.
        /// </returns>
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y,
                                                       container.DefaultDrawingPlane);
        }

        // ..............................................................
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // While capturing, claims every mouse point regardless of position; when not capturing
            // it never intersects.
            return !this.ModelValid;
        }

        // ..............................................................
        /// <summary>
        ///     Since this is and "overlay/station" the draw does nothing...
        /// </summary>
        /// <param name="e">
        ///     the drawing arguments for the draw operation.
        /// </param>
        public override void Draw(ImageDrawingArgs e)
        {

        }

        // ..............................................................
        private bool CanCaptureClicks(object state)
        {
            return true;
        }

        // ..............................................................
        public event PropertyChangedEventHandler PropertyChanged;

        // ..............................................................
        public override void OnClickCreate(MouseDrawingArgs args)
        {
            // Base handling runs first; any exception after it is swallowed, including the one
            // GetTransformMatrix throws when no suitable model exists, so a failed lookup never
            // leaves this handler.
            base.OnClickCreate(args);

            try
            {
                var mat = GetTransformMatrix(args);
                // Maps the click's world point through the chosen model's FromWorldTransform; the
                // result is the coordinate the atlas is queried with.
                var vectorInAnatomicSpace = Vector3.TransformCoordinate(args.WorldCurrent, mat);

                // Lookup the corresponcing VOIs and apply a highlight on the Anatomic Slices...
                UpdateStructures(vectorInAnatomicSpace);
            }
            catch { }
        }

        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Rebuilds the highlight state for one point: clears the old highlights and list, queries
        /// the atlas, adds a list entry and a yellow scene highlight per structure, and fires one
        /// change signal at the end.
        /// </summary>
        protected void UpdateStructures(Vector3 v)
        {
            RemoveHighlights();

            // Clearing before refilling means Structures shows only the latest point's results, or
            // stays empty if no structure is found.
            this.InternalStructures.Clear();

            // The casts truncate toward zero, so (12.7, -3.4, 40.9) becomes (12, -3, 40) before
            // the atlas lookup.
            var vInt = new Vector3s((int)v.X, (int)v.Y, (int)v.Z);
            var scene = this.TopModel as SceneModel;
            // First() throws if the scene has no image loaders; when called from OnClickCreate,
            // that exception is caught there.
            var presId = scene.ImageLoaders.First().PresentationId;

            var transformedStructures = fMriVM.Atlas.GetStructuresTransformed(vInt);

            foreach (var entry in transformedStructures)
            {
                // Each entry gets the same yellow (255, 255, 0), matching the
                // HighlightColor.Yellow used for its scene highlight.
                var viewModel = new StructureViewModel(entry.Name, System.Windows.Media.Color.FromRgb(255, 255, 0));

                // Reads the _i3dGrid field directly; the fMriVM access above has already tried to
                // fill it when the view model was created.
                var bitStream = entry.TransformedPoints.ConvertToBitStream(_i3dGrid.PixelRegion);
                bitStream.Close(1);
                var structure = BitStreamSystem.ConvertFromBitStream(bitStream);

                var highlight = String.Format(entry.Name, entry.Color);
                // Recorded so that the next RemoveHighlights call, or disposal, can clear this
                // highlight by the same key.
                this.InternalHighlights.Add(highlight);

                this.InternalStructures.Add(viewModel);
                scene.AddHighlight(presId, structure, HighlightColor.Yellow, highlight, true);
            }

            // Tell everyone the scene changed...
            scene.ChangeSignal.Fire(null, false);
        }

        /// <summary>
        /// Clears each stored key from the scene and empties the list, but fires no change signal;
        /// UpdateStructures fires one after adding the new highlights.
        /// </summary>
        private void RemoveHighlights()
        {
            var scene = this.TopModel as SceneModel;
            var presId = scene.ImageLoaders.First().PresentationId;

            foreach (var highlight in this.InternalHighlights)
                scene.ClearHighlight(highlight);

            this.InternalHighlights.Clear();
        }

        // ..............................................................
        //
        //  Commands
        //
        // ..............................................................

        // ..............................................................
        private void CaptureClicks(object state)
        {
            // Each call flips capture mode. Only the first switch into capturing closes the
            // transformed maps on the image grid, under a wait cursor that the finally block
            // restores even if the call throws. The button text is refreshed on every toggle.
            this._captureClicks = !this._captureClicks;
            if (this._captureClicks)
            {
                var saveCursor = Cursor;
                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                try
                {
                    if (!_hasClosedTransformedMaps)
                    {
                        fMriVM.Atlas.CloseTransformedMaps(InternalImage3dGrid);
                        _hasClosedTransformedMaps = true;
                    }
                }
                finally
                {
                    Cursor = saveCursor;
                }
            }
            this.OnPropertyChanged("CaptureClicksCommandText");
        }

        // ..............................................................
        private void ProgressUpdate(ProgressStatus status, float percentComplete)
        {

            // Maps progress callbacks onto the properties: Starting resets the value to 0 and
            // shows progress, Update copies the percentage, and Complete sets 100 and hides
            // progress. Any other status is ignored, and Complete's 100 shows the value is on a
            // 0–100 scale.
            switch (status)
            {
            default:
                return;

            case ProgressStatus.Starting:
                this.ProgressValue = 0;
                this.ShowProgress = true;
                return;

            case ProgressStatus.Update:
                this.ProgressValue = percentComplete;
                return;

            case ProgressStatus.Complete:
                this.ProgressValue = 100;
                this.ShowProgress = false;
                return;
            }
        }

        /// <summary>
        /// Picks the first Image3DModel in the scene whose PresentationId differs from the clicked
        /// container's ActiveLayer and returns its world-to-model transform. It throws when no such
        /// model exists, and subclasses may override it to supply a different matrix.
        /// </summary>
        protected virtual Matrix GetTransformMatrix(MouseDrawingArgs args)
        {
            var model =
                (TopModel as SceneModel).GetAllDecendantsOfType<Image3DModel>()
                                        .Where(
                                            m =>
                                            m.PresentationId !=
                                            args.DrawingContainer.ActiveLayer).FirstOrDefault();

            if (model != null)
                return model.FromWorldTransform;

            throw new Exception("Could not find Anatomic Model !");
        }
    }
}
