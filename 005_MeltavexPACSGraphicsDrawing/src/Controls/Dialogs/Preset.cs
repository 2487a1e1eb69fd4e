/*
 * Wraps one LayoutProperties as a bindable item, showing the layout's icon as a thumbnail and its
 * name as a description, both of which raise change notices. It also exposes a command that hands
 * the wrapped layout to the callback given at construction. The host supplies that callback and,
 * separately, OptionsAction, which ImplementOptions invokes.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Drawing;
using Meltavex.Common.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Controls.Dialogs
{
    public class Preset : INotifyPropertyChanged 
    {
        /// <summary>
        /// lp must not be null because its Icon and Name are read at once. Thumbnail is null when
        /// the icon is not a Bitmap, and the name is copied once, so later edits to Description
        /// leave the layout's Name unchanged.
        /// </summary>
        public Preset(LayoutProperties lp, Action<LayoutProperties> click)
        {
            _lp = lp;
            Thumbnail = _lp.Icon as Bitmap;
            _description = lp.Name;
            _applySettings = click;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        private Bitmap _thumbnail;
        public Bitmap Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    OnPropertyChanged("Thumbnail");
                }
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private LayoutProperties _lp;
        public LayoutProperties LayoutProperty
        {
            get { return _lp; }
        }

        public Action OptionsAction
        {
            get;
            set;
        }

        /// <summary>
        /// OptionsAction must be assigned before this is called.
        /// </summary>
        internal void ImplementOptions()
        {
            OptionsAction();
        }

        private Action<LayoutProperties> _applySettings;
        private ICommand _applySetting;
        /// <summary>
        /// Built on first read and cached. The command parameter is ignored, and the callback
        /// always receives the layout this preset was built from, not anything passed by the
        /// caller.
        /// </summary>
        public ICommand ApplySettingCommand
        {
            get
            {
                if (_applySetting == null)
                {
                    // Note: Delegate command is a class with Action<object>
                    // as parameter which is passed to ICommand as ICommand
                    // is a handy way to call passing in a method
                    _applySetting = new DelegateCommand(
                                 param =>
                                 {
                                     this._applySettings(_lp);
                                 });
                }
                return _applySetting;
            }
        }
    }
}
