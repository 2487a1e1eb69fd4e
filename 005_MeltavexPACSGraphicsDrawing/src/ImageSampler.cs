/*
 * Samples voxel intensities, thresholds and highlights across a set of volumes that share one
 * grid, and runs background jobs behind a progress dialog. Each point lookup first tries the
 * cached _currentImage and, only when the point falls outside that volume, searches the list for
 * the volume that holds it. Any volume found this way is locked for reading and stays locked until
 * UnlockAll. RunImageProcessAsync locks every volume before its worker starts and unlocks them
 * when the worker completes. RefreshImageDisplay releases the locks while the scene is redrawn and
 * takes them again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ImageSampler
    {
        /// <summary>
        /// One wrapper per volume, in the order given; lookups return the first volume whose region
        /// holds the point.
        /// </summary>
        protected IList<ImageItem> _images;
        /// <summary>
        /// Volume that served the last lookup; consecutive points in one volume skip the search.
        /// </summary>
        protected Image3DModel _currentImage;
        protected Image3DGrid _grid;
        protected PixelRegion _region;

        public ImageSampler(IList<Image3DModel> images)
        {
            // The grid, region and transforms come only from the first image's parent, so that
            // parent must exist.
            if (images == null ||
                images.Count == 0 ||
                images[0].Parent == null)
                throw new ArgumentException("No image data to sample.");

            _images = images.Select(i => new ImageItem(i)).ToList();
            _grid = (Image3DGrid)images[0].Parent;
            _region = ((Image3DGrid)images[0].Parent).PixelRegion;
        }

        public PixelRegion PixelRegion
        {
            get { return _region; }
        }

        public SceneModel Scene
        {
            get { return (SceneModel)_grid.TopModel; }
        }

        public Matrix ToWorldTransform
        {
            get
            {
                return _grid.ToWorldTransform;
            }
        }

        public Matrix FromWorldTransform
        {
            get
            {
                return _grid.FromWorldTransform;
            }
        }

        public int MedianFilter { get; set; }

        /// <summary>
        /// Ratio of the world length of one z step to one x step; for example, 0.5 in x and 2.5 in
        /// z gives 5.
        /// </summary>
        public float ZLen
        {
            get
            {
                float xlen = Vector3.TransformedLength(Vector3.UnitX, this.ToWorldTransform);
                float zlen = Vector3.TransformedLength(Vector3.UnitZ, this.ToWorldTransform);
                return zlen / xlen;
            }
        }

        /// <summary>
        /// Returns false when no volume holds the point.
        /// </summary>
        public bool IsPixelClipped(Vector3s gridspace)
        {
            if(_currentImage == null || !_currentImage.PixelRegion.Contains(gridspace))
                _currentImage = GetImageForGridPoint(gridspace);

            return _currentImage != null && _currentImage.IsPixelClipped(gridspace);
        }

        public void ClipPixel(BitStreamSystem bits, string name)
        {
            this.HighlightPixel(bits, HighlightColor.Green, name);
        }

        /// <summary>
        /// Points outside every volume are ignored.
        /// </summary>
        public void HighlightPixel(Vector3s gridspace, HighlightColor color)
        {
            if(_currentImage == null || !_currentImage.PixelRegion.Contains(gridspace))
                _currentImage = GetImageForGridPoint(gridspace);
            if(_currentImage != null)
                _currentImage.AddHighlightPixel(gridspace, color);
        }

        /// <summary>
        /// Goes through the scene rather than a volume, under the whole region's presentation id,
        /// so name can later be passed to ClearHighlight.
        /// </summary>
        public void HighlightPixel(BitStreamSystem bits, HighlightColor color, string name)
        {
            this.Scene.AddHighlight(PixelRegion.PresentationID, bits, color, name, true);
        }

        public void HighlightPixel(BitStream bits, HighlightColor color, string name)
        {
            BitStreamSystem sys = BitStreamSystem.ConvertFromBitStream(bits);
            HighlightPixel(sys, color, name);
        }

        public void ClearHighlight(string name)
        {
            this.Scene.ClearHighlight(name);
        }

        /// <summary>
        /// Adds the intensity of every pixel set in mask to histogram; pixels that no volume holds
        /// are skipped.
        /// </summary>
        public void FillHistogram(Histogram histogram, BitStream mask)
        {
            foreach (Vector3s v in mask.GetBits())
            {
                PixelValue value;
                if (GetPixelIntensity(v, out value))
                {
                    histogram.AddPixelValue(value);
                }
            }
        }

        /// <summary>
        /// Returns false with a default value when no volume holds the point. A positive
        /// MedianFilter switches to median-filtered sampling with that value as its argument.
        /// </summary>
        public bool GetPixelIntensity(Vector3s gridspace, out PixelValue pixelvalue)
        {
            if(_currentImage == null ||
                !_currentImage.PixelRegion.Contains(gridspace))
            {
                _currentImage = GetImageForGridPoint(gridspace);
                if(_currentImage == null)
                {
                    pixelvalue = new PixelValue();
                    return false;
                }
            }

            if(MedianFilter > 0)
            {
                _currentImage.GetPixelIntensityGridSpaceMedianFiltered(gridspace, MedianFilter, out pixelvalue);
            }
            else
            {
                _currentImage.GetPixelIntensityGridSpace(gridspace, out pixelvalue);
            }

            return true;
        }

        /// <summary>
        /// Fills length floats along x, starting at (x, y, z), and may span several volumes side by
        /// side. Each pass copies up to the current volume's X2, and the next pass looks up the
        /// volume holding that x. For example, x = 10, length = 20 and X2 = 25 copy 15 values, then
        /// 5 more start at x = 25. A gap returns false after the earlier runs have already been
        /// written.
        /// </summary>
        public unsafe bool GetPixelIntensities(int x, int y, int z, int length, float* pDestination)
        {
            while(length > 0)
            {
                if(_currentImage == null ||
                    !_currentImage.PixelRegion.Contains(x, y, z))
                {
                    _currentImage = GetImageForGridPoint(new Vector3s(x, y, z));
                    if(_currentImage == null)
                    {
                        return false;
                    }
                }

                int xend = Math.Min(x + length, _currentImage.PixelRegion.X2);
                int run = xend - x;

                _currentImage.GetPixelIntensities(x, y, z, run, pDestination);
                x += run;
                pDestination += run;
                length -= run;
            }

            return true;
        }

        public bool GetPixelIntensity(Vector3 worldspace, SampleAlgorithm sampleAlg, out PixelValue pixelvalue)
        {
            if(_currentImage == null ||
                !_currentImage.Contains(worldspace))
            {
                _currentImage = GetImageForWorldPoint(worldspace);
                if(_currentImage == null)
                {
                    pixelvalue = new PixelValue();
                    return false;
                }
            }

            // Sampling works in the volume's own pixel coordinates, so the world point is
            // converted through that volume's transform.
            Vector3 pixelPt = Vector3.TransformCoordinate(worldspace, _currentImage.FromWorldTransform);

            switch(sampleAlg)
            {
                case SampleAlgorithm.Trilinear:
                    _currentImage.GetPixelIntensityTrilinear(pixelPt, out pixelvalue);
                    break;
                case SampleAlgorithm.Tricubic:
                    _currentImage.GetPixelIntensityTriCubic(pixelPt, out pixelvalue);
                    break;
                // Nearest is used for any other algorithm value as well.
                default:
                    _currentImage.GetPixelIntensityNearest(pixelPt, out pixelvalue);
                    break;
            }

            return true;
        }

        /// <summary>
        /// A single volume returns its own threshold stream. With several volumes, each volume's
        /// stream is placed at its region corner and ORed into one stream the size of the whole
        /// region.
        /// </summary>
        public BitStream GetThreshold(float threshold, IProgressTracker tracker = null)
        {
            if(_images.Count == 1)
            {
                return _images.First().Image.GetThreshold(threshold);
            }
            else
            {
                BitStream fullBits = new BitStream(this.PixelRegion.Size);

                foreach(ImageItem image in _images)
                {
                    Image3DModel img = image.Image;
                    BitStream bits = img.GetThreshold(threshold);
                    bits.OverridePosition(img.PixelRegion.X1, img.PixelRegion.Y1,  img.PixelRegion.Z1);
                    fullBits.OrBits(bits);
                }
                return fullBits;
            }
        }

        /// <summary>
        /// Steps from worldStart along worldDir until a sample leaves [Min, Max], no volume holds
        /// the point, or MaxSteps is reached. Distances scale with worldDir's length. If the first
        /// sample already fails, worldStart is returned.
        /// </summary>
        public Vector3 March(Vector3 worldDir, Vector3 worldStart, MarchSettings settings)
        {
            Vector3 nextPt = worldStart;
            int numsteps;
            PixelValue pixelvalue = new PixelValue();
            PixelValue? previousValue = null;

            // The sample is taken before the in-range test, so on exit pixelvalue holds the first
            // failing value. If the step limit ends the loop, that value equals previousValue and
            // no correction follows.
            for(numsteps = 0;
                numsteps++ < settings.MaxSteps &&
                GetPixelIntensity(nextPt, settings.SampleAlgorithm, out pixelvalue) &&
                pixelvalue.R >= settings.Min && pixelvalue.R <= settings.Max;
                nextPt += worldDir * settings.Step)
            {
                previousValue = pixelvalue;
            }

            // Interpolates back to where the intensity crossed the bound. With Step 0.5, Max 1,
            // previous 0.8 and current 1.2: extra = 0.5 * 0.2 / 0.4 = 0.25, so the point moves
            // back 0.25 and lands halfway into the last step.
            if(previousValue.HasValue && pixelvalue.R != previousValue.Value.R)
            {
                float clip = (pixelvalue.R > settings.Max ? settings.Max : settings.Min);
                float extra = settings.Step * (clip - previousValue.Value.R) / (pixelvalue.R - previousValue.Value.R);
                nextPt -= worldDir * (settings.Step - extra);
            }

            return nextPt;
        }

        /// <summary>
        /// Midpoint of the two boundary points found by marching both ways from point.
        /// </summary>
        public Vector3 CenterMarch(Vector3 point, Vector3 direction, MarchSettings settings)
        {
            return (March(direction, point, settings) + March(-direction, point, settings)) / 2;
        }

        /// <summary>
        /// Takes no volume locks and leaves the dialog unowned. The dialog closes on completion,
        /// before workCompleted runs, because the handlers are attached in that order.
        /// </summary>
        public static void RunNonImageProcessAsync(string title, DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workCompleted, object runArgument)
        {
            ProgressControl pc = new ProgressControl();
            Form dlg = new Form();
            dlg.Controls.Add(pc);
            dlg.Text = title;
            dlg.AutoSize = true;
            dlg.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.ProgressChanged += (sender, e) =>
                                        {
                                            // A null user state shows as empty progress text.
                                            if(e.UserState == null)
                                            {
                                                pc.UpdateValue(e.ProgressPercentage, String.Empty);
                                            }
                                            else
                                            {
                                                pc.UpdateValue(e.ProgressPercentage, e.UserState.ToString());
                                            }
                                        };

            pc.Cancelled += (o, args) =>
                                {
                                    if(worker.IsBusy)
                                        worker.CancelAsync();
                                };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                dlg.Close();
            };

            worker.RunWorkerCompleted += workCompleted;

            worker.RunWorkerAsync(runArgument);
            dlg.Show();
        }

        /// <summary>
        /// Same flow as RunNonImageProcessAsync, but every volume is locked before the worker
        /// starts and unlocked when it completes. The dialog is owned by the form holding owner and
        /// opens at the cursor.
        /// </summary>
        public void RunImageProcessAsync(string title, DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workCompleted, object runArgument, IntPtr owner)
        {
            ProgressControl pc = new ProgressControl();
            Form dlg = new Form();
            dlg.Controls.Add(pc);
            dlg.Text = title;
            dlg.AutoSize = true;
            dlg.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.ProgressChanged += (sender, e) =>
                                        {
                                            if(e.UserState == null)
                                            {
                                                pc.UpdateValue(e.ProgressPercentage, String.Empty);
                                            }
                                            else
                                            {
                                                pc.UpdateValue(e.ProgressPercentage, e.UserState.ToString());
                                            }
                                        };

            pc.Cancelled += (o, args) =>
                {
                    if(worker.IsBusy)
                        worker.CancelAsync();
                };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Unlocking also finishes each volume's pending highlights before the dialog
                // closes and workCompleted runs.
                this.UnlockAll();
                dlg.Close();
            };

            worker.RunWorkerCompleted += workCompleted;

            LockAll();
            worker.RunWorkerAsync(runArgument);
            dlg.Owner = Control.FromHandle(owner).FindForm();
            dlg.StartPosition = FormStartPosition.Manual;
            dlg.Location = Cursor.Position;
            dlg.Show();
        }

        /// <summary>
        /// Off the UI thread, the call is re-run on the found form's thread through Invoke. Locks
        /// are released for the redraw and taken again afterwards.
        /// </summary>
        public void RefreshImageDisplay()
        {
            Form f = Form.ActiveForm ?? Application.OpenForms[0];
            if(f != null && f.InvokeRequired)
            {
                f.Invoke(new MethodInvoker(() => RefreshImageDisplay()));
            }
            else
            {
                UnlockAll();
                this.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image);
                LockAll();
            }
        }

        /// <summary>
        /// Marshals like RefreshImageDisplay, using control's form when one is given, and runs
        /// runBefore just before firing the redraw; it never touches locks.
        /// </summary>
        public void RefreshImageDisplayNotLocked(Control control = null, Action runBefore = null)
        {
            Form f = control == null ? (Form.ActiveForm ?? Application.OpenForms[0]) : control.FindForm();
            if(f != null && f.InvokeRequired)
            {
                f.Invoke(new MethodInvoker(() => RefreshImageDisplayNotLocked(control, runBefore)));
            }
            else
            {
                if(runBefore != null)
                    runBefore();
                this.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image);
            }
        }

        public void LockAll()
        {
            foreach(ImageItem item in _images)
                item.Lock();
        }

        /// <summary>
        /// Also finishes highlights, so every unlock flushes highlight changes.
        /// </summary>
        public void UnlockAll()
        {
            foreach(ImageItem item in _images)
            {
                item.Unlock();
                item.Image.FinishHightlight();
            }
        }

        public void FinishHighlight()
        {
            foreach(ImageItem item in _images)
                item.Image.FinishHightlight();
        }

        /// <summary>
        /// Records whether this sampler holds the volume's read lock. Repeated Lock calls then lock
        /// only once, and Unlock releases only a lock it holds.
        /// </summary>
        protected class ImageItem
        {
            Image3DModel _image;
            bool _locked;

            public ImageItem(Image3DModel image)
            {
                _image = image;
                _locked = false;
            }

            public bool Lock()
            {
                // If LockForReading fails, _locked stays false and a later call tries again.
                if(!_locked)
                    _locked = _image.LockForReading();
                return _locked;
            }

            public void Unlock()
            {
                if(_locked)
                {
                    _image.UnlockForReading();
                    _locked = false;
                }
            }

            public Image3DModel Image { get { return _image; } }
        }

        /// <summary>
        /// Locks the volume it returns; callers keep it as _currentImage.
        /// </summary>
        protected Image3DModel GetImageForWorldPoint(Vector3 worldspace)
        {
            foreach(ImageItem item in _images)
            {
                if(item.Image.Contains(worldspace))
                {
                    item.Lock();
                    return item.Image;
                }
            }
            return null;
        }

        protected Image3DModel GetImageForGridPoint(Vector3s gridspace)
        {
            foreach(ImageItem item in _images)
            {
                if(item.Image.PixelRegion.Contains(gridspace))
                {
                    item.Lock();
                    return item.Image;
                }
            }
            return null;
        }
    }
}
