/*
 * Drives the sculpting window. It keeps at most one SplineClippingLoop child in the scene, set to
 * inside or outside clipping, and records changes to the scene's highlights for undo and redo.
 * Choosing a mode replaces the clipper, and each finished loop replaces it again with a new one in
 * the current mode and raises LoopDone. Reset, Undo and Redo act on the clipper or the undo
 * manager, then fire the scene's change signal so the image stage redraws.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Sculpting
{
    public class SculptingViewModel : Meltavex.PACS.Graphics.Drawing.Wpf.ViewModelBase, IDisposable
    {
        bool _sculptInside;
        bool _sculptOutside;
        SceneModel _scene;
        string _nameOfHighlight;
        SplineClippingLoop _clipper;

        public event EventHandler LoopDone;

        protected void OnLoopDone()
        {
            if (LoopDone != null)
            {
                LoopDone(this, new EventArgs());
            }
        }

        UndoRedoBindingManager _undoRedoManager = new UndoRedoBindingManager();

        public SculptingViewModel(SceneModel scene, string nameOfHighlight)
        {
            _scene = scene;
            // Outside is the starting mode, so the CreateClipper call below already adds an
            // outside clipper to the scene.
            _sculptOutside = true;
            _nameOfHighlight = nameOfHighlight;
            CreateClipper(_nameOfHighlight);

            // Registering Highlights lets Undo and Redo roll back highlight changes made while the
            // window is open.
            _undoRedoManager.RegisterObservableCollection(_scene.Highlights);
        }

        public SculptingViewModel()
        {

        }

        public void Dispose()
        {
            _undoRedoManager.Dispose();
        }

        public bool SculptInside
        {
            get { return _sculptInside; }
            set
            {
                if (_sculptInside != value)
                {
                    _sculptInside = value;
                    OnPropertyChanged("SculptInside");
                    // Turning one mode on turns the other off through its setter, so both are
                    // never true together. Turning a mode off leaves both false, and then no
                    // clipper is created.
                    if (value)
                    {
                        SculptOutside = false;
                    }
                }

                // The clipper is rebuilt on every assignment, even an unchanged one. Setting
                // SculptInside to true while outside mode is on rebuilds it in the SculptOutside
                // setter and again here.
                CreateClipper(_nameOfHighlight);
            }
        }

        public bool SculptOutside
        {
            get { return _sculptOutside; }
            set
            {
                if (_sculptOutside != value)
                {
                    _sculptOutside = value;
                    OnPropertyChanged("SculptOutside");
                    if (value)
                    {
                        SculptInside = false;
                    }
                }

                CreateClipper(_nameOfHighlight);
            }
        }

        public IUndoRedo UndoRedo
        {
            get { return _undoRedoManager; }
        }

        public void Reset()
        {
            if (_clipper != null)
            {
                _clipper.ResetSculpting();
            }
            _scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image);
        }

        public void Undo()
        {
            UndoRedo.Undo();
            _scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image);
        }

        public void Redo()
        {
            UndoRedo.Redo();
            _scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image);
        }

        void CreateClipper(string nameOfHightLight)
        {
            // Any existing clipper is removed first, so this view model keeps at most one clipper
            // in the scene.
            DeleteClipper();

            if (SculptInside || SculptOutside)
            {
                _clipper = new SplineClippingLoop();
                _scene.Children.Add(_clipper);

                if (SculptInside)
                {
                    _clipper.Mode = SplineClippingLoop.ClippingMode.Inside;
                }
                if (SculptOutside)
                {
                    _clipper.Mode = SplineClippingLoop.ClippingMode.Outside;
                }

                // When a loop finishes, a new clipper in the mode current at that moment replaces
                // the used one before LoopDone is raised, so the next loop can be drawn straight
                // away.
                _clipper.ClippingDone += (s, e) => {
                    CreateClipper(nameOfHightLight);
                    OnLoopDone();
                };
            }
        }

        public void DeleteClipper()
        {
            if (_clipper != null)
            {
                // The clipper is detached from the scene before it is disposed, and the field is
                // nulled so repeated calls do nothing.
                _clipper.RemoveFromParent();
                _clipper.Dispose();
                _clipper = null;
            }
        }
    }
}
