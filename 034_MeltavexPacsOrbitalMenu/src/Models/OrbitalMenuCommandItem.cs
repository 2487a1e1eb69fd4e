/*
 * Observable model for one orbital-menu entry that holds display text, hint, icon, brush, command
 * and parameter, with a parent link and a child list forming a tree. Each observable setter raises
 * PropertyChanged only when the value changes. SetupForUseInMenu fills the derived fields from an
 * ICommandDataHelper and an IIconHelper, which MasterList supplies from the shared helper
 * instances when it inserts an item.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    #region Usings

    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Meltavex.Pacs.OrbitalMenu.Commands;
    using Meltavex.Pacs.WPFCommon.Helpers;

    using Meltavex.Pacs.WPFCommon.Interfaces;
    using Meltavex.Shared.Messaging;

    using OrbitalMenuCommand = Meltavex.Pacs.OrbitalMenu.Commands.OrbitalMenuCommand;

    #endregion

    public class OrbitalMenuCommandItem : NotifyPropertyObject, ICommandItem
    {
        /// <summary>
        /// Items start enabled, while RightClickMenuItemData's own IsEnabled starts false.
        /// </summary>
        private bool _isEnabled = true;
        public OrbitalMenuCommandItem Parent { get; set; }
        /// <summary>
        /// MasterList flattens this list, and a non-empty list makes SetupForUseInMenu pass the
        /// item itself as the parameter.
        /// </summary>
        public List<OrbitalMenuCommandItem> ChildrenCommands { get; set; }

        private string _displayTextHint;
        private bool _isChecked;
        private string _displayText;
        private string _toolTip;
        private ControlTemplate _iconSource;
        private Brush _brush;
        private ICommand _commandToRun;
        private object _commandParameter;

        public string DisplayTextHint
        {
            get
            {
                return this._displayTextHint;
            }
            set
            {
                if (value != this._displayTextHint)
                {
                    this._displayTextHint = value;
                    this.RaisePropertyChanged(() => this.DisplayTextHint);
                }
            }
        }
        
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                if (this._isEnabled != value)
                {
                    this._isEnabled = value;
                    this.RaisePropertyChanged(() => this.IsEnabled);
                }
            }
        }

        /// <summary>
        /// Plain auto-properties that raise no notification; SetupForUseInMenu overwrites TagName.
        /// </summary>
        public string CommandIdentifier { get; set; }
        public string GestureText { get; set; }
        public string TagName { get; set; }

        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                if (this._isChecked != value)
                {
                    this._isChecked = value;
                    this.RaisePropertyChanged(() => this.IsChecked);
                }
            }
        }

        public string DisplayText
        {
            get
            {
                return this._displayText;
            }
            set
            {
                if (value != this._displayText)
                {
                    this._displayText = value;
                    this.RaisePropertyChanged(() => this.DisplayText);
                }
            }
        }
        public string ToolTip
        {
            get
            {
                return this._toolTip;
            }
            set
            {
                if (this._toolTip != value)
                {
                    this._toolTip = value;
                    this.RaisePropertyChanged(() => this.ToolTip);
                }
            }
        }

        /// <summary>
        /// The template, command and parameter are compared by reference, so assigning an equal but
        /// distinct object still raises a notification; Brush below uses Equals instead.
        /// </summary>
        public ControlTemplate IconSource
        {
            get
            {
                return this._iconSource;
            }
            set
            {
                if (value != this._iconSource)
                {
                    this._iconSource = value;
                    this.RaisePropertyChanged(() => this.IconSource);
                }
            }
        }

        public Brush Brush
        {
            get { return this._brush; }
            set
            {
                if (!Equals(this._brush, value))
                {
                    this._brush = value;
                    this.RaisePropertyChanged(() => this.Brush);
                }
            }
        }

        public ICommand CommandToRun
        {
            get
            {
                return this._commandToRun;
            }
            set
            {
                if (value != this._commandToRun)
                {
                    this._commandToRun = value;
                    this.RaisePropertyChanged(() => this.CommandToRun);
                }
            }
        }

        public object CommandParameter
        {
            get
            {
                return this._commandParameter;
            }
            set
            {
                if (value != this._commandParameter)
                {
                    this._commandParameter = value;
                    this.RaisePropertyChanged(() => this.CommandParameter);
                }
            }
        }
        
        /// <summary>
        /// Does nothing unless commandDataHelper is non-null and supports this item. Otherwise it
        /// strips underscores from DisplayText ("_File_Open" becomes "FileOpen", and empty becomes
        /// null) and fetches the hint. It maps a command only when none was preset, then sets
        /// TagName, the translated parameter and the icon. iconHelper is not null-checked and must
        /// be supplied.
        /// </summary>
        public void SetupForUseInMenu(ICommandDataHelper commandDataHelper, IIconHelper iconHelper)
        {
            if (commandDataHelper != null && commandDataHelper.SupportsCommand(this))
            {
                this.DisplayText = !string.IsNullOrEmpty(this.DisplayText) ? this.DisplayText.Replace("_", "") : null;
                this.DisplayTextHint = commandDataHelper.Hint(this.CommandIdentifier);

                //Needed for extended commands in xml
                if (this.CommandToRun == null)
                {
                    this.CommandToRun = commandDataHelper.CommandMapping(this.CommandIdentifier);
                }

                this.TagName = commandDataHelper.TagName(this.CommandIdentifier);
                this.CommandParameter = commandDataHelper.TranslateIdentifier(this.CommandIdentifier);

                // The key comes from IconName; OrbitalIconHelper returns null only for an empty
                // key and a blank template for an unknown one.
                this.IconSource = iconHelper.FindIconResource(commandDataHelper.IconName(this.CommandIdentifier));

                // An item with both a command and children becomes its own parameter, replacing
                // the translated identifier, so this step must stay after that assignment. For
                // example, a "FileHandling" item with children maps to MenuCommand and receives
                // itself as the parameter.
                if (this.CommandToRun != null)
                {
                    if (this.ChildrenCommands != null && this.ChildrenCommands.Count > 0)
                    {
                        this.CommandParameter = this;
                    }
                }
            }
        }
    }
}
