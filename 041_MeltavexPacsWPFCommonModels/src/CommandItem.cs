/*
 * Holds one command entry for a menu or toolbar: its text, icon, colour, check state and the
 * command that it runs, with change notification so bound controls stay current. The two setup
 * methods look up the command, tag, parameter and icon from the helpers, keyed on
 * CommandIdentifier. CommandIdentifier must therefore be set before either method is called. The
 * toolbar variant also picks a brush from the item's position, with fixed colours for a few
 * identifiers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Meltavex.Pacs.WPFCommon.Helpers;
using Meltavex.Pacs.WPFCommon.Interfaces;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.WPFCommon.Models
{
    public class CommandItem : NotifyPropertyObject, ICommandItem
    {
        #region Fields

        // WPF-typed values are held as object: Mono, which has no WPF, cannot load a class whose
        // fields have WPF types, and WinForms menus build these items too.
        private object _iconSource;
        private string _displayText;
        private object _color;
        private bool _isChecked;
        private ICommand _commandToRun;
        private string _toolTip;
        private object _brush;
        private object _bitmapSource;

        #endregion

        #region Properties

        public string CommandIdentifier { get; set; }
        public List<CommandItem> ChildrenCommands { get; set; }
        public string GestureText { get; set; }
        public string TagName { get; set; }
        /// <summary>
        /// Storage behind CommandParameter; assigning it directly skips the PropertyChanged event
        /// that the CommandParameter setter raises.
        /// </summary>
        public object _commandParameter { get; set; }

        /// <summary>
        /// Like the other notifying setters, this raises PropertyChanged only when the value
        /// actually changes, so re-assigning the current value sends no notification.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        /// <summary>
        /// The getter casts the stored object back to ControlTemplate, and the setter compares by
        /// reference, so a different template instance with the same content still raises a
        /// notification.
        /// </summary>
        public ControlTemplate IconSource
        {
            get { return (ControlTemplate)_iconSource; }
            set
            {
                if (value != _iconSource)
                {
                    _iconSource = value;
                    RaisePropertyChanged(() => IconSource);
                }
            }
        }

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                if (value != _displayText)
                {
                    _displayText = value;
                    RaisePropertyChanged(() => DisplayText);
                }
            }
        }

        /// <summary>
        /// Reading never returns null: an unset or null colour reads as Transparent.
        /// </summary>
        public Color? Color
        {
            get { return (Color?)_color ?? System.Windows.Media.Colors.Transparent; }

            set
            {
                // Compares as nullable colours, so setting null on an unset item does nothing, and
                // setting a colour on an unset item counts as a change.
                if (value != (Color?)_color)
                {
                    _color = value;
                    // No notification is raised for Color itself; listeners see the change through
                    // the Brush notification that this assignment triggers, and a null colour
                    // yields a transparent brush.
                    Brush = new SolidColorBrush((Color?)_color ?? System.Windows.Media.Colors.Transparent);
                }
            }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                if (_toolTip != value)
                {
                    _toolTip = value;
                    RaisePropertyChanged(() => ToolTip);
                }
            }
        }

        public ICommand CommandToRun
        {
            get { return _commandToRun; }
            set
            {
                if (value != _commandToRun)
                {
                    _commandToRun = value;
                    RaisePropertyChanged(() => CommandToRun);
                }
            }
        }

        public object CommandParameter
        {
            get { return _commandParameter; }
            set
            {
                if (value != _commandParameter)
                {
                    _commandParameter = value;
                    RaisePropertyChanged(() => CommandParameter);
                }
            }
        }

        public int Index { get; set; }

        public Brush Brush
        {
            get { return (Brush)_brush; }
            set
            {
                // object.Equals treats two nulls as equal, so clearing an already empty brush
                // raises nothing.
                if (!Equals(_brush, value))
                {
                    _brush = value;
                    RaisePropertyChanged(() => Brush);
                }
            }
        }

        public ImageSource BitmapSource
        {
            get { return (ImageSource)_bitmapSource; }
            set
            {
                if (_bitmapSource != value)
                {
                    _bitmapSource = value;
                    RaisePropertyChanged(() => BitmapSource);
                }
            }
        }

        /// <summary>
        /// One value shared by every CommandItem, with no change notification; it is read only when
        /// SetupForUseInToolbar runs, so it must be set before that call to affect priority items,
        /// and if it is unset those items get a null Brush.
        /// </summary>
        public static Brush CurrentThemeBackgroundBrush { get { return (Brush)_currentThemeBackgroundBrush; } set { _currentThemeBackgroundBrush = value; } }
        private static object _currentThemeBackgroundBrush;

        #endregion

        public CommandItem()
        {
        }

        /// <summary>
        /// Menu items keep their text unchanged and get no positional colour, unlike the toolbar
        /// setup.
        /// </summary>
        public void SetupForUseInMenu(ICommandDataHelper commandDataHelper, IIconHelper iconHelper)
        {
            CommandToRun = commandDataHelper.CommandMapping(CommandIdentifier);
            TagName = commandDataHelper.TagName(CommandIdentifier);
            CommandParameter = commandDataHelper.TranslateIdentifier(CommandIdentifier);
            // With no tag, IsChecked keeps whatever value it already had rather than being reset.
            if (!string.IsNullOrEmpty(TagName))
            {
                IsChecked = commandDataHelper.IsItemVisible(TagName);
            }
            IconSource = iconHelper.FindIconResource(commandDataHelper.IconName(CommandIdentifier));
        }

        /// <summary>
        /// i is the item's position and picks its colour; a negative i gives a negative remainder
        /// and an out-of-range index.
        /// </summary>
        public void SetupForUseInToolbar(ICommandDataHelper commandDataHelper, IIconHelper iconHelper, int i)
        {
            // Strips WPF access-key underscores, since toolbar buttons show the text without them;
            // DisplayText must not be null here or Replace throws.
            DisplayText = DisplayText.Replace("_", "");

            CommandToRun = commandDataHelper.CommandMapping(CommandIdentifier);
            TagName = commandDataHelper.TagName(CommandIdentifier);
            CommandParameter = commandDataHelper.TranslateIdentifier(CommandIdentifier);
            IconSource = iconHelper.FindIconResource(commandDataHelper.IconName(CommandIdentifier));
            // Cycles through the first twelve colours, for example i = 13 gives 13 % 12 = 1, the
            // second entry, so items 1 and 13 share a colour.
            Brush = new SolidColorBrush(ColorMap._colorMap[i % 12]);


            // These checks run after the positional brush is set, so for these identifiers the
            // fixed colour replaces it.
            if (CommandIdentifier == "StudyBrowser_Exit")
                Brush = new SolidColorBrush(ColorMap._colorMap[12]);
            if (CommandIdentifier == "StudyBrowser_StudyVerified")
                Brush = new SolidColorBrush(ColorMap._colorMap[14]);

            // Priority commands take the shared theme background, so they carry no colour of their
            // own and blend with the current theme.
            if (CommandIdentifier == "StudyBrowser_PriorityRoutine" ||
                CommandIdentifier == "StudyBrowser_PriorityStat" ||
                CommandIdentifier == "StudyBrowser_PriorityHigh" ||
                CommandIdentifier == "StudyBrowser_PriorityMedium" ||
                CommandIdentifier == "StudyBrowser_PriorityLow")
                Brush = CurrentThemeBackgroundBrush;
        }

        /// <summary>
        /// Entries 0 to 11 form the positional rotation; entries 12 and 14 are kept for the exit
        /// and verified commands.
        /// </summary>
        // In a class of its own so that its initializer (WPF colours) runs only when a toolbar
        // item is coloured: CommandItem itself is built for WinForms menus too, where Mono has no WPF.
        private static class ColorMap { internal static readonly Color[] _colorMap = { System.Windows.Media.Color.FromRgb(222, 122, 13), System.Windows.Media.Color.FromRgb(122, 105, 205), System.Windows.Media.Color.FromRgb(211, 154, 16), System.Windows.Media.Color.FromRgb(117, 159, 192), System.Windows.Media.Color.FromRgb(108, 135, 22), System.Windows.Media.Color.FromRgb(188, 101, 143), System.Windows.Media.Color.FromRgb(129, 190, 176), System.Windows.Media.Color.FromRgb(156, 145, 128), System.Windows.Media.Color.FromRgb(147, 159, 218), System.Windows.Media.Color.FromRgb(163, 164, 98), System.Windows.Media.Color.FromRgb(86, 117, 169), System.Windows.Media.Color.FromRgb(152, 64, 128), System.Windows.Media.Color.FromRgb(163, 59, 59), System.Windows.Media.Color.FromRgb(75, 75, 75), System.Windows.Media.Color.FromRgb(102, 170, 113), System.Windows.Media.Color.FromRgb(203, 203, 203), System.Windows.Media.Color.FromArgb(0, 0, 0, 0), System.Windows.Media.Color.FromRgb(144, 136, 117), System.Windows.Media.Color.FromRgb(63, 63, 63), System.Windows.Media.Color.FromRgb(75, 151, 67), System.Windows.Media.Color.FromRgb(99, 47, 98), System.Windows.Media.Color.FromRgb(155, 30, 51), System.Windows.Media.Color.FromRgb(74, 81, 162) }; }
    }
}
