/*
 * Holds a named, serializable list of highlight operations and runs it on a background worker.
 * Execute marks the view model busy and opens one undo transaction before starting the worker.
 * Completion commits that transaction, clears busy and redraws, so a whole macro commits as one
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    [Serializable]
    public class HighlightMacro : SerializingBase
    {
        [XmlAttribute]
        public string Name { get; set; }
        public void Execute(HighlightViewModel vm)
        {
            var bw = vm.ProgressViewModel.CreateBackgroundWorker();
            var tracker = new ProgressTracker(Name, bw);
            bw.DoWork += (s, e) =>
            {
                foreach (var op in Operations)
                {
                    // Each operation gets an equal share of the macro's progress, and a disabled
                    // one is skipped but still reported done. Running a shallow clone keeps
                    // per-run state, such as regions filled from the current selection, off the
                    // stored operation.
                    var opTracker = tracker.NewChild(op.Name, 1.0 / Operations.Count);
                    if(!op.Disabled)
                    op.Clone(false).Execute(vm, opTracker);
                    opTracker.SetProgress(1);
                }
            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                vm.IsBusy = false;
                vm.UndoRedo.CommitTransaction();
                vm.RefreshDrawing();
            };
            vm.IsBusy = true;
            vm.UndoRedo.BeginTransaction();
            bw.RunWorkerAsync();
        }
        public PolymorphicSerializableObservableCollection<HighlightOperation> Operations = new PolymorphicSerializableObservableCollection<HighlightOperation>();
    }

    public class DesignMacros : List<HighlightMacro>
    {
    }

    public class DesignMacroContainer
    {
        public DesignMacros Macros { get; set; }
    }
}
