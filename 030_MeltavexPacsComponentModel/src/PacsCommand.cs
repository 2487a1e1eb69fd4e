/*
 * Wraps an execute action and an optional can-execute predicate as a command with a name, a
 * description and an active flag, each of which raises a property-change notification when its
 * value changes. CanExecuteChanged subscribers are kept in a private delegate and are notified
 * only when RaiseCanExecuteChanged is called.
 */
using System;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
    public class PacsCommand : Model, IPacsCommand
    {
        public PacsCommand(Action<object> executeMethod)
        {
            _execute = executeMethod;
        }

        public PacsCommand(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            _execute = executeMethod;
            _canExecute = canExecuteMethod;
        }

        private string _name = String.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                // The comparison is case-sensitive, so renaming "open" to "Open" still raises the
                // notification; null and empty strings also count as different.
                if (0 != String.Compare(_name, value, false))
                { 
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string _description = String.Empty;
        public string Description
        {
            get { return _description; }
            set
            {
                if (0 != String.Compare(_description, value, false))
                { 
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private bool _isActive;
        public bool Active
        {
            get { return _isActive; }
            set
            {
                if(_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("Active");
                }
            }
        }

        public bool CanExecute(object parameter = null)
        {
            // With no predicate supplied, every parameter is accepted, so the one-argument
            // constructor gives a command that can always execute.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter = null)
        {
            // A null action makes Execute a no-op rather than throwing, and CanExecute is not
            // checked here.
            if (_execute != null)
            {
                _execute(parameter);
            }
        }

        private EventHandler _advertiser;
        public event EventHandler CanExecuteChanged
        {
            add { _advertiser += value; }
            remove { _advertiser -= value; }
        }

        public void RaiseCanExecuteChanged()
        {
            DispatchEvent(_advertiser, EventArgs.Empty);
        }

        Action<object> _execute = null;
        Func<object, bool> _canExecute = null;
    }
}
