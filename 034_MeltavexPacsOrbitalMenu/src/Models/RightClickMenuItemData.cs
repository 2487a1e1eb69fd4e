/*
 * Observable row for a right-click menu that pairs a menu command item with an optional child item
 * and check and enable flags. Each setter raises PropertyChanged only on an actual change, and the
 * command items are compared by reference.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    #region Usings

    using Meltavex.Pacs.OrbitalMenu.Commands;
    using Meltavex.Shared.Messaging;

    #endregion

    public class RightClickMenuItemData : NotifyPropertyObject
    {
        #region Fields

        private OrbitalMenuCommandItem _commandItem;

        private OrbitalMenuCommandItem _childCommandItem;

        /// <summary>
        /// Defaults to false, so rows start unchecked.
        /// </summary>
        private bool _isChecked;

        private bool _isEnabled;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Each row gets its own RightClickMenuCheckCommand; the property stays settable, so a
        /// caller can replace it.
        /// </summary>
        public RightClickMenuItemData()
        {
            this.Command = new RightClickMenuCheckCommand();
        }

        #endregion

        #region Public Properties
        public RightClickMenuCheckCommand Command { get; set; }

        public OrbitalMenuCommandItem CommandItem
        {
            get
            {
                return this._commandItem;
            }
            set
            {
                if (value != this._commandItem)
                {
                    this._commandItem = value;
                    this.RaisePropertyChanged(() => this.CommandItem);
                }
            }
        }

        /// <summary>
        /// Setting CommandItem leaves this value unchanged, and the reverse also holds.
        /// </summary>
        public OrbitalMenuCommandItem ChildCommandItem
        {
            get
            {
                return this._childCommandItem;
            }
            set
            {
                if (value != this._childCommandItem)
                {
                    this._childCommandItem = value;
                    this.RaisePropertyChanged(() => this.ChildCommandItem);
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                if (value != this._isChecked)
                {
                    this._isChecked = value;
                    this.RaisePropertyChanged(() => this.IsChecked);
                }
            }
        }

        /// <summary>
        /// Starts false, unlike OrbitalMenuCommandItem.IsEnabled, so this flag reads false until a
        /// caller sets it.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                if (value != this._isEnabled)
                {
                    this._isEnabled = value;
                    this.RaisePropertyChanged(() => this.IsEnabled);
                }
            }
        }
        #endregion
    }
}
