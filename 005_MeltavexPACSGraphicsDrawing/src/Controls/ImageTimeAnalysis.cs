/*
 * Fits a curve to each voxel's intensity over time inside a user-placed sphere and shows the first
 * fitted value as a colour-coded 3D overlay. The create-region button adds the sphere, and Run
 * will not start without it. Run groups the scene's images into series, allocates a write-locked
 * result texture per series and hands these work items to a BackgroundWorker. The worker walks the
 * sphere's voxels, fits each one and writes a colour into the result. On completion the source
 * images are unlocked and each result is either disposed or added to the scene; closing the window
 * removes the overlay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public partial class ImageTimeAnalysis : ToolWindow
    {
        private SceneModel _scene;
        private BackgroundWorker _worker = null;
        /// <summary>
        /// Rebuilt on every run and read by Run, the worker thread and the completion handler.
        /// </summary>
        private List<ToftsWorkItem> _workItems;
        /// <summary>
        /// Overlay added by DisplayResult; it is removed before a new run and when the window
        /// closes.
        /// </summary>
        private Image3DModel _resultIM = null;
        /// <summary>
        /// Set by the create-region button and cleared by DisplayResult, so each completed run
        /// needs a new region before Run will start again.
        /// </summary>
        private Sphere_DCEMRI _sphereModel = null;
        private DrawingContainer3D _dc3d;
        private string _resultGUIDStr = string.Empty;
        // static variable
        private static float _Min;
        /// <summary>
        /// Together with _Min, a static range shared by every open instance; each constructor
        /// resets it to empty and DoToftsAnalysis widens it with each fitted value.
        /// </summary>
        private static float _Max;
        /// <summary>
        /// Divisor applied to both the voxel's intensity course and the baseline S0, so the fit
        /// sees both in the same scaled units.
        /// </summary>
        private double HackScale = 192;

        /// <summary>
        /// Setting the scene also enables Run only when the scene is non-null.
        /// </summary>
        public SceneModel Scene
        {
            get { return _scene; }
            set
            {
                _scene = value;
                buttonRun.Enabled = _scene != null;
            }
        }

        /// <summary>
        /// Reads dc3d.Scene directly, so the container must not be null.
        /// </summary>
        public ImageTimeAnalysis(DrawingContainer3D dc3d)
        {
            InitializeComponent();
            FormClosed += OnClosed_Cleanup;

            _Min = float.MaxValue;
            _Max = float.MinValue;

            _dc3d = dc3d;
            _scene = dc3d.Scene;
            _resultGUIDStr = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Overwrites the designer's initial values with CurveFitting's static ones; TE, TR and
        /// alpha are shown read-only.
        /// </summary>
        private void ImageTimeAnalysis_Load(object sender, EventArgs e)
        {
            numeric_R10.Value = (decimal)CurveFitting.R10;
            numeric_r1.Value = (decimal)CurveFitting.r1;
            numeric_a1.Value = (decimal)CurveFitting.a_1;
            numeric_a2.Value = (decimal)CurveFitting.a_2;
            numeric_m1.Value = (decimal)CurveFitting.m_1;
            numeric_m2.Value = (decimal)CurveFitting.m_2;
            numeric_D1.Value = (decimal)CurveFitting.D;

            textBox_TE.Text = CurveFitting.TE.ToString();
            textBox_TR.Text = CurveFitting.TR.ToString();
            textBox_alpha.Text = CurveFitting.alpha.ToString();
        }

        private void OnRunButton_Click(object sender, EventArgs e)
        {
            if (_sphereModel == null)
            {
                MessageBox.Show(this, "Please specify a region of interest");
                return;
            }

            // A previous overlay is removed first; if removal throws, the run is dropped without a
            // message and Run stays enabled.
            if (_resultIM != null)
            {
                try
                {
                    _resultIM.RemoveFromParent();
                    _resultIM = null;
                }
                catch (Exception)
                {
                    return;
                }
            }

            // Stays disabled until ResetUI in the completion handler, so a second worker cannot
            // start over the same shared fields.
            buttonRun.Enabled = false;

            textBox_TE.Text = CurveFitting.TE.ToString();
            textBox_TR.Text = CurveFitting.TR.ToString();
            textBox_alpha.Text = CurveFitting.alpha.ToString();

            // Collect series info here
            Dictionary<Vector3i, List<Image3DModel>> imageDict = new Dictionary<Vector3i, List<Image3DModel>>();
            // Images whose pixel regions share the same origin corner form one series. Each image
            // is read-locked here and unlocked only in the completion handler.
            foreach (Image3DModel im in Scene.GetAllDecendantsOfType<Image3DModel>())
            {
                Vector3i wp = new Vector3i(im.PixelRegion.X1, im.PixelRegion.Y1, im.PixelRegion.Z1);

                if (!imageDict.ContainsKey(wp))
                {
                    imageDict.Add(wp, new List<Image3DModel>());
                }

                imageDict[wp].Add(im);
                im.LockForReading();
            }

            // Create work items
            _workItems = new List<ToftsWorkItem>();
            foreach (var imagesInSeries in imageDict.Values)
            {
                // Sorting by trigger time puts the earliest image at index 0, which the analysis
                // uses as the baseline, while indices 1..n-1 form the time course.
                imagesInSeries.Sort((a, b) => a.PixelRegion.PixelInfo.TriggerTime.CompareTo(b.PixelRegion.PixelInfo.TriggerTime));
                ToftsWorkItem twi = new ToftsWorkItem();
                twi.a1 = (float)numeric_a1.Value;
                twi.a2 = (float)numeric_a2.Value;
                twi.D = (float)numeric_D1.Value;
                twi.m1 = (float)numeric_m1.Value;
                twi.m2 = (float)numeric_m2.Value;
                twi.r1 = (float)numeric_r1.Value;
                twi.R10 = (float)numeric_R10.Value;
                twi.Images = imagesInSeries;

                // The result texture takes its region and presentation id from the first image in
                // the series.
                CreateResultTexture(twi, imagesInSeries[0].PixelRegion);
                _workItems.Add(twi);
            }

            // Run background task
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.ProgressChanged += new ProgressChangedEventHandler(_worker_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            // DoWork casts the argument back and returns at once if it is null or empty.
            _worker.RunWorkerAsync((IEnumerable<ToftsWorkItem>)_workItems);
        }

        /// <summary>
        /// During a run this only requests cancellation, which the worker checks before each voxel,
        /// and cleanup happens on completion; with no run it closes the window.
        /// </summary>
        private void OnCancelButton_Click(object sender, EventArgs e)
        {
            if (_worker != null)
            {
                _worker.CancelAsync();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Each click adds a new sphere with an identity transform, and only the most recent one is
        /// used by Run.
        /// </summary>
        private void _btnCreateRegion_Click(object sender, EventArgs e)
        {
            _sphereModel = new Sphere_DCEMRI()
            {
                ToParentTransform = Matrix.Identity,
            };

            _scene.Children.Add(_sphereModel);
        }

        private void _btnFuseResult_Click(object sender, EventArgs e)
        {

        }

        #region Background task control


        /// <summary>
        /// In WinForms BackgroundWorker raises this on the UI thread, so the bar can be set
        /// directly.
        /// </summary>
        private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Source images are unlocked in every outcome. Only cancellation disposes the textures;
        /// any other outcome, including an exception in DoWork, displays them.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            foreach (ToftsWorkItem twi in _workItems)
            {
                foreach (var im in twi.Images)
                {
                    im.UnlockForReading();
                }

                if (e.Cancelled)
                {
                    twi.Texture.Dispose();
                }
                else
                {
                    DisplayResult(twi);
                }
            }
            _worker = null;
            ResetUI();
        }

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            IEnumerable<ToftsWorkItem> twiList = e.Argument as IEnumerable<ToftsWorkItem>;
            if (twiList == null || twiList.Count() < 1)
            {
                return;
            }

            // First work estimate from the summed extents divided by three; e.g. one 256x256x30
            // region gives 86*86*11 = 81356.
            int pixelCountW = 0;
            int pixelCountH = 0;
            int pixelCountD = 0;
            long pixelCountTotal = 0;
            foreach (var twi in twiList)
            {
                var pr = twi.Result.PixelRegion;
                pixelCountW += pr.Width;
                pixelCountH += pr.Height;
                pixelCountD += pr.Depth;
            }
            pixelCountTotal += (pixelCountW / 3 + 1) * (pixelCountH / 3 + 1) * (pixelCountD / 3 + 1);

            long pixelProcessed = 0;
            int lastProgress = 0;
            worker.ReportProgress(0);

            double[] time = GetTimeSequence();

            if (_sphereModel != null)
            {
                foreach (var twi in twiList)
                {
                    // The region comes from the current series and first trigger time, so each
                    // item walks the same voxels; voxels outside an item's result region are
                    // skipped later.
                    var pixelView = _sphereModel.GetRegion(_scene.CurrentSeriesID, _scene.TriggerTimes[0]);
                    // Replaces the estimate with the sphere volume 4/3·pi·r³; e.g. radius 10 gives
                    // 4188, so 1% is reached after 42 voxels. pixelProcessed is not reset between
                    // items, and Math.Min caps the percentage at 100.
                    pixelCountTotal = (long)(4 * Math.PI * _sphereModel.Radius * _sphereModel.Radius * _sphereModel.Radius / 3);

                    foreach (Vector3i p in pixelView)
                    {
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        pixelProcessed++;

                        int progress = (int)Math.Min(100, 100 * pixelProcessed / pixelCountTotal);
                        // Reports only when the whole percentage rises, which limits cross-thread
                        // calls to about 100.
                        if (progress > lastProgress)
                        {
                            worker.ReportProgress(progress);
                            lastProgress = progress;
                        }

                        DoToftsAnalysis(twi, p, time);
                    }
                }
            }
        }

        #endregion

        #region Result rendering

        /// <summary>
        /// Removes the region sphere and unlocks the texture for reading. The texture is then
        /// wrapped in a model with the first image's transform under that image's parent. With
        /// several items, _resultIM ends up holding the last one.
        /// </summary>
        private void DisplayResult(ToftsWorkItem item)
        {
            if (_sphereModel != null)
            {
                _sphereModel.RemoveFromParent();
                _sphereModel = null;
            }

            item.Texture.UnlockAll();
            _resultIM = new Image3DModel(item.Texture);
            _resultIM.ToParentTransform = item.Images[0].ToParentTransform;
            item.Images[0].Parent.Children.Add(_resultIM);
            _resultIM.ChangeSignal.Fire(null, false);
        }

        private void ResetUI()
        {
            buttonRun.Enabled = true;
            progressBar1.Value = 0;
        }

        /// <summary>
        /// Fires the scene's change signal only when an overlay was actually removed.
        /// </summary>
        private void OnClosed_Cleanup(object sender, FormClosedEventArgs e)
        {
            if (_resultIM != null)
            {
                _resultIM.RemoveFromParent();
                _resultIM = null;
                Scene.ChangeSignal.Fire(null, false);
            }
        }

        #endregion

        #region Analysis routines

        /// <summary>
        /// Centres the red channel at 0.5 and scales it by 65535; e.g. R = 0.75 gives 16383.75, and
        /// R = 0.5 gives 0.
        /// </summary>
        private double ShiftValue(PixelValue v)
        {
            return (v.R - 0.5) * 65535;
        }

        private void DoToftsAnalysis(ToftsWorkItem item, Vector3i pixPos, double[] t)
        {
            // Different series can have different regions, so a sphere voxel may fall outside this
            // one.
            if (!item.Result.PixelRegion.Contains(pixPos))
            {
                return;
            }

            double[] Ct;
            PixelValue v;
            Ct = GetPixelTimeCourse(item, pixPos);
            for(int i = 0; i<Ct.Length; i++)
            {
                Ct[i] = Ct[i] / HackScale;
            }

            // The earliest image gives the baseline, which is stored in the static CurveFitting.S0
            // just before the fit call.
            item.Images[0].GetPixelIntensity(pixPos.X, pixPos.Y, pixPos.Z, out v);

            CurveFitting.S0 = ShiftValue(v) / HackScale;
            double[] func;
            CurveFitting.DoCurveFit_Simple(t, Ct, out func);
            // Only the first fitted parameter is used; an empty result leaves the voxel as it was.
            if (func.Length > 0)
            {
                double Klb = func[0];

                if (_Min > Klb)
                {
                    _Min = (float)Klb;
                }
                if (_Max < Klb)
                {
                    _Max = (float)Klb;
                }

                PixelValue color;
                color = GetColorByValue(Klb);
                item.Result.SetPixelValue(color, pixPos.X, pixPos.Y, pixPos.Z);
            }
        }

        /// <summary>
        /// Yields 1..n-1 for n trigger times, matching the n-1 samples from GetPixelTimeCourse;
        /// e.g. 5 trigger times give {1,2,3,4}.
        /// </summary>
        private double[] GetTimeSequence()
        {
            double[] t = new double[_scene.TriggerTimes.Count - 1];
            for(int i = 0; i < t.Length; i++)
            {
                t[i] = i + 1;
            }

            return t;
        }

        /// <summary>
        /// Skips index 0, the baseline, and returns the shifted intensities of the later images in
        /// time order.
        /// </summary>
        private double[] GetPixelTimeCourse(ToftsWorkItem item, Vector3i pixPos)
        {
            int x = pixPos.X;
            int y = pixPos.Y;
            int z = pixPos.Z;

            PixelValue v;
            double[] pxlCt = new double[item.Images.Count - 1];
            for (int i = 1; i < item.Images.Count; i++)
            {
                item.Images[i].GetPixelIntensity(x, y, z, out v);
                pxlCt[i - 1] = ShiftValue(v);
            }

            return pxlCt;
        }

        /// <summary>
        /// Writes one "time value" line per element of func, creating the file or appending to it.
        /// time must be at least as long as func. Any exception is caught and ignored.
        /// </summary>
        public static void OutputToFile(string path, double[] time, double[] func)
        {
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    // Create a file to write to.
                    using (System.IO.StreamWriter sw = System.IO.File.CreateText(path))
                    {
                            for (int i = 0; i < func.Length; i++)
                            {
                                sw.WriteLine("{0} {1}", time[i], func[i]);
                            }
                    }
                }
                else
                {
                    // This text is always added, making the file longer over time
                    // if it is not deleted.
                    using (System.IO.StreamWriter sw = System.IO.File.AppendText(path))
                    {
                            for (int i = 0; i < func.Length; i++)
                            {
                                sw.WriteLine("{0} {1}", time[i], func[i]);
                            }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region GetColorByValue

        /// <summary>
        /// Values outside CurveFitting's K_trans_min..K_trans_max stay transparent. Inside that
        /// range, 0.1-wide bands from 0 to 0.5 map to green, blue, yellow, cyan and red. Each
        /// shared boundary goes to the lower band, so 0.2 gives blue. Other in-range values,
        /// negative or above 0.5, are magenta.
        /// </summary>
        private PixelValue GetColorByValue(double K_trans)
        {
            PixelValue color = PixelValue.Transparent;

            double[] rate_threshold = new double[] { 0.00, 0.1, 0.2, 0.3, 0.4, 0.5 };
            if (K_trans >= CurveFitting.K_trans_min && K_trans <= CurveFitting.K_trans_max)
            {
                if (K_trans >= rate_threshold[0] &&
                    K_trans <= rate_threshold[1])
                {
                    color = PixelValue.Green;
                }
                else if (K_trans >= rate_threshold[1] &&
                         K_trans <= rate_threshold[2])
                {
                    color = PixelValue.Blue;
                }
                else if (K_trans >= rate_threshold[2] &&
                         K_trans <= rate_threshold[3])
                {
                    color = PixelValue.Yellow;
                }
                else if (K_trans >= rate_threshold[3] &&
                         K_trans <= rate_threshold[4])
                {
                    color = PixelValue.Cyan;
                }
                else if (K_trans >= rate_threshold[4] &&
                         K_trans <= rate_threshold[5])
                {
                    color = PixelValue.Red;
                }
                else
                {
                    color = PixelValue.Magenta;
                }
            }

            return color;
        }

        #endregion

        /// <summary>
        /// With no newGuid, the result reuses the source presentation id; its trigger time and
        /// region are copied too. The texture stays locked for writing through Result until
        /// DisplayResult unlocks it or cancellation disposes it.
        /// </summary>
        private void CreateResultTexture(ToftsWorkItem twi, PixelRegion srcPixRegion, string newGuid = "")
        {
            var pInfo = srcPixRegion.PixelInfo;
            if (string.IsNullOrEmpty(newGuid))
            {
                newGuid = pInfo.PresentationId;
            }

            var newPixelInfo = new PixelInfo(PixelType.ARGB)
            {
                PresentationId = newGuid,
                TriggerTime = pInfo.TriggerTime,
            };

            int x, y, z, w, h, d;
            x = srcPixRegion.X1;
            y = srcPixRegion.Y1;
            z = srcPixRegion.Z1;
            w = srcPixRegion.Width;
            h = srcPixRegion.Height;
            d = srcPixRegion.Depth;

            var resultPixelRegion = new PixelRegion(x, y, z, w, h, d, newPixelInfo);
            twi.Texture = Scene.GraphicsProvider.CreateSingleTexture3D(
                resultPixelRegion, 0); //slicing direction
            twi.Result = (IPixelDestination)twi.Texture.LockForWriting();
        }

        #endregion
    }
}
