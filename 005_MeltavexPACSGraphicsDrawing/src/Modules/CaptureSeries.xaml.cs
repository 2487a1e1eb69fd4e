using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules
{
    public partial class CaptureSeries : System.Windows.Window
    {
        #region fields
        private DrawingContainer3D _container;
        private DrawingContainer3D _containerCopy;
        private SimpleCrossPlaneModel _planeStart;
        private SimpleCrossPlaneModel _planeEnd;
        private float _rotatingExtent = 360;
        private string[] _axisList = new string[] { "Axial", "Coronal", "Sagittal" };
        private float _linearExtent;
        private Vector3 _oldAxis;
        private bool _cancelClick;
        private bool _cancelPreview;
        private readonly object _lockerCancel = new object();
        private bool _OKClick = false;
        private string _invalidTxt = "Invalid Input";
        private string _validTxt = Strings.Ready;
        private Regex _regex;
        private ObservableCollection<Tuple<Matrix, DateTime>> _rotations;
        private DispatcherTimer _dt;
        private Matrix _original;
        private DrawType _savedDrawTypes;
        private int _secondsRecorded;
        private Stopwatch _stopwatch = new Stopwatch();
        private float _degrees = 1;
        private float _linearSpacing = 1;
        private Matrix _startTransform = Matrix.Identity;
        private Vector3 _startAxis = Vector3.UnitZ;

        #endregion

        #region ctors
        public CaptureSeries(DrawingContainer3D container, IGraphicsProvider graphicsProvider)
        {
            // proper decimal seperators: https://stackoverflow.com/questions/12643009/regular-expression-for-floating-point-numbers
            var floatRegex = @"^[0-9]+(?:\.?[0-9]+)?$";
            _regex = new Regex(floatRegex);

            _container = container;

            // Assign drawing values
            _original = _container.Camera.ToParentTransform; //save the original transform

            _MouseOps = (_container.Camera as CameraModel).MouseOps;

            // Apply XAML bindings before attaching event handlers.
            InitializeComponent();

            _comboBoxAxis.ItemsSource = AxisList;

            if ((_container.FixedView & FixedView.GroupMprAny) != 0)
            {
                // gen the start/end planes of the slice capture
                AddStartEndModels(graphicsProvider);
                // load the modal with the right parameter
                tabControl.SelectedIndex = 0;
                _tabRotating.Visibility = Visibility.Hidden;
                _tabRecording.Visibility = Visibility.Hidden;
            }
            else
            {
                if (!Licensing.IsBeta)
                    _tabRecording.Visibility = Visibility.Hidden;

                //Put modal to default tab with relevant parameters
                if (_container.FixedView == FixedView.Endoscopic || _container.FixedView == FixedView.Panorama)
                {
                    _tabLinear.Visibility = Visibility.Hidden;
                    _tabRotating.Visibility = Visibility.Hidden;
                    tabControl.SelectedIndex = 2;
                }
                else
                {
                    _tabLinear.Visibility = Visibility.Hidden;
                    tabControl.SelectedIndex = 1;
                    _rotatingImage.Source = CombineImages(_container);
                }

                _startTransform = _container.Camera.ToParentTransform;
                _oldAxis = ((_container.Camera as CameraModel)._orbitalAxis);
            }

            _textBox_Description.Text = _container.CaptureDescription;

            _labelThickness.Content = _container.ViewSettings.Thickness.ToString();
            _container.MouseWheel += new System.Windows.Forms.MouseEventHandler(MouseWheel_UpdateThickness);

            _textBoxSpacing.Text = _container.ViewSettings.PlaneSpacing.ToString(); //default
            _containerCopy = _container.CloneForSeriesCapture();
            _containerCopy.ImageCaptured += _container.OnChildImageCaptured;

            _savedDrawTypes = _container.Scene.AnnotationSettings.DrawTypes;

            CheckIfValid();

            // Switch over the DataSource as the final step (otherwise, when the checkbox is marked accessing the User control content leads to crash due to variable properties not instantiated).
            this.DataContext = this;
            _dt = new DispatcherTimer();
            _dt.Interval = TimeSpan.FromSeconds(1);
            _dt.Tick += new EventHandler(dt_tick);
            _dt.Start();
        }

        void AddStartEndModels(IGraphicsProvider graphicsProvider)
        {
            var backExtent = _container.GetBackExtent();
            var frontExtent = _container.GetFrontExtent();
            var quarterLength = (frontExtent - backExtent).Length / 4;
            var backStartExtent = backExtent + Vector3.Normalize(frontExtent - backExtent) * quarterLength;
            var frontStartExtent = frontExtent + Vector3.Normalize(backExtent - frontExtent) * quarterLength;

            _planeStart = new SimpleCrossPlaneModel(backStartExtent, _container.Camera.CameraForward);
            _planeEnd = new SimpleCrossPlaneModel(frontStartExtent, _container.Camera.CameraForward);;
            var lineControlStart = new LineControl();
            var lineControlEnd = new LineControl();

            // Set the default color for the control to match the default green/red.
            lineControlStart.LineColor = System.Drawing.Color.Green;
            lineControlEnd.LineColor = System.Drawing.Color.Red;
            _planeStart.Color = PixelValue.FromArgb(lineControlStart.LineColor.ToArgb());
            _planeEnd.Color = PixelValue.FromArgb(lineControlEnd.LineColor.ToArgb());

            if ((_container.FixedView & FixedView.GroupMprAny) != 0)
            {
                _container.Scene.Children.Add(_planeStart);
                _container.Scene.Children.Add(_planeEnd);
                _container.Scene.ChangeSignal.Fire(_container, false);

                _planeStart.ChangeSignal.Fired += ContainerChangeSignal_Fired;
                _planeEnd.ChangeSignal.Fired += ContainerChangeSignal_Fired;
            }
        }

        System.Windows.Media.Imaging.BitmapImage CombineImages(DrawingContainer3D container)
        {
            BitmapImage bi3 = new BitmapImage();

            System.Drawing.Bitmap first;
            if (_checkBoxCurrentOrientation.IsChecked == false)
            {
                Set3DToOrigin();
            }

            first = container.RenderToBitmap(DrawType.Image);
            using (MemoryStream memory = new MemoryStream())
            {
                first.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                bi3.BeginInit();
                bi3.StreamSource = memory;
                bi3.CacheOption = BitmapCacheOption.OnLoad;
                bi3.EndInit();
            }
            first.MakeTransparent();
            System.Drawing.Bitmap second;

            switch (_comboBoxAxis.SelectedValue.ToString())
            {
                case "Sagittal":
                    second = Meltavex.PACS.Graphics.Drawing.Resources.Bitmaps.GetBitmap("sagittal.png");
                    break;

                case "Axial":
                    second = Meltavex.PACS.Graphics.Drawing.Resources.Bitmaps.GetBitmap("axial.png");
                    break;

                case "Coronal":
                    second = Meltavex.PACS.Graphics.Drawing.Resources.Bitmaps.GetBitmap("coronal.png");
                    break;

                default:
                    second = Meltavex.PACS.Graphics.Drawing.Resources.Bitmaps.GetBitmap("axial.png");
                    break;
            }

            using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(first))
            {
                gfx.DrawImage(first, 0, 0, first.Width, first.Height);
                gfx.DrawImage(first, 0, 0, first.Width, first.Height);
                gfx.DrawImage(first, 0, 0, first.Width, first.Height);
                gfx.DrawImage(first, 0, 0, first.Width, first.Height);
                gfx.DrawImage(second, 0, 0, first.Width, first.Height);
            }

            bi3 = new BitmapImage();
            // saves the image into a memory stream to convert it into a writeable form
            using (MemoryStream memory = new MemoryStream())
            {
                first.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                bi3.BeginInit();
                bi3.StreamSource = memory;
                bi3.CacheOption = BitmapCacheOption.OnLoad;
                bi3.EndInit();
            }
            container.Camera.ToParentTransform = _original;

            return bi3;
        }

        void Set3DToOrigin()
        {
            _container.Camera.ToParentTransform = CameraModel.GetInitialTransformation(_container.FixedView);
            _container.Camera.ToParentTransform *= Matrix.Translation(_container.BoundingBox.Center - _container.Camera.WorldCenter);
        }

        private void _comboBoxAxis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_container != null)
            {
                var bi3 = new BitmapImage();
                _rotatingImage.Source = CombineImages(_container);
            }
        }

        #endregion
        #region properties

        public float Degrees
        {
            get { return _degrees; }
        }
        public float Spacing
        {
            get { return _linearSpacing; }
        }
        public int LinearSteps
        {
            get { return (int)(_linearExtent / Spacing) + 1; }
        }
        public int RotatingSteps
        {
            get { return (int)(_rotatingExtent / Degrees); }
        }
        public float LinearExtent
        {
            get { return _linearExtent; }
        }
        public string[] AxisList
        {
            get { return _axisList; }
        }
        public string RotatingAxis
        {
            get { return _comboBoxAxis.SelectedItem.ToString(); }
        }

        private Plane EffectiveStartPlane
        {
            get { return GetPlaneInsideBox(_container.BoundingBox, _planeStart.WorldCrossPlane); }
        }

        private static ObservableCollection<Tuple<Matrix, DateTime>> _MouseOps;
        public ObservableCollection<Tuple<Matrix, DateTime>> MouseOps { get { return _MouseOps; } set { _MouseOps = value; } }

        private Plane EffectiveEndPlane
        {
            get { return GetPlaneInsideBox(_container.BoundingBox, _planeEnd.WorldCrossPlane); }
        }
        #endregion
        #region Event handlers
        private void ContainerChangeSignal_Fired(object sender, ChangeSignalArgs e)
        {
            if (_tabLinear.IsSelected)
            {
                RefreshLinearView();
                _textBoxSpacing.Focus();
            }

            CalculateChanges();
        }

        //handles mouse wheel change
        void MouseWheel_UpdateThickness(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _labelThickness.Content = string.Format("{0:0.00}", _container.ViewSettings.Thickness);
        }
        void dt_tick(object sender, EventArgs e)
        {
            if (_stopwatch.IsRunning)
            {
                TimeSpan ts = _stopwatch.Elapsed;
                string elapsedTime = string.Format("Elapsed Time: {0:00}", _stopwatch.ElapsedMilliseconds / 1000);
                label_SecondsElapsed.Content = elapsedTime;
            }
        }
        #endregion
        #region linear Change handlers
        public void RefreshLinearView()
        {
            var startPlane = EffectiveStartPlane;
            var endPlane = EffectiveEndPlane;
            var startCoordinate = Plane.DotCoordinate(_container.Camera.ImagePlane, startPlane.PointClosestToOrigin);
            _container.Camera.ToParentTransform = Matrix.Translation(Vector3.UnitZ * (-startCoordinate)) * _container.Camera.ToParentTransform;

            var sign = (Plane.DotCoordinate(startPlane, endPlane.PointClosestToOrigin) > 0) ? 1 : -1;
            _container.Camera.ToParentTransform = Matrix.Translation(Vector3.UnitZ * (sign * Spacing)) * _container.Camera.ToParentTransform;

            ForcePreviewClip(Matrix.Translation(Vector3.UnitZ * (sign * Spacing)) * _container.Camera.ToParentTransform);
        }

        static Plane GetPlaneInsideBox(BoundingBox box, Plane p)
        {
            if (BoundingBox.Intersects(box, p) == PlaneIntersectionType.Intersecting)
            {
                return p;
            }
            else
            {
                return new Plane(Util.MinElement(box.GetCorners(), c => Math.Abs(Plane.DotCoordinate(p, c))), p.Normal);
            }
        }
        #endregion
        #region Update
        bool CheckIfValid()
        {
            double result = -1;
            bool isValid = false;

            if (_tabLinear.IsSelected)
            {
                if (double.TryParse(_textBoxSpacing.Text, out result) && (result > 0) &&
                    double.TryParse(_textBoxLinearOutput.Text, out result) && (result > 0))
                {
                    isValid = true;
                }
            }
            else if (_tabRotating.IsSelected)
            {
                if (double.TryParse(_textBoxRotatingOutput.Text, out result) && (result > 0) &&
                    double.TryParse(_textBoxDegrees.Text, out result))
                {
                    isValid = true;
                }
            }
            else
            {
                if (double.TryParse(_textBox_framesPerSecond.Text, out result) && (result > 0) &&
                    double.TryParse(_textBox_freehandTotalImages.Text, out result))
                {
                    isValid = true;
                }
            }

            if (isValid == true)
            {
                status_label.Content = _validTxt;
                btnPreview.IsEnabled = true;
                btnOkay.IsEnabled = true;
            }
            else
            {
                status_label.Content = _invalidTxt;
                btnOkay.IsEnabled = false;
                btnPreview.IsEnabled = false;
            }

            return isValid;
        }

        float GetFloat(string s, float defaultval)
        {
            float val;
            if (float.TryParse(s, out val))
            {
                return val;
            }
            else
            {
                return defaultval;
            }
        }

        void PlaneSpacingTextBox_TextChanged(object sender, EventArgs e)
        {
            CheckIfValid();
        }

        private void RenderLoop(bool isSaving)
        {
            Action<int> nextSave;
            CameraModel startCam = _container.Camera as CameraModel;
            startCam.Parent = _container.Scene;
            string descriptionNew = _textBox_Description.Text;

            /////start of background worker stuff to handle progress bar////
            var worker = new System.ComponentModel.BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            worker.ProgressChanged += delegate(object s, System.ComponentModel.ProgressChangedEventArgs e)
            {
                status_ProgressBar.Value = e.ProgressPercentage;
            };

            worker.RunWorkerCompleted += delegate(object s, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                //added this here to stop it from crashing on preview
                btnStartFreehand.IsEnabled = true;
                // after progress bar finishes set back to normal values
                EnableFromPreview();
                ResetAnnotationSettings();
                status_ProgressBar.Value = 0;
                ForcePreviewClip(this._original);

                _container.Scene.ChangeSignal.Fire(_container, false);
            };
            /////end of background worker stuff to handle progress bar////////
            _containerCopy.Camera = startCam;
            _containerCopy.Size = _container.Size;
            _containerCopy.Visible = false;//try false
            int steps = 0;

            if (_tabLinear.IsSelected)
            {
                var startPlane = EffectiveStartPlane;
                var endPlane = EffectiveEndPlane;
                var startCoordinate = Plane.DotCoordinate(startCam.ImagePlane, startPlane.PointClosestToOrigin);
                startCam.ToParentTransform = Matrix.Translation(Vector3.UnitZ * (-startCoordinate)) * startCam.ToParentTransform;

                var endCoordinate = Plane.DotCoordinate(startPlane, endPlane.PointClosestToOrigin);
                var sign = (endCoordinate > 0) ? 1 : -1;
                var toSleep = 20;
                nextSave = (int a) => {        
                    // if only saving, we are using cloned container for a faster image capture so avoid sleep and do not force preview
                    if (isSaving)
                    {
                        startCam.ToParentTransform = Matrix.Translation(Vector3.UnitZ * (sign * Spacing)) * startCam.ToParentTransform;
                    }
                    else
                    {
                        ForcePreviewClipAndSleep(Matrix.Translation(Vector3.UnitZ * (sign * Spacing)) * startCam.ToParentTransform, toSleep);
                    }
                };
                steps = LinearSteps;
            }
            else if (_tabRotating.IsSelected)
            {
                var increment = GetRotationIncrement(startCam);

                nextSave = (int a) => {
                    startCam.ToParentTransform = increment * startCam.ToParentTransform;
                    // if only saving, we are using cloned container for a faster image capture so avoid sleep and do not force preview
                    if (!isSaving)
                    {
                        ForcePreviewClipAndSleep(startCam.ToParentTransform, 15);
                    }
                };
                steps = RotatingSteps;
            }
            else //freehand
            {
                int fps = int.Parse(_textBox_framesPerSecond.Text);
                Stopwatch timer = new Stopwatch();//we create a stopwatch to do some timing;
                //get a list of the transforms of the recorded mouse ops
                _rotations = getRotations(_container.Camera as CameraModel, fps);
                //get the number of images to save from the newly recorded transform operations
                if (_rotations.Count > 0)
                {
                    steps = _rotations.Count;
                    startCam.ToParentTransform = _startTransform;//start at our initial position
                    var toSleep = 0;//no sleep time to change frame rate for faster recordings

                    nextSave = (int i) => {
                        //apply the next transform to the app camera
                        startCam.ToParentTransform = _rotations[i].Item1;
                        _container.Camera.ToParentTransform = _rotations[i].Item1;//also to the preview
                        // don't preview if we are only saving - better performance
                        if (!isSaving)
                        {
                            timer.Restart();
                            toSleep = (int)Math.Max(0, (1000d / fps) - timer.Elapsed.TotalMilliseconds);
                            ForcePreviewClipAndSleep(_rotations[i].Item1, toSleep > 0 ? toSleep : 0);
                        }
                    };
                }
                else
                {
                    nextSave = (int a) => { };
                }
            }

            var shouldAddNewSeries = true;
            var showAnnotations = false;
            if (_checkBox_ShowAnnotations.IsChecked == true)
            {
                showAnnotations = true;
            }
            //actual loop through iterations
            worker.DoWork += (object s, System.ComponentModel.DoWorkEventArgs e) =>
            {
                for (int i = 0; i < steps; ++i)
                {

                    // If the cancellation has been attempted and the user hasn't reset the flag yet, then stop the render loop.
                    if (_cancelClick || (!isSaving && _cancelPreview)) { _cancelPreview = false; break; }

                    if (isSaving) {
                        SaveSlice(shouldAddNewSeries, showAnnotations, descriptionNew);
                    }
                    nextSave(i);
                    //progress bar
                    worker.ReportProgress(Math.Min(100, (100 * i) / steps));

                    shouldAddNewSeries = false;
                }

                System.Windows.Forms.Application.OpenForms[0].Invoke(new Action(() =>
                {
                    if (isSaving) {
                        if (!_cancelClick) { status_label.Content = "Save Succeeded"; }
                        else { status_label.Content = "Save Cancelled"; }

                        _container.Camera.ToParentTransform = this._original;// ResetRView
                        Close();
                    }
                }));

            };
            worker.RunWorkerAsync(); //async thread for progressbar
        }

        private void SaveSlice(bool shouldAddNewSeries, bool showAnnotations, String captureDescription = "")
        {
            var oldDraw = _containerCopy.Scene.AnnotationSettings.DrawTypes;
            if (showAnnotations)
            {
                _container.Scene.AnnotationSettings.DrawTypes = DrawType.Image | DrawType.Annotation;
            }
            else
            {
                _container.Scene.AnnotationSettings.DrawTypes = DrawType.Image;
            }

            Form sender = System.Windows.Forms.Application.OpenForms[0];

            if (sender.InvokeRequired)
            {
                sender.Invoke(new Action(() => { _container.CaptureSingleImage(true, shouldAddNewSeries, captureDescription); }));
            }
            else
            {
                _container.CaptureSingleImage(true, shouldAddNewSeries, captureDescription);
            }

            //restore the settings for preview
            _container.Scene.AnnotationSettings.DrawTypes = oldDraw;
        }

        private void ContainerRefresh()
        {
            _container.SurfaceChanged = true; //added this to make sure it draws - hard to tell if necessary
            Form sender = System.Windows.Forms.Application.OpenForms[0];
            if (sender.InvokeRequired)
            {
                sender.Invoke(new Action(() => { _container.Refresh(); }));
            }
            else
            {
                _container.Refresh();
            }
        }

        private void ForcePreviewClip(Matrix matrix)
        {
            (_container.Camera as CameraModel).ToParentTransform = matrix;
            ContainerRefresh();
        }

        private void ForcePreviewClipAndSleep(Matrix matrix, int sleepTime)
        {
            (_container.Camera as CameraModel).ToParentTransform = matrix;
            ContainerRefresh();
            Thread.Sleep(sleepTime);
        }

        Matrix GetRotationIncrement(CameraModel startCam)
        {
            var arc = (float)(Degrees * Math.PI / 180);

            var increment = Matrix.Identity;
            switch (RotatingAxis)
            {
                case "Axial":
                    if (_checkBoxCurrentOrientation.IsChecked == true)
                    {
                        increment = Matrix.RotationYawPitchRoll(arc, 0, 0);
                    }
                    else
                    {
                        increment = Matrix.RotationAxis(Vector3.TransformNormalWithInverse(Vector3.UnitZ, startCam.ToWorldTransform), arc);
                    }
                    break;
                case "Coronal":
                    if (_checkBoxCurrentOrientation.IsChecked == true)
                    {
                        increment = Matrix.RotationYawPitchRoll(0, 0, arc);
                    }
                    else
                    {
                        increment = Matrix.RotationAxis(Vector3.TransformNormalWithInverse(Vector3.UnitY, startCam.ToWorldTransform), arc);
                    }
                    break;
                case "Sagittal":
                    if (_checkBoxCurrentOrientation.IsChecked == true)
                    {
                        increment = Matrix.RotationYawPitchRoll(0, -arc, 0);
                    }
                    else
                    {
                        increment = Matrix.RotationAxis(Vector3.TransformNormalWithInverse(Vector3.UnitX, startCam.ToWorldTransform), arc);
                    }
                    break;
                default:
                    break;
            }
            return increment;
        }
        #endregion
        #region Close stuff
        private void btnOkay_Click(object sender, EventArgs e)
        {
            // Only proceed if there are any mouse movements.
            var mouseOps = _MouseOps;
            if (tabControl.SelectedIndex == 2)
            {
                if (mouseOps == null || mouseOps.Count == 0 ) return;
            }

            btnOkay.IsEnabled = false;
            btnPreview.IsEnabled = false;
            status_label.Content = Strings.Save + "...";
            status_ProgressBar.Visibility = Visibility.Visible;

            _OKClick = true;
            _cancelClick = false;

            try
            {
                // Move to back again
                RenderLoop(true);
            }
            catch(Exception)
            {
                _cancelClick = true;
            }
        }
        private void ResetRecording()
        {
            btnStartFreehand.IsEnabled = true;
            _container.MouseOps.Clear();
            _MouseOps.Clear();
            _textBox_freehandTotalImages.Text = _MouseOps.Count.ToString();
        }

        private ObservableCollection<Tuple<Matrix, DateTime>> getRotations(CameraModel cam, int fps)
        {
            ObservableCollection<Tuple<Matrix, DateTime>> frames = new ObservableCollection<Tuple<Matrix, DateTime>>();

            DateTime start = _MouseOps.First().Item2;
            DateTime last = _MouseOps.Last().Item2;
            TimeSpan difference = last - start;
            double totalSeconds = difference.TotalSeconds;
            int totalFrames = (int)Math.Ceiling(totalSeconds * fps);

            TimeSpan frameTime = TimeSpan.FromSeconds(1.0 / fps);
            DateTime frameOverLapping = start;

            int i = 0;
            frames.Add(cam.MouseOps[i]);
            //replicate the recording to match the params
            for (; frameOverLapping <= last; frameOverLapping += frameTime)
            {
                while (i < cam.MouseOps.Count - 1 && frameOverLapping > cam.MouseOps[i].Item2)
                    i++;

                if (checkBox_IgnoreSilence.IsChecked == true)
                {
                    if (!Matrix.Equals(frames.ElementAt(frames.Count - 1).Item1, cam.MouseOps[i].Item1))
                    {
                        frames.Add(cam.MouseOps[i]);
                    }
                }
                else
                {
                    frames.Add(cam.MouseOps[i]);
                }
            }
            return frames;
        }

        public void CalculateChanges()
        {
            if (_tabLinear.IsSelected)
            {
                CalculateLinearChanges();
            }
            else if (_tabRotating.IsSelected)
            {
                CalculateRotatingChanges();
            }
            else
            { CalculateFreehandChanges(); }
        }
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            // Only proceed if there are any mouse movements.
            var mouseOps = _MouseOps;
            if (tabControl.SelectedIndex == 2)
            {
                if (mouseOps == null || mouseOps.Count == 0) return;
            }

            if (btnPreview.Content.ToString() == Strings.Preview)
            {
                DisableForPreview();
                ConfigureAnnotationSettings();
                var rect = new Rectangle();
                rect.Width = 15;
                rect.Height = 15;
                btnPreview.Content = rect;
                rect.Fill = new SolidColorBrush(Colors.Black);
            }
            else
            {
                // If the user clicks again, cancel the preview.
                _cancelPreview = true;
                return;
            }

            try
            {
                _original = _container.Camera.ToParentTransform;
                RenderLoop(false);
            }
            catch (Exception)
            {
            }
        }

        private void DisableForPreview()
        {
            tabControl.IsEnabled = false;
            btnOkay.IsEnabled = false;
            status_ProgressBar.Visibility = Visibility.Visible;
            status_label.Content = Strings.Preview + "...";
        }

        private void ConfigureAnnotationSettings()
        {
            _savedDrawTypes = _container.Scene.AnnotationSettings.DrawTypes;
            _container.Scene.AnnotationSettings.DrawTypes = (_checkBox_ShowAnnotations.IsChecked == true) ? DrawType.Image | DrawType.Annotation : DrawType.Image;
        }

        private void EnableFromPreview()
        {
            btnPreview.Content = Strings.Preview;
            btnOkay.IsEnabled = true;

            tabControl.IsEnabled = true;
            status_ProgressBar.Visibility = Visibility.Hidden;
            status_label.Content = Strings.Ready;
        }

        private void ResetAnnotationSettings()
        {
            _container.Scene.AnnotationSettings.DrawTypes = _savedDrawTypes;
        }

        //reset to beginning
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _container.Camera.ToParentTransform = this._original;
            _cancelClick = true;
            if (tabControl.SelectedIndex == 2)
            {
                OnButtonStopFreehand_Click(sender, EventArgs.Empty);
            }
            if (_OKClick == false)
            {
                this.Close();
            }
        }

        bool TryGetRotatingSteps(out int rotatingSteps, String toConvert)
        {
            rotatingSteps = 1;
            float degrees = 1;
            if (TryGetDegrees(toConvert, out degrees))
            {
                rotatingSteps = (int)(_rotatingExtent / degrees);
                return true;
            }
            else
            {
                return false;
            }
        }

        bool TryGetFreehandSteps(out int freehandSteps, String toConvert)
        {
            freehandSteps = 1;

            int fps;
            if (!int.TryParse(_textBox_framesPerSecond.Text, out fps) || fps <= 0)
            {
                return false;
            }

            CameraModel cam = _container.Camera as CameraModel;
            _rotations = getRotations(cam, fps);

            if ((_rotations != null) && (_rotations.Count > 0) && int.TryParse(toConvert, out freehandSteps))
            {
                DateTime start = _rotations.First().Item2;
                DateTime last = _rotations.Last().Item2;
                TimeSpan difference = last - start;

                if (_textBox_freehandTotalImages.IsFocused)
                {
                    freehandSteps = (int)Math.Floor(freehandSteps / difference.TotalSeconds);
                    if (freehandSteps == 0)
                    {
                        freehandSteps = freehandSteps + 1;
                    }
                }
                else
                {
                    freehandSteps = _rotations.Count;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        bool TryGetDegrees(string degreeText, out float degrees)
        {
            var minRotation = .5f;
            var maxRotation = _rotatingExtent;

            degrees = 1;
            if (!string.IsNullOrEmpty(degreeText) && _regex.IsMatch(degreeText) && float.TryParse(degreeText, out degrees) && (degrees >= minRotation) && (degrees < maxRotation))
            {
                _degrees = degrees;
                return true;
            }
            return false;
        }
        protected override void OnClosed(EventArgs e)
        {
            _cancelClick = true;

            Cleanup();

            base.OnClosed(e);
        }

        private void Cleanup()
        {
            if (_containerCopy != null)
            {
                _container.MouseWheel -= new System.Windows.Forms.MouseEventHandler(MouseWheel_UpdateThickness);
                _containerCopy.ImageCaptured -= _container.OnChildImageCaptured;
                _dt.Tick -= new EventHandler(dt_tick);
                _dt.Stop();
                _containerCopy.Dispose();
            }

            if (_planeStart != null && _planeStart.ChangeSignal != null)
            {
                _planeStart.RemoveFromParent();
                _planeStart.ChangeSignal.Fired -= ContainerChangeSignal_Fired;
                _planeStart.Dispose();
            }
            if (_planeEnd != null && _planeEnd.ChangeSignal != null)
            {
                _planeEnd.RemoveFromParent();
                _planeEnd.ChangeSignal.Fired -= ContainerChangeSignal_Fired;
                _planeEnd.Dispose();
            }
            if (_container != null && _container.Camera != null && _container.Camera.ChangeSignal != null)
            {
                _container.Camera.ChangeSignal.Fired -= ContainerChangeSignal_Fired;
            }

            _container.Scene.ChangeSignal.Fire(_container, false);
        }

        private void StartFreehand_Click(object sender, RoutedEventArgs e)
        {
            DisableForRecording();

            _stopwatch.Restart();
            _container.ShouldSaveMouseOperation = true; //just recording

            _container.ShowFlashingCaptureAnimation();

            _startTransform = _container.Camera.ToParentTransform;
            _startAxis = ((_container.Camera as CameraModel)._orbitalAxis);
            (_container.Camera as CameraModel).CaptureMouseEvents = true;
        }

        private void DisableForRecording()
        {
            // Reset the recorded stuff.
            ResetRecording();

            btnOkay.IsEnabled = false;
            btnPreview.IsEnabled = false;
            btnStartFreehand.IsEnabled = false;
            btnStopFreehand.IsEnabled = true;
        }

        private void EnableFromRecording()
        {
            btnOkay.IsEnabled = true;
            btnPreview.IsEnabled = true;
            btnStopFreehand.IsEnabled = false;
            btnStartFreehand.IsEnabled = true;
        }

        private void OnButtonStopFreehand_Click(object sender, EventArgs e)
        {
            _stopwatch.Stop();
            // Seconds recorded...
            _secondsRecorded = (int)_stopwatch.ElapsedMilliseconds / 1000;

            EnableFromRecording();

            _container.ShouldSaveMouseOperation = false;

            _container.StopFlashingCaptureAnimation();

            // Force preveiw clip so its not snapping back.
            var transform = _container.Camera;
            ForcePreviewClip(this._original);

            _textBox_freehandTotalImages.IsEnabled = true;
            (_container.Camera as CameraModel).CaptureMouseEvents = false;
            CalculateFreehandChanges();
        }

        private void OnTabControl_Deselected(object sender, TabControlEventArgs e)
        {
            if (e.TabPageIndex == 2)
            {
                OnButtonStopFreehand_Click(sender, EventArgs.Empty);
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void _checkBoxCurrentOrientation_Checked(object sender, RoutedEventArgs e)
        {
            _original = _container.Camera.ToParentTransform; //save the original transform
            (_container.Camera as CameraModel)._orbitalAxis = _startAxis;
            _rotatingImage.Source = CombineImages(_container); //refresh image
            _container.Camera.ToParentTransform = this._original;
        }

        private void _checkBoxCurrentOrientation_Unchecked(object sender, RoutedEventArgs e)
        {
            _original = _container.Camera.ToParentTransform; //save the original transform
            Set3DToOrigin();
            _rotatingImage.Source = CombineImages(_container); //refresh image
            _container.Camera.ToParentTransform = this._original;
        }

        private void _textBoxRotatingOutput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_textBoxRotatingOutput.IsFocused)
            {
                CheckIfValid();
            }
        }

        #endregion

        #region Change handling

        // The object code calculate on selection etc
        //changeling the labels
        //Checks which calcs to change
        private void CalculateRotatingChanges()
        {
            int steps = 1;
            var inputText = _textBoxRotatingOutput.IsFocused ? _textBoxRotatingOutput.Text : _textBoxDegrees.Text;
            if (!string.IsNullOrEmpty(inputText))
            {
                if (TryGetRotatingSteps(out steps, inputText))
                {
                    if (_textBoxRotatingOutput.IsFocused)
                    {
                        _textBoxDegrees.Text = steps.ToString();
                    }
                    else
                    {
                        _textBoxRotatingOutput.Text = steps.ToString();
                    }
                }
                TryGetRotatingSteps(out steps, _textBoxDegrees.Text);
            }
            CheckIfValid();
        }

        private void CalculateLinearChanges()
        {
            Vector3 startPointPlane = EffectiveStartPlane.PointClosestToOrigin;
            _linearExtent = Math.Abs(Plane.DotCoordinate(EffectiveEndPlane, startPointPlane));
            double result = 0;

            if (_textBoxLinearOutput.IsFocused)
            {
                if (double.TryParse(_textBoxLinearOutput.Text, out result))
                {
                    _textBoxSpacing.Text = string.Format("{0:0.00}", (_linearExtent / result)).ToString();
                }
            }
            else if (double.TryParse(_textBoxSpacing.Text, out result))
            {
                result = (int)(_linearExtent / result) + 1;
                if (result > 0)
                {
                    _textBoxLinearOutput.Text = string.Format("{0:00}", (result)).ToString();
                }
            }
            if (CheckIfValid())
            {
                _linearSpacing = float.Parse(_textBoxSpacing.Text);
            }
        }

        private void CalculateFreehandChanges()
        {
            if (_MouseOps != null && _MouseOps.Count > 0)
            {
                int steps = 1;
                var inputText = _textBox_freehandTotalImages.IsFocused ? _textBox_freehandTotalImages.Text : _textBox_framesPerSecond.Text;
                if (!string.IsNullOrEmpty(inputText))
                {
                    if (TryGetFreehandSteps(out steps, inputText))
                    {
                        if (_textBox_freehandTotalImages.IsFocused )
                        {
                            _textBox_framesPerSecond.Text = steps.ToString();
                        }
                        else
                        {
                            _textBox_freehandTotalImages.Text = steps.ToString();
                        }
                    }
                    TryGetFreehandSteps(out steps, _textBox_framesPerSecond.Text);
                }
                CheckIfValid();
            }
        }

       //makes sure that they can only use textbox given they entered a valid input
        private void LinearTextChanged(object sender, System.Windows.Input.KeyEventArgs e)
        {
            CalculateLinearChanges();
        }

        private void Rotating_TextChanged(object sender, System.Windows.Input.KeyEventArgs e)
        {
            CalculateRotatingChanges();
        }
         //if freehand and you enter a valid input calculate the change
        private void Freehand_TextChanged(object sender, System.Windows.Input.KeyEventArgs e)
        {
            CalculateFreehandChanges();
        }
        private void CalculateRecorded(object sender, TextChangedEventArgs e)
        {
            CalculateFreehandChanges();
        }
        #endregion

        private void checkBox_IgnoreSilence_Checked(object sender, RoutedEventArgs e)
        {
            if (checkBox_IgnoreSilence.IsFocused)
            {
                CalculateFreehandChanges();
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the user resets the mouseOps, then we need to deactivate the preview/buttonOkay buttons
            // since we have no actions to save.
            if (_tabRecording.IsSelected && _MouseOps != null && _MouseOps.Count > 0)
            {
                btnPreview.IsEnabled = false;
                btnOkay.IsEnabled = false;
            }
            CheckIfValid();
        }
    }
}
