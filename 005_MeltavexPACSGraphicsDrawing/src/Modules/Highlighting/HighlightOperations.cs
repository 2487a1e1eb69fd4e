/*
 * Defines the highlight operations that macros run on segmented regions. Execute runs a fixed
 * sequence: ExecuteUI through the view model's invoker to fill in defaults from the current
 * selection, then ExecuteOperation on the calling thread to put results into pending create and
 * delete lists, then ExecutePostOp through the invoker to apply those lists inside one undo
 * transaction. Intermediate abstract classes add region-name, radius and per-bitstream handling,
 * so most concrete operations only supply a name and one morphology call. New highlights are added
 * beside their sources and named after the source plus the operation name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    [Serializable]
    public abstract class HighlightOperation : SerializingBase, ICloneable<HighlightOperation>
    {
        /// <summary>
        /// Execute resets _vm and the two pending lists on every call, and LockImages sets
        /// _sampler. A macro runs a clone, so the stored operation does not keep this state.
        /// </summary>
        protected HighlightViewModel _vm;
        protected ImageSampler _sampler;
        protected List<RegionHighlighting> _regionsToCreate;
        protected List<RegionHighlighting> _regionsToDelete;

        public abstract string Name { get; }
        public abstract bool CanExecute(HighlightViewModel vm);
        [XmlIgnore]
        public bool CompletedInError { get; protected set; }
        [XmlAttribute]
        public bool Disabled { get; set; }
        public virtual string Description => String.Empty;
        /// <summary>
        /// The copy is shallow, so reference members such as arrays stay shared unless an override
        /// copies them for a deep clone.
        /// </summary>
        public virtual HighlightOperation Clone(bool deep)
        {
            return MemberwiseClone() as HighlightOperation;
        }
        protected abstract void ExecuteOperation(IProgressTracker tracker);
        public void Execute(HighlightViewModel vm, IProgressTracker tracker)
        {
            // An OperationCanceledException thrown in any of these steps is swallowed, so a
            // cancelled operation ends without applying its pending regions.
            try
            {
                _vm = vm;
                _regionsToCreate = new List<RegionHighlighting>();
                _regionsToDelete = new List<RegionHighlighting>();
                // The event is created already signaled, so WaitOne only blocks when an ExecuteUI
                // override resets it and sets it again later.
                var uiDone = new ManualResetEvent(true);
                _vm.InvokeIfNeeded(() => ExecuteUI(uiDone));
                uiDone.WaitOne();
                if (CompletedInError)
                {
                    return;
                }
                // Runs on the thread that called Execute, which under a macro is the background
                // worker. Results go only into the pending lists, and the view model's highlight
                // collection is changed later in ExecutePostOp.
                ExecuteOperation(tracker);
                tracker.SetProgress(1);
                if(CompletedInError)
                    return;
                _vm.InvokeIfNeeded(ExecutePostOp);
            }
            catch (OperationCanceledException)
            {
            }
        }
        protected virtual void ExecuteUI(ManualResetEvent uiDone)
        {
        }
        protected virtual void ExecutePostOp()
        {
            // Releases any images locked by LockImages before the scene's highlights are changed.
            UnlockImages();
            _vm.UndoRedo.BeginTransaction();
            try
            {
                // All creations are applied before any deletions, inside one undo transaction. On
                // any exception the transaction is rolled back and the exception is rethrown.
                if (_regionsToCreate != null && _regionsToCreate.Count > 0)
                {
                    foreach (var highlight in _regionsToCreate)
                    {
                        _vm.Highlights.Add(highlight);
                    }
                    _regionsToCreate.Clear();
                }
                if (_regionsToDelete != null && _regionsToDelete.Count > 0)
                {
                    foreach (var highlight in _regionsToDelete)
                    {
                        _vm.Highlights.Remove(highlight);
                    }
                    _regionsToDelete.Clear();
                }
                _vm.UndoRedo.CommitTransaction();
            }
            catch (Exception)
            {
                _vm.UndoRedo.RollbackTransaction();
                throw;
            }
        }
        protected RegionHighlighting[] GetRegionsByName(IEnumerable<string> names)
        {
            
            // Returns every scene highlight that matches each name, in the order of the names. A
            // name matching several highlights adds all of them, and an unmatched name adds
            // nothing.
            var list = new List<RegionHighlighting>(names.Count());
            if (names != null)
                using (var enumerator = names.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var name = enumerator.Current;
                        foreach (var region in _vm.Scene.Highlights.Where(r => r.Name == name))
                        {
                            list.Add(region);
                        }
                    }
                }
            return list.ToArray();
        }
        protected RegionHighlighting GetRegionByName(string name)
        {
            // Returns the first highlight whose name is exactly this, or null when none matches.
            return _vm.Scene.Highlights.FirstOrDefault(r => r.Name == name); ;
        }
        protected Region3i GetRegion3i(string presentationId)
        {
            return GetImage3DGrid(presentationId).PixelRegion;
        }
        protected Image3DGrid GetImage3DGrid(string presentationId)
        {
            // Takes the first Image3DModel with the presentation id and returns its parent as an
            // Image3DGrid. First throws when no image matches.
            return _vm.Scene.GetAllDecendantsOfType<Image3DModel>().Where(i => i.PresentationId == presentationId).First().Parent as Image3DGrid;
        }
        protected int GetNextNameNumber(string name)
        {
            int next = 1;
            // Matches names of the exact form name, space, digits. With Bone 1 and Bone 3 present,
            // the result for Bone is 4, and with no match it is 1.
            Regex reg = new Regex("^" + Regex.Escape(name) + " (\\d+)$");
            foreach (var highlight in _vm.Scene.Highlights)
            {
                var m = reg.Match(highlight.Name);
                if (m.Success)
                {
                    var num = int.Parse(m.Groups[1].Value);
                    if (num >= next)
                    {
                        next = (num + 1);
                    }
                }
            }
            return next;
        }
        protected string GetNextName(string name)
        {
            return name + " " + GetNextNameNumber(name);
        }
        protected RegionHighlighting CreateHighLight(string name, HighlightColor color, BitStreamSystem region)
        {
            // A new highlight goes to the view model's default presentation and gets the next free
            // numbered name, for example Bone 4.
            return new RegionHighlighting
            {
                Name = GetNextName(name),
                PresentationID = _vm.DefaultPresentationId,
                Color = color,
                Region = region,
            };
        }
        protected static string WildcardToRegex(string pattern)
        {
          // Regex.Escape turns * and ? into their escaped forms, which are then replaced by .* and
          // . so that, for example, Lung* becomes ^Lung.*$.
          return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }
        protected void LockImages()
        {
            // Samples only images of the view model's default presentation. The sampler stays
            // locked until UnlockImages, which ExecutePostOp calls first.
            var images = _vm.Scene.GetAllDecendantsOfType<Image3DModel>().Where(i => i.PresentationId == _vm.DefaultPresentationId).ToList();
            _sampler = new ImageSampler(images);
            _sampler.LockAll();
        }
        protected void UnlockImages()
        {
            // Clearing _sampler makes a second call do nothing.
            if (_sampler != null)
            {
                _sampler.UnlockAll();
                _sampler = null;
            }
        }
    }
    public abstract class HighlightNoRegion : HighlightOperation
    {
        public override bool CanExecute(HighlightViewModel vm)
        {
            return true;
        }
    }
    public abstract class HighlightSingleRegion : HighlightOperation
    {
        /// <summary>
        /// Region holds a highlight name. InitializeRegion fills it from the first selected
        /// highlight only when it is blank, and it runs during ExecuteUI.
        /// </summary>
        public string Region { get; set; }
        public override bool CanExecute(HighlightViewModel vm)
        {
            return vm.SelectedHighlights.Count == 1;
        }
        protected void InitializeRegion()
        {
            if (String.IsNullOrWhiteSpace(Region))
            {
                Region = _vm.SelectedHighlights.Select(h => h.Name).FirstOrDefault();
            }
        }
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            InitializeRegion();
        }
    }
    public abstract class HighlightMultiRegions : HighlightOperation
    {
        /// <summary>
        /// A null or empty Regions means the names of all currently selected highlights, filled in
        /// during ExecuteUI.
        /// </summary>
        public string[] Regions { get; set; }
        public override bool CanExecute(HighlightViewModel vm)
        {
            return vm.SelectedHighlights.Count > 0;
        }
        public override HighlightOperation Clone(bool deep)
        {
            var clone = base.Clone(deep) as HighlightMultiRegions;
            if (deep)
            {
                // A deep clone gets its own copy of the name array, while a shallow clone shares
                // it with the source.
                clone.Regions = clone.Regions.ToArray();
            }
            return clone;
        }
        protected void InitializeRegions()
        {
            if (Regions == null || Regions.Length == 0)
            {
                Regions = _vm.SelectedHighlights.Select(h => h.Name).ToArray();
            }
        }
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            InitializeRegions();
        }
    }
    public abstract class HighlightRadius : HighlightMultiRegions
    {
        public int Radius { get; set; }
        protected override void ExecuteUI(ManualResetEvent uiDone)
        {
            base.ExecuteUI(uiDone);
            // A zero radius means the view model's current radius is taken at run time.
            if (Radius == 0)
            {
                Radius = _vm.Radius;
            }
        }
    }
    public abstract class HighlightSingleBitStream : HighlightRadius
    {
        protected abstract void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker);
        public override bool CanExecute(HighlightViewModel vm)
        {
            return vm.SelectedHighlights.Count > 0;
        }
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            if (Regions != null)
            {
                var regs = GetRegionsByName(Regions);
                foreach (var reg in regs)
                {
                    // Each named region is expanded to a dense BitStream over its own image's
                    // pixel region, and the subclass then edits that stream in place.
                    var bits = reg.Region.ConvertToBitStream(GetRegion3i(reg.PresentationID));
                    // Progress is split evenly across the resolved regions, so four regions get a
                    // quarter each.
                    var prog = tracker.NewChild("", 1.0 / regs.Length);
                    DoOperationOnBitStream(bits, prog);
                    prog.SetProgress(1);

                    // The result is a new highlight named after the source plus the operation
                    // name, with the source's presentation, color and thresholds. The source
                    // highlight stays in the scene.
                    var highlight = new RegionHighlighting
                    {
                        Name = reg.Name + " " + Name,
                        PresentationID = reg.PresentationID,
                        Color = reg.Color,
                        Region = BitStreamSystem.ConvertFromBitStream(bits)
                    };
                    highlight.Addthresholds(reg.Thresholds);
                    _regionsToCreate.Add(highlight);
                }
            }
        }
    }
    public abstract class HighlightMultiBitStreamSystems : HighlightMultiRegions
    {
        protected abstract void DoOperationOnTwoBitStreamSystems(BitStreamSystem first, BitStreamSystem second,
                                                                 IProgressTracker tracker);
        public override bool CanExecute(HighlightViewModel vm)
        {
            return vm.SelectedHighlights.Count > 1;
        }
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            if (Regions != null)
            {
                var regs = GetRegionsByName(Regions);
                // Needs at least two resolved regions, and fewer produce no result.
                if (regs.Length > 1)
                {
                    var basereg = regs.First();
                    // The first region is copied, and every later region is folded into that copy
                    // in order, so the first source is not the one being modified.
                    var orgbits = basereg.Region.Copy();
                    foreach (var reg in regs.OfType<RegionHighlighting>().Skip(1))
                    {
                        var prog = tracker.NewChild("", 1.0 / (regs.Length - 1));
                        DoOperationOnTwoBitStreamSystems(orgbits, reg.Region, prog);
                        prog.SetProgress(1);
                    }
                    var highlight = new RegionHighlighting
                    {
                        Name = basereg.Name + " " + Name,
                        PresentationID = basereg.PresentationID,
                        Color = basereg.Color,
                        Region = orgbits
                    };
                    // Thresholds of every input region, the first included, are added to the
                    // combined highlight.
                    foreach (var reg in regs)
                    {
                        highlight.Addthresholds(reg.Thresholds);
                    }
                    _regionsToCreate.Add(highlight);
                }
            }
        }
    }

    public class DeleteOperation : HighlightMultiRegions
    {
        public override string Name => Strings.Delete;
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            if (Regions != null)
            {
                // Removal waits until ExecutePostOp, where it happens inside the undo transaction.
                _regionsToDelete.AddRange(GetRegionsByName(Regions));
            }
        }
    }
    public class CopyOperation : HighlightMultiRegions
    {
        public override string Name => Strings.Copy;
        protected override void ExecuteOperation(IProgressTracker tracker)
        {
            if (Regions != null)
            {
                var regs = GetRegionsByName(Regions);
                foreach (var region in regs)
                {
                    var highlight = new RegionHighlighting
                    {
                        Name = region.Name + " " + Name,
                        PresentationID = region.PresentationID,
                        Color = region.Color,
                        Region = region.Region.Copy(),
                    };
                    highlight.Addthresholds(region.Thresholds);
                    _regionsToCreate.Add(highlight);
                }
            }
        }
    }
    public class ThinOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Thin;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.CurveThin(Radius);
        }
    }
    public class ThickenOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Thicken;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            // Thickening thins the complement with the same radius, then inverts back.
            bits.InvertAll();
            bits.CurveThin(Radius);
            bits.InvertAll();
        }
    }
    public class SurfaceThinOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Surfacethin;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.SurfaceThin(Radius);
        }
    }
    public class DilateOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Dilate;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.Dilate(Radius);
        }
    }
    public class DilateSphericalOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.DilateSpherical;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            // yRatio is the world length of the grid's X unit divided by that of its Z unit. For
            // example, 0.5 over 2.0 gives 0.25, so radius 8 passes 2 as the third argument, and
            // with no region name it stays 0.
            float yRatio = 0;
            var regionName = Regions.FirstOrDefault();
            if (regionName != null)
            {
                var firstRegion = GetRegionByName(regionName);
                var grid = GetImage3DGrid(firstRegion.PresentationID);
                var x = Vector3.TransformedLength(Vector3.UnitX, grid.ToWorldTransform);
                var z = Vector3.TransformedLength(Vector3.UnitZ, grid.ToWorldTransform);
                yRatio = x / z;
            }
            bits.DilateSpherical(Radius, tracker, Radius * yRatio);
        }
    }
    public class ErodeOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Erode;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.Erode(Radius);
        }
    }
    public class ErodeSphericalOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.ErodeSpherical;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            // Uses the same X-over-Z world length ratio as the spherical dilation, scaled by
            // Radius for ErodeSpherical.
            float yRatio = 0;
            var regionName = Regions.FirstOrDefault();
            if (regionName != null)
            {
                var firstRegion = GetRegionByName(regionName);
                var grid = GetImage3DGrid(firstRegion.PresentationID);
                var x = Vector3.TransformedLength(Vector3.UnitX, grid.ToWorldTransform);
                var z = Vector3.TransformedLength(Vector3.UnitZ, grid.ToWorldTransform);
                yRatio = x / z;
            }
            bits.ErodeSpherical(Radius, tracker, Radius * yRatio);
        }
    }
    public class OpenOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Open;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.Open(Radius);
        }
    }
    public class InvertOperation : HighlightMultiRegions
    {
        public override string Name => Strings.Invert;
            protected override void ExecuteOperation(IProgressTracker tracker)
        {
            if (Regions != null)
            {
                var regs = GetRegionsByName(Regions);
                foreach (var reg in regs)
                {
                    var region3i = GetRegion3i(reg.PresentationID);
                    // The copy is inverted within its image's pixel region and becomes a new
                    // highlight beside the source.
                    var bits = reg.Region.Copy();
                    bits.InvertBits(region3i);
                    var highlight = new RegionHighlighting
                    {
                        Name = reg.Name + " " + Name,
                        PresentationID = reg.PresentationID,
                        Color = reg.Color,
                        Region = bits
                    };
                    highlight.Addthresholds(reg.Thresholds);
                    _regionsToCreate.Add(highlight);
                }
            }
        }
    }
    public class CloseOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Close;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.Close(Radius);
        }
    }
    public class BoundaryOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Boundary;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.ExtractBoundary(Radius);
        }
    }
    public class MedianOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Median;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.MedianFilter(Radius);
        }
    }
    public class PruneOperation : HighlightSingleBitStream
    {
        public override string Name => Strings.Prune;
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.NeighborThresholdFilter(1, Radius);
        }
    }
    public class MirrorOperation : HighlightSingleBitStream
    {
        public override string Name => "Mirror";
        protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker)
        {
            bits.MirrorX();
        }
    }
    public class AndOperation : HighlightMultiBitStreamSystems
    {
        public override string Name => Strings.And;
        protected override void DoOperationOnTwoBitStreamSystems(BitStreamSystem first, BitStreamSystem second, IProgressTracker tracker)
        {
            // Each call narrows the copied first region to its overlap with one more region, so
            // after the loop it holds the intersection of all resolved regions.
            first.AndBits(second);
        }
    }
}
