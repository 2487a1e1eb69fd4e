/*
 * Highlight operations that create, edit, import, export and print voxel regions of the scene's
 * default image. Work is split between ExecuteUI and ExecuteOperation. ExecuteUI gathers input
 * from dialogs or interactive scene tools and can set CompletedInError to stop. ExecuteOperation
 * does the computation and queues new regions in _regionsToCreate instead of adding them itself.
 * Interactive tools Reset the uiDone event and Set it from their finish or cancel handlers, so
 * ExecuteUI returns with the handle unsignalled while the user works. Several operations skip
 * their dialogs when the properties those dialogs would fill are already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Meltavex.PACS.Graphics.Drawing.Controls.Dialogs;
using Meltavex.PACS.Graphics.Drawing.ImageLoader;
using Meltavex.PACS.Graphics.Drawing.Models.Annotations;
using Microsoft.Win32;
using System.IO;
using Meltavex.PACS.Graphics.Drawing;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting 
{
    #region Public Classes (3) 

    #region ThresholdOperation

    /// <summary>
    /// Highlights voxels of the default presentation by intensity: above Center, below it, or
    /// inside the window Center ± Width/2.
    /// </summary>
    public class ThresholdOperation : HighlightNoRegion
    {
        #region Public Properties (4) 

        /// <summary>
        /// The threshold center is in rescaled units (raw * RescaleSlope + RescaleIntercept). If
        /// Center or Width is nonzero, ExecuteUI skips the interactive tool.
        /// </summary>
        public float Center
        {
            get;
            set;
        }

        public override string Name
        {
            get { return Strings.Threshold; }
        }

        public Threshold.Mode ThresholdMode
        {
            get;
            set;
        }

        /// <summary>
        /// The window width, in the same rescaled units. Only Window mode uses it.
        /// </summary>
        public float Width
        {
            get;
            set;
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        /// <summary>
        /// Rescaled Center/Width are turned back into raw sample values with
        /// ReverseRescaleSlopeIntercept before the sampler builds threshold masks. The rescaled
        /// values themselves go into thresholds and are stored on the region, where PrintOperation
        /// later uses them for surface interpolation.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            // Rescale parameters come from the image model of the default presentation. First
            // throws if no such model exists.
            var pixelInfo = _vm.Scene.GetAllDecendantsOfType<Image3DModel>().First(i => i.PresentationId == _vm.DefaultPresentationId).PixelRegion.PixelInfo;
            BitStream bits = null;
            List<float> thresholds = new List<float>();
            switch (ThresholdMode)
            {
                // Example: Center 40 and Width 80 give bounds 0 and 80. The mask at the lower
                // bound, minus the mask at the upper bound, leaves the band between them, and both
                // bounds are recorded.
                case Threshold.Mode.Window:
                    {
                        var top = _sampler.GetThreshold(Util.ReverseRescaleSlopeIntercept(pixelInfo.RescaleSlope, pixelInfo.RescaleIntercept, Center - Width / 2), null);
                        var bot = _sampler.GetThreshold(Util.ReverseRescaleSlopeIntercept(pixelInfo.RescaleSlope, pixelInfo.RescaleIntercept, Center + Width / 2), null);
                        thresholds.Add(Center - Width / 2);
                        thresholds.Add(Center + Width / 2);
                        top.AndNotBits(bot);
                        bits = top;
                    }
                    break;
                case Threshold.Mode.Above:
                    bits = _sampler.GetThreshold(Util.ReverseRescaleSlopeIntercept(pixelInfo.RescaleSlope, pixelInfo.RescaleIntercept, Center), null);
                    thresholds.Add(Center);
                    break;
                // Any mode other than Window and Above takes the Above mask at Center and inverts
                // it, which selects the complement.
                default:
                    bits = _sampler.GetThreshold(Util.ReverseRescaleSlopeIntercept(pixelInfo.RescaleSlope, pixelInfo.RescaleIntercept, Center), null);
                    bits.InvertAll();
                    thresholds.Add(Center);
                    break;
            }
            // A null mask from the sampler marks the operation as failed instead of queuing a
            // region.
            if (bits != null)
            {
                // The mask is converted into a BitStreamSystem for storage, and the region is tied
                // to the sampler's presentation ID.
                var o = new RegionHighlighting()
                {
                    Name = "Threshold",
                    PresentationID = _sampler.PixelRegion.PresentationID,
                    Color = HighlightColor.Blue,
                    Enabled = true,
                    Region = BitStreamSystem.ConvertFromBitStream(bits),
                };
                o.Addthresholds(thresholds);
                _regionsToCreate.Add(o);
            }
            else
            {
                CompletedInError = true;
            }
        }

        /// <summary>
        /// There are three paths. A Threshold tool already in the scene fails the operation. A
        /// preset Center or Width goes straight to locking images. Otherwise an interactive
        /// Threshold tool is added and the wait handle stays unsignalled until the user finishes or
        /// cancels.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            if (_vm.Scene.GetFirstDecendantOfType<Threshold>() != null)
            {
                CompletedInError = true;
            }
            else if (Center != 0 || Width != 0)
            {
                LockImages();
            }
            else
            {
                var threshold = new Threshold() { PresentationId = _vm.DefaultPresentationId };
                _vm.Scene.Children.Add(threshold);
                threshold.Cancelled += (s, e) =>
                {
                    CompletedInError = true;
                    uiDone.Set();
                };
                threshold.Finished += (s, e) =>
                {
                    // The tool reports raw values. Center therefore gets both slope and intercept
                    // applied, while Width, being a difference, gets only the slope. For example,
                    // slope 1, intercept -1024, raw center 1064 and raw width 80 give Center 40
                    // and Width 80.
                    var pixelInfo = _vm.Scene.GetAllDecendantsOfType<Image3DModel>().First(i => i.PresentationId == _vm.DefaultPresentationId).PixelRegion.PixelInfo;
                    ThresholdMode = threshold.ThresholdMode;
                    Center = threshold.Center * pixelInfo.RescaleSlope + pixelInfo.RescaleIntercept;
                    Width = threshold.Width * pixelInfo.RescaleSlope;
                    LockImages();
                    uiDone.Set();
                };
                // The handle is Reset after both handlers are attached, so only Finished or
                // Cancelled signals it again.
                uiDone.Reset();
            }
        }

        #endregion Protected Methods 
    }

    #endregion ThresholdOperation

    #region ImportOperation

    /// <summary>
    /// Creates regions from files chosen by the user or preset in Paths.
    /// </summary>
    public class ImportOperation : HighlightNoRegion
    {
        #region Private Fields (1) 

        /// <summary>
        /// This field is shared by every ImportOperation instance, so import colours keep rotating
        /// across separate imports.
        /// </summary>
        private static int _importColor;

        #endregion Private Fields 

        #region Private Methods (1) 

        /// <summary>
        /// Cycles through colour values 1 to 6 and never returns 0. For example, from 6 the modulo
        /// gives 7 % 7 = 0, which is bumped to 1.
        /// </summary>
        private static HighlightColor GetNextImportColor()
        {
            _importColor = ++_importColor % 7;
            if (_importColor == 0)
                ++_importColor;
            return (HighlightColor)_importColor;
        }

        #endregion Private Methods 

        #region Public Properties (2) 

        /// <summary>
        /// Files to import. When this is null, ExecuteUI asks for them with a file dialog.
        /// </summary>
        public String[] Paths
        {
            get;
            set;
        }

        public override string Name
        {
            get { return Strings.Import + "..."; }
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        /// <summary>
        /// Files ending in .tex are read as voxel images, and every nonzero byte becomes a set
        /// voxel. Any other file is read as serialized text, first as a RegionHighlighting and then
        /// as an AtlasItemDefinition like the ones CreateAtlasOperation writes. A text file that
        /// matches neither format is skipped without flagging an error.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            tracker.AddWork(Paths.Length);
            var presId = _vm.DefaultPresentationId;
            foreach (var path in Paths)
            {
                if (path.EndsWith(".tex"))
                {
                    // Only the first image in the .tex file is used.
                    var img = TexFile4D.Read(path).First();
                    var pixelRegion = img.PixelRegion;
                    int width = pixelRegion.Width, height = pixelRegion.Height, depth = pixelRegion.Depth;
                    var bits = new BitStreamSystem();
                    // The buffer holds one byte per voxel. The PixelSourceReady handler has each
                    // ready pixel source fill pix, which writes into this buffer through the
                    // MemoryStream while DistributePixels runs.
                    var source = new byte[pixelRegion.Volume];
                    using (var ms = new MemoryStream(source))
                    {
                        var pix = new PixelStream(ms, pixelRegion);
                        img.PixelDistributer.PixelSourceReady += (s, e) => e.PixelSource.Fill(pix);
                        img.DistributePixels(new DummyProgressTracker(null));
                        // The buffer is walked with x fastest, then y, then z, so vi = i +
                        // width*(j + height*k). For example, in a 4x3x2 volume, voxel (1,2,1) is
                        // byte 1 + 4*(2 + 3*1) = 21. Coordinates are cast to short when indexing
                        // the region.
                        var vi = 0;
                        for (int k = 0; k < depth; ++k)
                            for (int j = 0; j < height; ++j)
                                for (int i = 0; i < width; ++i)
                                    if (source[vi++] > 0)
                                        bits[(short)i, (short)j, (short)k] = true;
                    }
                    // The region is named after the file without its extension and gets the next
                    // colour from the shared import palette.
                    _regionsToCreate.Add(new RegionHighlighting()
                    {
                        Name = System.IO.Path.GetFileNameWithoutExtension(path),
                        PresentationID = presId,
                        Color = GetNextImportColor(),
                        Enabled = true,
                        Region = bits
                    });
                    tracker.AddDone(1);
                }
                else
                {
                    using (var sr = new StreamReader(path))
                    {
                        var result = sr.ReadToEnd();
                        // Deserialization errors are swallowed so that the next format can be
                        // tried.
                        var reg = (RegionHighlighting)null;
                        try
                        {
                            reg = SerializingBase.DeserializeFromString<RegionHighlighting>(result);
                        }
                        catch (Exception)
                        {
                        }
                        if (reg == null)
                        {
                            try
                            {
                                // Atlas files carry no colour or presentation. The name therefore
                                // comes from TertiaryStructure and the colour from the rotating
                                // import palette.
                                var info = SerializingBase.DeserializeFromString<AtlasItemDefinition>(result);
                                reg = new RegionHighlighting()
                                {
                                    Name = info.TertiaryStructure,
                                    Color = GetNextImportColor(),
                                    Enabled = true,
                                    Region = info.Volume,
                                };
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Regions from either text format are bound to the current default
                        // presentation, which replaces any ID stored in the file.
                        if (reg != null)
                        {
                            reg.PresentationID = presId;
                            _regionsToCreate.Add(reg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for files only when Paths was not preset, and several files can be picked at once.
        /// Cancelling the dialog fails the operation.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            if (Paths == null)
            {
                var fileDialog = new OpenFileDialog()
                {
                    DefaultExt = ".xml",
                    Filter = "XML files (*.xml)|*.xml|Tex files (*.tex)|*.tex|All files (*.*)|*.*",
                    Multiselect = true,
                    Title = "Import a Region",
                };
                if (fileDialog.ShowDialog().Value)
                    Paths = fileDialog.FileNames;
                else
                    CompletedInError = true;
            }
        }

        #endregion Protected Methods 
    }

    #endregion ImportOperation

    #region ExportOperation

    /// <summary>
    /// Saves one named region to an XML file.
    /// </summary>
    public class ExportOperation : HighlightSingleRegion
    {
        #region Public Properties (2) 

        public override string Name
        {
            get { return Strings.Export + "..."; }
        }

        public string Path
        {
            get;
            set;
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        /// <summary>
        /// Writes the region's serialized text to Path, overwriting any existing file. If the name
        /// no longer resolves, nothing is written and no error is flagged.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            var highlight = GetRegionByName(Region);
            if (highlight != null)
            {
                using (var sw = new StreamWriter(Path))
                {
                    sw.Write(SerializingBase.SerializeToString(highlight));
                }
            }
        }

        /// <summary>
        /// InitializeRegion is called before Region is used as the suggested file name. A preset
        /// Path skips the dialog.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            InitializeRegion();
            if (Path == null)
            {
                var fileDialog = new SaveFileDialog()
                {
                    DefaultExt = ".xml",
                    Filter = "XML files (*.xml)|*.xml",
                    Title = "Export a Region",
                    FileName = Region,
                    OverwritePrompt = true
                };
                if (fileDialog.ShowDialog().Value)
                    Path = fileDialog.FileName;
                else
                    CompletedInError = true;
            }
        }

        #endregion Protected Methods 
    }

    #endregion ExportOperation

    #endregion Public Classes 

    #region Public Classes (1) 

    #region CreateAtlasOperation

    /// <summary>
    /// Saves a highlighted region as an atlas entry labelled by up to four anatomical names, in a
    /// form that ImportOperation can read back.
    /// </summary>
    public class CreateAtlasOperation : HighlightSingleRegion
    {
        #region Public Properties (4) 

        public string AnatomicArea
        {
            get;
            set;
        }

        public override string Name
        {
            get { return "Atlas..."; }
        }

        public string PrimaryStructure
        {
            get;
            set;
        }

        public string SecondaryStructure
        {
            get;
            set;
        }

        public string TertiaryStructure
        {
            get;
            set;
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        /// <summary>
        /// The region's voxels are stored in the definition together with the four labels chosen in
        /// ExecuteUI.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            var highlight = GetRegionByName(Region);
            if (highlight != null)
            {
                var def = new AtlasItemDefinition()
                {
                    AnatomicArea = AnatomicArea,
                    PrimaryStructure = PrimaryStructure,
                    SecondaryStructure = SecondaryStructure,
                    TertiaryStructure = TertiaryStructure,
                    Volume = highlight.Region,
                };
                SaveAtlasDefinition(def);
            }
        }

        /// <summary>
        /// The dialog is pre-filled from the current properties, with null turned into an empty
        /// string, except TertiaryStructure, which always starts blank. Properties change only on
        /// OK, and cancel fails the operation. If the region name does not resolve, no dialog is
        /// shown and no error is flagged here.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            InitializeRegion();
            if (GetRegionByName(Region) != null)
            {
                var atlasView = new AtlasItemDefinitionView();
                var item = new AtlasItemDefinition();
                atlasView.DataContext = item;
                item.AnatomicArea = AnatomicArea ?? string.Empty;
                item.PrimaryStructure = PrimaryStructure ?? string.Empty;
                item.SecondaryStructure = SecondaryStructure ?? string.Empty;
                item.TertiaryStructure = string.Empty;

                if (atlasView.ShowDialog() == true)
                {
                    AnatomicArea = item.AnatomicArea;
                    PrimaryStructure = item.PrimaryStructure;
                    SecondaryStructure = item.SecondaryStructure;
                    TertiaryStructure = item.TertiaryStructure;
                }
                else
                    CompletedInError = true;
            }
        }

        #endregion Protected Methods 

        #region Private Methods (1) 

        /// <summary>
        /// Files go under the common application data folder in Meltavex\FMRI\Atlas, which is
        /// created if missing. The name joins the non-blank labels with underscores: AnatomicArea
        /// "Brain", a blank primary, SecondaryStructure "Cortex" and TertiaryStructure "Left" give
        /// Brain_Cortex_Left.xml. If every label is blank, an ArgumentException is thrown. A file
        /// with the same name is overwritten.
        /// </summary>
        private void SaveAtlasDefinition(AtlasItemDefinition def)
        {
            var loc = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Meltavex", "FMRI", "Atlas");
            if (!Directory.Exists(loc))
            {
                Directory.CreateDirectory(loc);
            }
            var name = string.Empty;
            if (!string.IsNullOrWhiteSpace(def.AnatomicArea))
                name += def.AnatomicArea;
            if (!string.IsNullOrWhiteSpace(def.PrimaryStructure))
            {
                if (name.Length > 0)
                    name += "_";
                name += def.PrimaryStructure;
            }
            if (!string.IsNullOrWhiteSpace(def.SecondaryStructure))
            {
                if (name.Length > 0)
                    name += "_";
                name += def.SecondaryStructure;
            }
            if (!string.IsNullOrWhiteSpace(def.TertiaryStructure))
            {
                if (name.Length > 0)
                    name += "_";
                name += def.TertiaryStructure;
            }
            if (string.IsNullOrWhiteSpace(name))
                throw new System.ArgumentException("Atlas item definition does not contain any data.");
            name += ".xml";
            using (var sw = new StreamWriter(Path.Combine(loc, name)))
            {
                string result = SerializingBase.SerializeToString(def);
                sw.Write(result);
            }
        }

        #endregion Private Methods 
    }

    #endregion CreateAtlasOperation

    #endregion Public Classes 

    #region Public Classes (10) 

    #region PrintOperation

    /// <summary>
    /// Exports a region's surface as a binary STL mesh built from the region's voxels in the image
    /// grid.
    /// </summary>
    public class PrintOperation : HighlightSingleRegion
    {
        #region Public Properties (2) 

        public override string Name
        {
            get { return Strings.MenuItemPrint; }
        }

        public string Path
        {
            get;
            set;
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            // Any failure below is caught, traced and turned into CompletedInError. This includes
            // a name that no longer resolves.
            var selected = GetRegionByName(Region);
            try
            {
                var region = selected.Region.ConvertToBitStream(GetRegion3i(selected.PresentationID));
                // The divider chooses where a surface vertex goes on the segment between two voxel
                // positions. It stays null when the region has no stored thresholds.
                Func<Vector3s, Vector3s, Vector3> divider = null;
                if (selected.Thresholds != null && selected.Thresholds.Count > 0)
                {
                    divider = (a, b) =>
                    {
                        if (a == b)
                            return (Vector3)a;
                        PixelValue temp;
                        _sampler.GetPixelIntensity(a, out temp);
                        float aValue = temp.R;
                        _sampler.GetPixelIntensity(b, out temp);
                        float bValue = temp.R;
                        // A threshold can only be located when the two sampled intensities differ.
                        // Equal intensities fall through to the midpoint.
                        if (aValue != bValue)
                        {
                            foreach (var val in selected.Thresholds)
                            {
                                if (aValue == val)
                                    return (Vector3)a;
                                if (bValue == val)
                                    return (Vector3)b;
                                // This interpolates linearly to the threshold crossing. With
                                // aValue 100, bValue 200 and threshold 125, c = 0.25, so the
                                // vertex lies a quarter of the way from a to b. Thresholds are
                                // checked in stored order, and the first match wins.
                                if ((aValue < val && val < bValue) || (bValue < val && val < aValue))
                                {
                                    float c = (val - aValue) / (bValue - aValue);
                                    return (1 - c) * (Vector3)a + c * (Vector3)b;
                                }
                            }
                            // Here no threshold lies between the two values. The code snaps to the
                            // endpoint nearer a threshold if that distance is smaller than the gap
                            // between the values. For example, values 100 and 110 with threshold
                            // 95 give distances 5 and 15; since 5 < 10, a is returned.
                            var mina = selected.Thresholds.Min(t => System.Math.Abs(aValue - t));
                            var minb = selected.Thresholds.Min(t => System.Math.Abs(bValue - t));
                            if (System.Math.Min(mina, minb) < System.Math.Abs(bValue - aValue))
                            {
                                if (mina < minb)
                                    return (Vector3)a;
                                return (Vector3)b;
                            }
                        }
                        // Midpoint fallback, used when the intensities are equal or every
                        // threshold is far from both values.
                        return (Vector3)(a + b) / 2f;
                    };
                }
                var grid = GetImage3DGrid(selected.PresentationID);
                var minimum = grid.WorldBoundingBox.Value.Minimum;
                // Combines the grid-to-world transform with a translation by the negated minimum
                // of the grid's world bounding box.
                var transform = grid.ToWorldTransform * Matrix.Translation(-minimum);
                var tris = region.GetSurfaceTriangles(divider).ToArray();
                // Half the progress is reported once the triangles are built; writing the file
                // covers the rest.
                tracker.SetProgress(0.5);
                using (var ms = File.Create(Path))
                {
                    using (var writer = new System.IO.BinaryWriter(ms))
                    {
                        // This builds the 80-byte binary STL header. BinaryWriter.Write(string)
                        // emits a one-byte length prefix before the six characters. Four RGBA
                        // bytes follow, each channel scaled by 255 and truncated (0.5 gives 127),
                        // for 11 bytes so far. The loop then pads with zeros up to 80 bytes,
                        // before the triangle count.
                        writer.Write("COLOR=");
                        var color = selected.Color.ToPixelValue();
                        writer.Write((byte)(color.R * 255));
                        writer.Write((byte)(color.G * 255));
                        writer.Write((byte)(color.B * 255));
                        writer.Write((byte)(color.A * 255));
                        for (int i = (int)ms.Position; i < 80; ++i)
                        {
                            writer.Write((byte)0);
                        }
                        writer.Write((UInt32)tris.Length);
                        // Each record is 50 bytes: the normal, three vertices as float triples,
                        // and a zero attribute word. Vertices are written in the order A, C, B,
                        // and the normal is the normalised cross product of A minus C and B minus
                        // C.
                        foreach (var tri in tris)
                        {
                            var A = Vector3.TransformCoordinate(tri.Item1, transform);
                            var B = Vector3.TransformCoordinate(tri.Item2, transform);
                            var C = Vector3.TransformCoordinate(tri.Item3, transform);
                            var N = Vector3.Normalize(Vector3.Cross(A - C, B - C));
                            writer.Write(N.X);
                            writer.Write(N.Y);
                            writer.Write(N.Z);
                            writer.Write(A.X);
                            writer.Write(A.Y);
                            writer.Write(A.Z);
                            writer.Write(C.X);
                            writer.Write(C.Y);
                            writer.Write(C.Z);
                            writer.Write(B.X);
                            writer.Write(B.Y);
                            writer.Write(B.Z);
                            writer.Write((UInt16)0);
                        }
                    }
                }
                tracker.SetProgress(1.0);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                CompletedInError = true;
            }
        }

        /// <summary>
        /// Asks for the .stl target only when Path is not preset. Images are locked only after a
        /// file is chosen in the dialog.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            InitializeRegion();
            if (Path == null)
            {
                var filePicker = new SaveFileDialog()
                {
                    FileName = Region + ".stl",
                    Filter = "Stl files (*.stl)|*.stl;|All files (*.*)|*.*",
                    FilterIndex = 1,
                    Title = "Save 3D Printer File"
                };

                if (filePicker.ShowDialog().Value)
                {
                    Path = filePicker.FileName;
                    LockImages();
                }
                else
                    CompletedInError = true;
            }
        }

        #endregion Protected Methods 
    }

    #endregion PrintOperation

    #region LoopOperation

    /// <summary>
    /// Builds a highlight from a ProjectedCurveModel that the user draws, with the model created
    /// with its flag set to true.
    /// </summary>
    public class LoopOperation : HighlightNoRegion
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.Loop; }
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        /// <summary>
        /// All work happens in the CurveCompleted handler attached in ExecuteUI, so there is
        /// nothing to do here.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            ;
        }

        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            // Only one ProjectedCurveModel may be in the scene. A second request fails and returns
            // before the wait handle is reset.
            if (_vm.Scene.GetFirstDecendantOfType<ProjectedCurveModel>() != null)
            {
                CompletedInError = true;
                return;
            }
            else
            {
                // The same results instance is given to the curve and later to the new highlight.
                // Whatever the curve has put in it by completion becomes the region.
                var results = new BitStreamSystem();
                var curve = new ProjectedCurveModel(_vm.Scene, true, results);
                _vm.Scene.Children.Add(curve);
                // On completion the highlight is queued in Clip colour, the tool is removed from
                // the scene and the wait handle is signalled.
                curve.CurveCompleted += (s, e) =>
                {
                    _regionsToCreate.Add(CreateHighLight(Name, HighlightColor.Clip, results));
                    curve.RemoveFromParent();
                    uiDone.Set();
                };
            }
            // The handle stays unsignalled until CurveCompleted fires.
            uiDone.Reset();
        }

        #endregion Protected Methods 
    }

    #endregion LoopOperation

    #region CurveOperation

    public class CurveOperation : HighlightNoRegion
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.Curve; }
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            ;
        }

        /// <summary>
        /// Same flow as LoopOperation, except that the curve is created with its flag set to false
        /// and the highlight is Yellow.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            if (_vm.Scene.GetFirstDecendantOfType<ProjectedCurveModel>() != null)
            {
                CompletedInError = true;
                return;
            }
            else
            {
                var results = new BitStreamSystem();
                var curve = new ProjectedCurveModel(_vm.Scene, false, results);
                _vm.Scene.Children.Add(curve);
                curve.CurveCompleted += (s, e) =>
                {
                    _regionsToCreate.Add(CreateHighLight(Name, HighlightColor.Yellow, results));
                    curve.RemoveFromParent();
                    uiDone.Set();
                };
            }
            uiDone.Reset();
        }

        #endregion Protected Methods 
    }

    #endregion CurveOperation

    #region IrregularVolumeOperation

    public class IrregularVolumeOperation : HighlightNoRegion
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.MenuItemVolumeMeasurement; }
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            ;
        }

        /// <summary>
        /// Adds a FreehandVolume tool and queues its enclosed region as a Blue highlight when the
        /// user completes it. Only one such tool may exist at a time.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            if (_vm.Scene.GetFirstDecendantOfType<FreehandVolume>() != null)
            {
                CompletedInError = true;
                return;
            }
            else
            {
                // error starts true and only ModelCompleted clears it, so removing the tool
                // without completing it reports a failure. It is cleared before RemoveFromParent,
                // so a Removing event raised by that removal reports success.
                var error = true;
                var freehand = new FreehandVolume();
                _vm.Scene.Children.Add(freehand);
                freehand.ModelCompleted += (s, e) =>
                {
                    _regionsToCreate.Add(CreateHighLight(Name, HighlightColor.Blue, freehand.GetEnclosedRegion(false)));
                    error = false;
                    freehand.RemoveFromParent();
                };
                // Removing is the only handler that signals uiDone, so it covers both completion
                // and abandonment.
                freehand.Removing += (s, e) =>
                {
                    CompletedInError = error;
                    uiDone.Set();
                };
            }
            uiDone.Reset();
        }

        #endregion Protected Methods 
    }

    #endregion IrregularVolumeOperation

    #region SnapVolumeOperation

    public class SnapVolumeOperation : HighlightNoRegion
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.SnapEdgeVolume; }
        }

        #endregion Public Properties 

        #region Protected Methods (2) 

        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            ;
        }

        /// <summary>
        /// Same flow as IrregularVolumeOperation, using an IntelligentVolumeMeasure tool instead.
        /// </summary>
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            if (_vm.Scene.GetFirstDecendantOfType<IntelligentVolumeMeasure>() != null)
            {
                CompletedInError = true;
                return;
            }
            else
            {
                var error = true;
                var freehand = new IntelligentVolumeMeasure();
                _vm.Scene.Children.Add(freehand);
                freehand.ModelCompleted += (s, e) =>
                {
                    _regionsToCreate.Add(CreateHighLight(Name, HighlightColor.Blue, freehand.GetEnclosedRegion(false)));
                    error = false;
                    freehand.RemoveFromParent();
                };
                freehand.Removing += (s, e) =>
                {
                    CompletedInError = error;
                    uiDone.Set();
                };
            }
            uiDone.Reset();
        }

        #endregion Protected Methods 
    }

    #endregion SnapVolumeOperation

    #region SegmentOperation

    /// <summary>
    /// Splits each selected region into the pieces returned by BitStream.Segment and queues every
    /// piece as a new region.
    /// </summary>
    public class SegmentOperation : HighlightMultiRegions
    {
        #region Public Properties (1) 

        public override String Name
        {
            get { return Strings.Segment; }
        }

        #endregion Public Properties 

        #region Protected Methods (1) 

        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            var regions = GetRegionsByName(Regions);
            if (regions.Length == 0)
            {
                CompletedInError = true;
                return;
            }
            // The total work is the summed Size of all regions, and the same tracker is handed to
            // Segment.
            var overall = regions.Sum(h => h.Size);
            tracker.AddWork(overall);
            foreach (var highlight in regions)
            {
                var world = GetRegion3i(highlight.PresentationID);
                var bitStream = highlight.Region.ConvertToBitStream(world);
                int offset = 0;
                HighlightColor lastColor = highlight.Color;
                foreach (var child in bitStream.Segment(tracker))
                {
                    // Each piece takes the colour after the previous one, wrapping within 1..7, so
                    // starting from colour 6 the pieces get 7, 1, 2. Names get a 1-based suffix,
                    // such as "Liver 1" and "Liver 2". Thresholds are copied so that printing a
                    // piece can still interpolate.
                    lastColor = (HighlightColor)((((int)lastColor) % 7) + 1);
                    var o = new RegionHighlighting()
                    {
                        Name = highlight.Name + " " + (++offset),
                        PresentationID = highlight.PresentationID,
                        Color = lastColor,
                        Region = BitStreamSystem.ConvertFromBitStream(child)
                    };
                    o.Addthresholds(highlight.Thresholds);
                    _regionsToCreate.Add(o);
                }
            }
        }

        #endregion Protected Methods 
    }

    #endregion SegmentOperation

    #region ChangeNameOperation

    public class ChangeNameOperation : HighlightSingleRegion
    {
        #region Public Properties (2) 

        public string NewName
        {
            get;
            set;
        }

        public override string Name
        {
            get { return "Rename"; }
        }

        #endregion Public Properties 

        #region Protected Methods (1) 

        /// <summary>
        /// Falls back to the selected highlight when the name does not resolve and exactly one
        /// highlight is selected. Otherwise nothing is renamed. The existing highlight is changed
        /// directly; no new region is queued.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            var h = GetRegionByName(Region);
            if (h == null && _vm.SelectedHighlights.Count == 1)
            {
                h = _vm.SelectedHighlights.First();
            }
            if (h != null)
            {
                h.Name = NewName;
            }
        }

        #endregion Protected Methods 
    }

    #endregion ChangeNameOperation

    #region ChangeColorOperation

    public class ChangeColorOperation : HighlightSingleRegion
    {
        #region Public Properties (2) 

        public HighlightColor NewColor
        {
            get;
            set;
        }

        public override string Name
        {
            get { return "Change Color"; }
        }

        #endregion Public Properties 

        #region Protected Methods (1) 

        /// <summary>
        /// Does nothing, and flags no error, if the name does not resolve.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            var h = GetRegionByName(Region);
            if (h != null)
            {
                h.Color = NewColor;
            }
        }

        #endregion Protected Methods 
    }

    #endregion ChangeColorOperation

    #region ChangeEnabledOperation

    public class ChangeEnabledOperation : HighlightSingleRegion
    {
        #region Public Properties (2) 

        public bool NewEnabled
        {
            get;
            set;
        }

        public override string Name
        {
            get { return "Change Enabled"; }
        }

        #endregion Public Properties 

        #region Protected Methods (1) 

        /// <summary>
        /// Does nothing, and flags no error, if the name does not resolve.
        /// </summary>
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            var h = GetRegionByName(Region);
            if (h != null)
            {
                h.Enabled = NewEnabled;
            }
        }

        #endregion Protected Methods 
    }

    #endregion ChangeEnabledOperation

    #region NNTrainOperation

    /// <summary>
    /// Adds the feature statistics of the selected regions, labelled with Output, as one training
    /// batch to a named history stored on disk.
    /// </summary>
    public class NNTrainOperation : HighlightMultiRegions
    {
        #region Public Properties (4) 

        public BitStreamAlgorithm Algorithms
        {
            get;
            set;
        }

        public string HistoryName
        {
            get;
            set;
        }

        public bool Output
        {
            get;
            set;
        }

        public override String Name
        {
            get { return "Neural Net Train..."; }
        }

        #endregion Public Properties 

        #region Private Properties (1) 

        /// <summary>
        /// Points to the NNHistory folder under the user's local application data. ExecuteUI and
        /// ExecuteOperation both open it through a DirectoryCollectionProvider.
        /// </summary>
        private string HistoryPath
        {
            get
            {
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NNHistory");
            }
        }

        #endregion Private Properties 

        #region Protected Methods (2) 

        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            var regions = GetRegionsByName(Regions);
            if (regions.Length == 0)
            {
                CompletedInError = true;
                return;
            }

            // Looks the history up by name. If it is missing, a new one is created with the
            // operation's Algorithms and added to the collection.
            var dir = new DirectoryCollectionProvider<BitStreamHistory>(HistoryPath);
            var history = dir.Collection.FirstOrDefault(h => h.Name == HistoryName);
            if (history == null)
            {
                history = new BitStreamHistory()
                {
                    Name = HistoryName,
                    Algorithms = Algorithms,
                };
                dir.Collection.Add(history);
            }
            if (history.Batches == null)
            {
                history.Batches = new List<NBatch<BitStreamStats>>();
            }
            // Statistics use the operation's Algorithms even when an existing history was found.
            // Every item in the batch gets the same Output label before the history is saved.
            var batch = BitStreamStats.CalculateBatch(Algorithms, regions.Select(r => r.Region), _sampler);
            batch.Items.ForEach(i => i.Output = Output);
            history.Batches.Add(batch);
            dir.SaveItem(history);
        }

        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            // The dialog appears only when no history name or no algorithms were preset. On OK,
            // all histories edited in the dialog are saved and the selection is copied into the
            // properties.
            if (string.IsNullOrWhiteSpace(HistoryName) || Algorithms == 0)
            {
                var dir = new DirectoryCollectionProvider<BitStreamHistory>(HistoryPath);
                var viewModel = new NNetTraining()
                {
                    Histories = dir.Collection,
                };
                var view = new Views.NNTrainingView();
                view.DataContext = viewModel;
                var window = new Wpf.ToolWindowImproved("Neural Net Training", view, true);
                Controls.DialogTracker.PrepareXamlDialog(window);
                if (window.ShowDialog() ?? false)
                {
                    dir.SaveAll();
                    HistoryName = viewModel.SelectedHistory.Name;
                    Algorithms = viewModel.SelectedHistory.Algorithms;
                    Output = viewModel.Output.Value;
                }
                else
                {
                    CompletedInError = true;
                }
            }
            // Images are locked whenever no error has been flagged, including when the dialog was
            // skipped.
            if (!CompletedInError)
            {
                LockImages();
            }
        }

        #endregion Protected Methods 
    }

    #endregion NNTrainOperation

    #endregion Public Classes 
}
