/*
 * Finds rigid alignment parameters between 3D image stacks and applies them.
 * ImageRegistrationModule turns a seven-value parameter vector (X, Y, Z shift in pixels, yaw,
 * pitch and roll in degrees, scale in percent) into a texture matrix. It scores that matrix by
 * rendering the reference and moving volumes through the base class's surfaces, and hands the
 * score function to NBinarySearch to find the best vector. Registration3DHelper drives this for
 * each moving image after SetupImageSources and SetupDimensions, keeps the RigidParams results and
 * their matrices, and then formats, saves or resamples images with them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing;
using System.IO;
using Math = System.Math;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ImageRegistrationModule : ImageRegistrationBase
    {
        /// <summary>
        /// Parallel seven-element arrays indexed like the parameter vector: start values, initial
        /// step sizes and stop thresholds handed to NBinarySearch.
        /// </summary>
        public float[] Starts { get; set; }
        public float[] Steps { get; set; }
        public float[] Thresholds { get; set; }

        public ImageRegistrationModule()
        {
            // Defaults use steps of 4 pixels for shifts, 10 degrees for rotations and 0 for the
            // scale entry, whose start of 1.0 is read as 1 percent by
            // ComputeTransformFromParameters.
            Starts = new[] { 00f, 00f, 00f, 00f, 00f, 00f, 1.0f };
            Thresholds = new[] { 0.0010f, 0.0010f, 0.0010f, 0.010f, 0.010f, 0.010f, 1.0f };
            Steps = new[] { 04f, 04f, 04f, 10f, 10f, 10f, 0f };
        }

        public float[] FindBestRegistrationParams(Func<float[], double> doTest)
        {
            // Copies the arrays so whatever NBinarySearch does with them leaves the properties
            // intact for the next image.
            var params_start = (float[])Starts.Clone();
            var params_steps = (float[])Steps.Clone();
            var params_thresholds = (float[])Thresholds.Clone();

            return NBinarySearch.Run(params_start, params_steps, params_thresholds, doTest);
        }

        public float[] FindBestRegistrationParams(float[] starts, float[] steps, float[] thresholds, Func<float[], double> doTest)
        {
            // Passes the caller's arrays straight through, without copying.
            return NBinarySearch.Run(starts, steps, thresholds, doTest);
        }

        /// <summary>
        /// Shifts are divided by the image size to become texture units and angles are turned into
        /// radians. For example, v[0] = 4 with width 64 gives dx = 0.0625, v[3] = 10 gives about
        /// 0.1745 rad, and v[6] = 1 gives scale 1.01. v needs at least seven entries.
        /// </summary>
        public static Matrix ComputeTransformFromParameters(float[] v, int width, int height, int depth)
        {
            float dx = v[0] / width;
            float dy = v[1] / height;
            float dz = v[2] / depth;

            float yaw = (float)(v[3] * Math.PI / 180);
            float pitch = (float)(v[4] * Math.PI / 180);
            float roll = (float)(v[5] * Math.PI / 180);

            float scaleV = 1.0f + v[6] / 100;
            // The outer half-unit translations move the pivot of the rotation and scaling off the
            // texture origin by half a unit per axis.
            return
                Matrix.Translation(-0.5f, -0.5f, -0.5f) *
                Matrix.Translation(dx, dy, dz) *
                Matrix.RotationYawPitchRoll(yaw, pitch, roll) *
                Matrix.Scaling(scaleV, scaleV, scaleV) *
                Matrix.Translation(0.5f, 0.5f, 0.5f);

        }

        /// <summary>
        /// Gives a mean score for one candidate matrix. The reference is sampled untransformed with
        /// slope 1/_planeCount and the moving image through tx with slope −1/_planeCount, so the
        /// two scaled samples carry opposite signs. The renderer is asked to square and sum, and
        /// the accumulated red channel is divided by the pixel count. With depth 64, SetupVertices
        /// leaves 52 planes, giving a slope of about 0.0192. This is the value the search receives
        /// for the tested vector.
        /// </summary>
        public float ComputeRegistrationScore(Matrix tx, Image3DModel refImage, Image3DModel moveImage)
        {
            // Converts the image into the right range re floating point
            float slope = 1.0f / _planeCount;
            float intercept = 0.0f;

            Math3DParams mp = new Math3DParams();

            mp.DoSum = true;
            mp.DoSquare = true;
            mp.Blending.BlendingTechnique = BlendingTechnique.Average;

            mp.Volume.Texture = refImage.Texture;
            mp.Volume.Intercept = intercept;
            mp.Volume.Slope = slope;
            mp.Volume.TextureTransform = Matrix.Identity;

            mp.Volume2.Texture = moveImage.Texture;
            mp.Volume2.Intercept = -intercept;
            mp.Volume2.Slope = -slope;
            mp.Volume2.TextureTransform = tx;

            mp.UseTextureCoords = true;

            var sum = new Summation(PixelType.Float);
            RenderToSurface(mp, sum, 0);
            return (float)(sum.R / sum.Count);
        }

        #region - Debug Only -

        /// <summary>
        /// Runs the same render-and-sum sequence as the base RenderToSurface, but on a freshly
        /// fetched renderer, and also presents to the control.
        /// </summary>
        private void RenderToSurface_Debug(Math3DParams math, ref Summation sum)
        {
            var renderer = _gfx.GetRenderer(_uiControl.Handle);
            renderer.SetRenderTarget(_surface);
            renderer.BeginScene();
            renderer.Clear(PixelValue.Black);
            math.Vertices6D = _vertices;
            renderer.Draw(math);
            _surface.LockForReading(0).Fill(sum);
            _surface.UnlockAll();
            renderer.RestoreRenderTarget();
            renderer.EndScene();
            renderer.GraphicsProvider.Present(_uiControl.Handle);
        }
        #endregion - Debug Only -

        /// <summary>
        /// Hides rather than overrides the base method, so the base Initialize and
        /// ReinitializeSurface still call the base version; each call appends to _vertices. Builds
        /// one quad of two triangles per plane, skipping a tenth of the depth at each end: depth 64
        /// gives gopast 6, planes 6 to 57 and _planeCount 52, each plane at texture depth i/64.
        /// </summary>
        public void SetupVertices(Vector3 upperleft, Vector3 lowerright, int depth)
        {
            float x1 = upperleft.X;
            float y1 = upperleft.Y;
            float x2 = lowerright.X;
            float y2 = lowerright.Y;

            float w = Math.Abs(x2 - x1) / 2;
            float h = Math.Abs(y2 - y1) / 2;

            int gopast = depth / 10;

            for (int i = gopast; i < depth - gopast; ++i)
            {
                float d = (float)i / depth;
                _vertices.AddVertex(new Vertex6(-w, h, 0.00f, x1, y1, d));
                _vertices.AddVertex(new Vertex6(w, h, 0.00f, x2, y1, d));
                _vertices.AddVertex(new Vertex6(-w, -h, 0.00f, x1, y2, d));
                _vertices.AddVertex(new Vertex6(-w, -h, 0.00f, x1, y2, d));
                _vertices.AddVertex(new Vertex6(w, h, 0.00f, x2, y1, d));
                _vertices.AddVertex(new Vertex6(w, -h, 0.00f, x2, y2, d));
            }

            _planeCount = depth - 2 * gopast;
        }

        /// <summary>
        /// Scores the first two Image3DModel descendants of topModel against each other using the
        /// first one's region size, searches with the default parameters, and packs the result into
        /// a local RigidParams.
        /// </summary>
        public void RunRegistration(DrawingModel topModel)
        {
            int moveImageIndex = 0, refImageIndex = 1;

            // TEMP / MOCK CODE
            var i3ms = topModel.GetAllDecendantsOfType<Image3DModel>();
            var refI3M = i3ms[moveImageIndex];
            var movI3M = i3ms[refImageIndex];
            var region = i3ms[moveImageIndex].PixelRegion;
            var w = region.Width;
            var h = region.Height;
            var d = region.Depth;
            // END MOCK

            Func<float[], double> doComputeScore = (testPars) =>
            {
                var matx = ImageRegistrationModule.ComputeTransformFromParameters(testPars, w, h, d);
                return ComputeRegistrationScore(matx, refI3M, movI3M);
            };

            float[] finalPars = FindBestRegistrationParams(doComputeScore);

            // the vars being:    x  y  z   yaw pit rol  m
            var rigidParams = new RigidParams()
            {
                X = finalPars[0],
                Y = finalPars[1],
                Z = finalPars[2],
                Yaw = finalPars[3],
                Pitch = finalPars[4],
                Roll = finalPars[5],
                Scale = finalPars[6]
            };
        }
    }



    [DebuggerDisplay("X={X} Y={Y} Z={Z} Yaw={Yaw} Pch={Pitch} Roll={Roll} Sca={Scale}")]
    public class RigidParams
    {
        // Generally cast as floats
        public float X;
        public float Y;
        public float Z;
        public float Yaw;
        public float Pitch;
        public float Roll;
        public float Scale = 1.0f;
        public float[] ToArray()
        {
            return new[] { X, Y, Z, Yaw, Pitch, Roll, Scale };
        }

        /// <summary>
        /// Returns null instead of throwing when pars is null or has fewer than seven entries.
        /// </summary>
        public static RigidParams FromArray(float[] pars)
        {
            try
            {
                return new RigidParams()
                {
                    X = pars[0],
                    Y = pars[1],
                    Z = pars[2],
                    Yaw = pars[3],
                    Pitch = pars[4],
                    Roll = pars[5],
                    Scale = pars[6],
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Multiplies the three shifts and the scale entry by translateConversion and the three
        /// angles by rotateConversion, e.g. X = 10 with 0.5 becomes 5. Returns null when rp is null
        /// or the conversion fails.
        /// </summary>
        public static RigidParams ConvertUnits(RigidParams rp, float translateConversion, float rotateConversion)
        {
            RigidParams ret = null;

            try
            {
                var arr = (float[])rp.ToArray().Clone();
                arr[0] *= translateConversion;
                arr[1] *= translateConversion;
                arr[2] *= translateConversion;
                arr[6] *= translateConversion;
                arr[3] *= rotateConversion;
                arr[4] *= rotateConversion;
                arr[5] *= rotateConversion;

                ret = FromArray(arr);
            }
            catch(Exception)
            {
                // do nothing
            }

            return ret;
        }
    }

    /// <summary>
    /// Batch driver for registering several moving stacks to one base stack. The expected call
    /// order is the constructor, SetupImageSources, SetupDimensions, RunRegistrationProcess, then
    /// the output methods.
    /// </summary>
    public class Registration3DHelper
    {
        ImageRegistrationModule _imgRegMod;
        Dictionary<Image3DModel, Matrix> _registrationTxMaps;
        Control _uiControl;
        IGraphicsProvider _gp;
        Image3DModel _baseIM;
        List<Image3DModel> _moveIMs;
        /// <summary>
        /// Static, so every instance shares it; here it only converts shifts and scale when results
        /// are formatted.
        /// </summary>
        public static float PixelSizeInMm = 1.0f;

        // the size of the render area
        int W;
        int H;
        int D;
        BackgroundWorker _bgWorker;
        SceneModel _sceneModel;

        // results of realignment, model space
        public IEnumerable<RigidParams> RigidParamsResults = null;

        public Registration3DHelper(IGraphicsProvider gp, Control uiControl, SceneModel scene)
        {
            _gp = gp;
            _uiControl = uiControl;
            _sceneModel = scene;
        }

        /// <summary>
        /// Builds the module and registers every moving image. If any results exist, it maps the
        /// base image to the identity and each moving image to the matrix built from its
        /// parameters. The module's graphics resources are disposed in the finally block.
        /// </summary>
        public void RunRegistrationProcess(BackgroundWorker bgW)
        {
            _bgWorker = bgW;

            try
            {
                SetupRegistration();
                SetupProgressStuff(_moveIMs.Count);

                // Compute the realignment parameters for the image stacks
                try
                {
                    // An exception during the batch, like a cancellation, leaves
                    // RigidParamsResults null, so no matrices are recorded and
                    // GenerateRealignParamsAsString reports failure.
                    RigidParamsResults = ComputeBatchRealignParams(_baseIM, _moveIMs);
                }
                catch
                {
                    RigidParamsResults = null;
                }

                // Try to write the results to the model, for external processing
                if (RigidParamsResults != null && RigidParamsResults.Count() > 0)
                {
                    var txList = RigidParamsResults.Select((rp) =>
                    {
                        var arr = rp.ToArray().Clone() as float[];
                        var tx = ImageRegistrationModule.ComputeTransformFromParameters(arr, W, H, D);

                        return tx;
                    }).ToList();

                    // Matrices are matched to moving images by list position, so _moveIMs must
                    // keep its order; a moving image listed twice, or equal to the base, makes Add
                    // throw.
                    _registrationTxMaps = new Dictionary<Image3DModel, Matrix>();
                    _registrationTxMaps.Add(_baseIM, Matrix.Identity);

                    // Attach the results for the sceneModel
                    for (int i = 0; i < txList.Count; i++)
                        _registrationTxMaps.Add(_moveIMs[i], txList[i]);
                }
            }
            finally
            {
                CleanupGraphicsStuff();
            }
        }

        public void SetupImageSources(Image3DModel baseIM, List<Image3DModel> moveIMs)
        {
            _baseIM = baseIM;
            _moveIMs = moveIMs;
        }

        // Mostly used to standardize dimensions to fit the hardware
        public void SetupDimensions(int w, int h, int d)
        {
            // Width and height are fixed at 64 whatever is passed; only the depth comes from the
            // arguments.
            W = 64;
            H = 64;
            D = d;
        }

        void SetupRegistration()
        {
            _imgRegMod = new ImageRegistrationModule();
            _imgRegMod.Initialize(_uiControl, _gp, W, H, D);
        }

        Action ReportProgressDelegate;
        float _progressCur;
        float _progressStep;

        void ReportProgress(int progress)
        {
            if (_bgWorker != null)
                _bgWorker.ReportProgress(progress);
        }

        /// <summary>
        /// Spreads 100 percent evenly over the images, e.g. 4 images advance progress to 25, 50, 75
        /// and 100; Math.Min keeps the total from passing 100. Zero images leave the step at 0.
        /// </summary>
        void SetupProgressStuff(int progressItemsCount)
        {
            _progressCur = 0;
            _progressStep = 0;

            if (progressItemsCount > 0)
                _progressStep = 100f / progressItemsCount;

            if (_bgWorker != null)
            {
                ReportProgressDelegate = ()=> {
                    _progressCur += _progressStep;
                    _bgWorker.ReportProgress((int)Math.Min(_progressCur, 100));
                };
            }
            else
            {
                ReportProgressDelegate = null;
            }
        }

        void CleanupGraphicsStuff()
        {
            _imgRegMod.Dispose();
        }

        /// <summary>
        /// Cancellation is checked after each image finishes and returns null, dropping results
        /// already computed.
        /// </summary>
        IEnumerable<RigidParams> ComputeBatchRealignParams(Image3DModel refI3D, IEnumerable<Image3DModel> otherIMs)
        {
            var list = new List<RigidParams>();

            RigidParams rp;

            foreach (var I3D in otherIMs)
            {
                // Run the registration and get realignment parms
                list.Add(rp = ComputeRealignParams(refI3D, I3D));

                // progress / cancellation update
                if (_bgWorker != null)
                {
                    if (_bgWorker.CancellationPending)
                        return null;

                    if (ReportProgressDelegate != null)
                        ReportProgressDelegate();
                }
            }

            return list;
        }

        /// <summary>
        /// Each score call rebuilds the matrix with the helper's W, H and D, the same sizes the
        /// module was initialised with.
        /// </summary>
        RigidParams ComputeRealignParams(Image3DModel refImage, Image3DModel moveImage)
        {
            Func<float[], double> doComputeScore = (testPars) =>
            {
                var matx = ImageRegistrationModule.ComputeTransformFromParameters(testPars, W, H, D);
                return _imgRegMod.ComputeRegistrationScore(matx, refImage, moveImage);
            };

            var pars = _imgRegMod.FindBestRegistrationParams(doComputeScore);

            // the vars being:     x  y  z   yaw pit rol  m
            var rigidParams = new RigidParams()
            {
                X = pars[0],
                Y = pars[1],
                Z = pars[2],
                Yaw = pars[3],
                Pitch = pars[4],
                Roll = pars[5],
                Scale = pars[6],
            };

            return rigidParams;
        }

        /// <summary>
        /// Resamples moveIM into a buffer of its own size. Each output voxel is mapped through the
        /// inverse of tx, clamped to 0..width, 0..height, 0..depth, and sampled tricubically.
        /// Voxels are stored z-major, e.g. (1, 2, 3) in a 64×64 slice lands at 3·4096 + 2·64 + 1 =
        /// 12417.
        /// </summary>
        public static double[] ComputeImageTransformed(Image3DModel moveIM, Matrix tx)
        {
            var reg = moveIM.PixelRegion;
            int w = reg.Width;
            int h = reg.Height;
            int d = reg.Depth;

            var diffData = new double[w * h * d];

            var realtx = Matrix.Invert(tx);

            moveIM.LockForReading();
            for (int z = 0; z < d; z++)
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // moving to fixed
                        var revTx = Vector3.TransformCoordinate(new Vector3(x, y, z), realtx);
                        var clampTx = Vector3.Clamp(revTx, new Vector3(), new Vector3(w, h, d));
                        PixelValue movPV;

                        moveIM.GetPixelIntensityTriCubic(clampTx, out movPV);

                        var diff = movPV.R;

                        int idx = z * w * h + w * y + x;
                        diffData[idx] = diff;
                    }
                }
            }
            moveIM.UnlockForReading();

            return diffData;
        }

        public double[] ComputeImageTransformed(Image3DModel moveIM, Image3DModel fixedIM)
        {
            var tx = moveIM.ToWorldTransform * fixedIM.FromWorldTransform;
            return ComputeImageTransformed(moveIM, tx);
        }

        /// <summary>
        /// Stores the absolute red-channel difference per voxel over first's region; second is read
        /// at the same coordinates, so it needs at least first's extent.
        /// </summary>
        public static double[] ComputeDiffImage(Image3DModel first, Image3DModel second)
        {
            var reg = first.PixelRegion;
            int w = reg.Width;
            int h = reg.Height;
            int d = reg.Depth;

            var diffData = new double[w * h * d];

            first.LockForReading();
            second.LockForReading();
            for (int z = 0; z < d; z++)
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        PixelValue firstPV;
                        PixelValue secondPV;
                        first.GetPixelIntensity(x, y, z, out firstPV);
                        second.GetPixelIntensity(x, y, z, out secondPV);

                        var diff =
                            Math.Abs(firstPV.R - secondPV.R);

                        int idx = z * w * h + w * y + x;
                        diffData[idx] = diff;
                    }
                }
            }
            first.UnlockForReading();
            second.UnlockForReading();

            return diffData;
        }

        public string GenerateRealignParamsAsString()
        {
            return GenerateRealignParamsAsString(RigidParamsResults);
        }

        string GenerateRealignParamsAsString(IEnumerable<RigidParams> rpResults)
        {
            string ss = null;

            // Try to write the results to the model, for external processing
            if (rpResults != null && rpResults.Count() > 0)
            {
                var sb = new StringBuilder();
                // With the "e" format, 2.5 is written as "  2.500000e+000" and -2.5 as "
                // -2.500000e+000".
                string posStr = "  ", negStr = " ", numStr = "";

                // Each result becomes one line of seven values in the order X, Y, Z, Yaw, Pitch,
                // Roll, Scale; shifts and scale are converted with PixelSizeInMm while angles stay
                // in degrees.
                foreach (var rpRaw in rpResults)
                {
                    var rp = RigidParams.ConvertUnits(rpRaw, PixelSizeInMm, 1.0f); 

                    if (rp == null)
                    {
                        rp = rpRaw;
                        sb.Append(
                            "!! Error occured when converting units to milimeter !!" + Environment.NewLine +
                            "!! Units are in pixels !!" + Environment.NewLine);
                    }

                    foreach (var testNum in rp.ToArray())
                    {
                        // pad positive numbers with an extra space to line up with the minus sign
                        numStr = testNum < 0 ? negStr + testNum.ToString("e") : posStr + testNum.ToString("e");

                        // append a new scientific number
                        sb.Append(numStr);
                    }

                    // line ending marker
                    sb.Append(Environment.NewLine);
                }

                ss = sb.ToString();
            }
            else
            {
                ss = "Failed to compute realignment results!";
            }

            return ss;
        }

        /// <summary>
        /// Overwrites the file rather than appending; a write failure is caught and shown in a
        /// message box over the control instead of being thrown.
        /// </summary>
        public void SaveRealignmentsToDisk(string filePath)
        {
            var text = GenerateRealignParamsAsString();

            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    using (var sw = new StreamWriter(filePath, append: false))
                        sw.Write(text);
                }
                catch
                {
                    MessageBox.Show(_uiControl, "Failed to write results to file!");
                }
            }
        }

        /// <summary>
        /// Needs a completed RunRegistrationProcess with results, since the matrices come from
        /// _registrationTxMaps. realign_filepath is a format string whose {0} gets the 1-based
        /// stack number, e.g. "out{0}.tex" gives out1.tex for the first stack. Each stack is
        /// written with the helper's W, H, D and the given stackTx.
        /// </summary>
        public unsafe void WriteAllTransformedImagesToDisk(string realign_filepath, Matrix stackTx)
        {
            fixed (byte* I3DData = _baseIM.GetImageData())
            {
                ushort* baseI3DData = (ushort*)I3DData;

                // for number of realigned image stacks
                for (int i = 0; i < _moveIMs.Count(); i++)
                {
                    UInt16[] realignI16;
                    fixed (byte* I3DMovData = _moveIMs[i].GetImageData())
                    {
                        ushort* movI3DData = (ushort*)I3DMovData;

                        var realignTx = _registrationTxMaps[_moveIMs[i]];
                        var realigned = ComputeImageTransformed(_moveIMs[i], realignTx);

                        realignI16 = new UInt16[realigned.Length];
                        for (int j = 0; j < realignI16.Length; j++)
                        {
                            // Maps 0..1 onto 0..65535; the cast truncates, e.g. 0.5 gives 32767.5
                            // and stores 32767.
                            realignI16[j] = (UInt16)(realigned[j] * UInt16.MaxValue);
                        }
                    }

                    // Writing out image transformed into space of fixed image
                    string fn = string.Format(realign_filepath, i + 1);
                    Meltavex.PACS.Graphics.Drawing.ImageLoader.TexFile4D.Write(fn, W, H, D, 1, stackTx, realignI16);
                }
            }
        }
    }
}
