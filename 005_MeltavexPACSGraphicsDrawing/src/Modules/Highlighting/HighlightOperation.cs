/*
 * Turns highlight operations into bindable commands. The base command builds one sample operation
 * up front and uses it only for the name, the description and the enabled state. It re-asks that
 * sample whenever the view model's SelectedHighlights collection changes. Each Execute creates a
 * fresh operation, runs it on a background worker, reports it and redraws. The subclasses differ
 * only in how they construct operations: a generic parameterless constructor, or reflection on a
 * runtime type.
 */
using System.ComponentModel;
using System.Reflection;
using System;
using System.Collections.Specialized;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    public abstract class HighlightCommandBase : INamedCommand
    {
        HighlightViewModel _vm;
        /// <summary>
        /// Never executed; it only answers CanExecute, Name and Description for this command.
        /// </summary>
        HighlightOperation _sample;
        bool _canExecute;

        protected abstract HighlightOperation CreateHighlightOperation();

        public event EventHandler CanExecuteChanged;

        protected void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

        public event EventHandler Executed;

        protected void OnExecuted()
        {
            if (Executed != null)
                Executed(this, new EventArgs());
        }

        public HighlightCommandBase(HighlightViewModel vm, HighlightOperation op)
        {
            _vm = vm;
            _sample = op;
            // Cached so CanExecute can answer without running the sample's check on every query;
            // it is refreshed only when SelectedHighlights changes.
            _canExecute = _sample.CanExecute(_vm);
            _vm.SelectedHighlights.CollectionChanged += this.SelectedHighlights_CollectionChanged;
        }

        void SelectedHighlights_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool newCanExecute = _sample.CanExecute(_vm);
            if (_canExecute != newCanExecute)
            {
                _canExecute = newCanExecute;
                OnCanExecuteChanged();
            }
        }

        public string Name { get { return _sample.Name; } }
        public string Description { get { return _sample.Description; } }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            // A new instance per run keeps the sample untouched and makes each reported operation
            // a distinct object, which matters when runs are recorded into a macro.
            var highlightOp = CreateHighlightOperation();

            var worker = _vm.ProgressViewModel.CreateBackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                ProgressTracker pt = new ProgressTracker(highlightOp.Name, worker);
                highlightOp.Execute(_vm, pt);
                pt.SetProgress(1);
            };
            _vm.IsBusy = true;
            worker.RunWorkerCompleted += (s, e) =>
            {
                _vm.IsBusy = false;
                // Only runs that did not end in error are reported to the view model, so only they
                // can be recorded; the drawing is refreshed either way.
                if (!highlightOp.CompletedInError)
                    _vm.OnOperationPerformed(highlightOp);
                _vm.RefreshDrawing();
            };
            worker.RunWorkerAsync();
            // Fires as soon as the worker is started, not when the operation finishes.
            OnExecuted();
        }
    }


    public class HighlightCommand<T> : HighlightCommandBase
         where T : HighlightOperation, new()
    {
        public HighlightCommand(HighlightViewModel vm)
            : base(vm, new T())
        {
        }
        protected override HighlightOperation CreateHighlightOperation()
        {
            return new T();
        }
    }

    public class HighlightCommandReflected : HighlightCommandBase
    {
        Type _myType;

        /// <summary>
        /// Static because the base constructor call needs an instance before _myType is assigned.
        /// </summary>
        static HighlightOperation CreateHighlightOperationStatic(Type myType)
        {
            // GetConstructor returns null when there is no public parameterless constructor, which
            // makes Invoke throw; a type that does not derive from HighlightOperation fails the
            // cast.
            return (HighlightOperation)myType.GetConstructor(Type.EmptyTypes).Invoke(null);
        }
        public HighlightCommandReflected(HighlightViewModel vm, Type myType)
            : base(vm, CreateHighlightOperationStatic(myType))
        {
            _myType = myType;
        }
        protected override HighlightOperation CreateHighlightOperation()
        {
            return CreateHighlightOperationStatic(_myType);
        }
    }
}
