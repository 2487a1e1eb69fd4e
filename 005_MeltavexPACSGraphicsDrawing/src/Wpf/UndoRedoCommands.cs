/*
 * Wraps an undo/redo stack in two WPF commands that are enabled from CanUndo and CanRedo, and
 * raises CommandExecuted after each undo or redo runs.
 */
using System;
using System.Windows.Input;
using Meltavex.Common.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    /// <summary>
    /// Undo and Redo commands over an undo/redo stack, enabled while it can undo or redo;
    /// CommandExecuted follows each step.
    /// </summary>
    public class UndoRedoCommands
    {
        private readonly DelegateCommand _undo;
        private readonly DelegateCommand _redo;

        public event EventHandler CommandExecuted;

        public UndoRedoCommands(IUndoRedo undoRedo)
        {
            _undo = new DelegateCommand(o => { undoRedo.Undo(); OnExecuted(); }, o => undoRedo.CanUndo);
            _redo = new DelegateCommand(o => { undoRedo.Redo(); OnExecuted(); }, o => undoRedo.CanRedo);
            // Each state change of the stack raises CanExecuteChanged on both commands, so bound
            // controls read CanUndo and CanRedo again.
            undoRedo.UndoRedoStateChanged += (s, e) =>
            {
                _undo.RaiseCanExecuteChanged();
                _redo.RaiseCanExecuteChanged();
            };
        }

        public ICommand UndoCommand
        {
            get { return _undo; }
        }

        public ICommand RedoCommand
        {
            get { return _redo; }
        }

        private void OnExecuted()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null call.
            EventHandler handler = CommandExecuted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
