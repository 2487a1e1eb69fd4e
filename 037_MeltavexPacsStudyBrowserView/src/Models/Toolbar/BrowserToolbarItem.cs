/*
 * Holds the layout state of one study browser toolbar button on top of CommandItem: margins,
 * visibilities, orientation, text rotation and sizes for the button template to bind to. Each
 * setter raises a change notification only when the value really differs. UpdateSize raises the
 * size-related notifications again without changing any value. UpdateBackgroundColor replaces the
 * inherited brush with the theme brush, but only for the five priority buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Meltavex.Pacs.WPFCommon.Models;

namespace Meltavex.Pacs.StudyBrowserView.Models.Toolbar
{
    /// <summary>
    /// A study browser toolbar button: the command item plus how its image and text are laid out.
    /// </summary>
    public class BrowserToolbarItem : CommandItem
    {
        #region Fields

        /// <summary>
        /// Thickness, Visibility and Orientation fields start at their type defaults until a layout
        /// sets them: zero margins, Visible and Horizontal.
        /// </summary>
        private Thickness _firstTextMargin;
        private Thickness _lastTextMargin;
        private Thickness _imageMargin;
        private Thickness _toolbarMargin;
        private Visibility _firstTextVisible;
        private Visibility _lastTextVisible;
        private Visibility _imageVisibility;
        private Orientation _imageTextOrientation;
        /// <summary>
        /// Zero by default, so the text is not rotated until a layout sets a value.
        /// </summary>
        private double _textRotation;
        /// <summary>
        /// The defaults are 12 for the text and 16 for the image. UpdateSize announces both again,
        /// so the bound button reads them after a scale change.
        /// </summary>
        private double _fontSize = 12;
        private double _imageSize = 16;

        #endregion

        #region Properties

        /// <summary>
        /// Every property here follows the same pattern: compare, store, then notify through an
        /// expression, so the notification name follows a rename of the property.
        /// </summary>
        public Thickness FirstTextMargin
        {
            get { return _firstTextMargin; }
            set
            {
                // Thickness equality compares all four sides, so assigning a margin equal to the
                // current one raises nothing.
                if (_firstTextMargin != value)
                {
                    _firstTextMargin = value;
                    RaisePropertyChanged(() => FirstTextMargin);
                }
            }
        }

        public Thickness LastTextMargin
        {
            get { return _lastTextMargin; }
            set
            {
                if (_lastTextMargin != value)
                {
                    _lastTextMargin = value;
                    RaisePropertyChanged(() => LastTextMargin);
                }
            }
        }

        public Thickness ImageMargin
        {
            get { return _imageMargin; }
            set
            {
                if (_imageMargin != value)
                {
                    _imageMargin = value;
                    RaisePropertyChanged(() => ImageMargin);
                }
            }
        }

        public Thickness ToolbarMargin
        {
            get { return _toolbarMargin; }
            set
            {
                if (_toolbarMargin != value)
                {
                    _toolbarMargin = value;
                    RaisePropertyChanged(() => ToolbarMargin);
                }
            }
        }

        public Visibility FirstTextVisible
        {
            get { return _firstTextVisible; }
            set
            {
                if (_firstTextVisible != value)
                {
                    _firstTextVisible = value;
                    RaisePropertyChanged(() => FirstTextVisible);
                }
            }
        }

        public Visibility LastTextVisible
        {
            get { return _lastTextVisible; }
            set
            {
                if (_lastTextVisible != value)
                {
                    _lastTextVisible = value;
                    RaisePropertyChanged(() => LastTextVisible);
                }
            }
        }

        public Visibility ImageVisibility
        {
            get { return _imageVisibility; }
            set
            {
                if (_imageVisibility != value)
                {
                    _imageVisibility = value;
                    RaisePropertyChanged(() => ImageVisibility);
                }
            }
        }

        public Orientation ImageTextOrientation
        {
            get { return _imageTextOrientation; }
            set
            {
                if (_imageTextOrientation != value)
                {
                    _imageTextOrientation = value;
                    RaisePropertyChanged(() => ImageTextOrientation);
                }
            }
        }

        public double TextRotation
        {
            get { return _textRotation; }
            set
            {
                // This is an exact double comparison: any difference raises a notification, and an
                // identical value raises none.
                if (_textRotation != value)
                {
                    _textRotation = value;
                    RaisePropertyChanged(() => TextRotation);
                }
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    RaisePropertyChanged(() => FontSize);
                }
            }
        }

        public double ImageSize
        {
            get { return _imageSize; }
            set
            {
                if (_imageSize != value)
                {
                    _imageSize = value;
                    RaisePropertyChanged(() => ImageSize);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The priority buttons are drawn in the theme's background (see SetupForUseInToolbar), so
        /// they follow a theme change; the other buttons keep their own colour.
        /// </summary>
        public void UpdateBackgroundColor(Brush themeBackgroundBrush)
        {
            // CommandIdentifier is matched by exact, case-sensitive comparison. Any other
            // identifier leaves Brush unchanged, and for these five the given brush is assigned as
            // it is.
            if (CommandIdentifier == "StudyBrowser_PriorityRoutine" ||
                CommandIdentifier == "StudyBrowser_PriorityStat" ||
                CommandIdentifier == "StudyBrowser_PriorityHigh" ||
                CommandIdentifier == "StudyBrowser_PriorityMedium" ||
                CommandIdentifier == "StudyBrowser_PriorityLow")
                Brush = themeBackgroundBrush;
        }

        /// <summary>
        /// Tells the bound button to measure its text and image again after the size scale changed.
        /// </summary>
        public void UpdateSize()
        {
            // These are raised without a value change so the bindings read FontSize, ImageSize and
            // ToolbarMargin again. The other margins, visibilities and the rotation are not
            // announced.
            RaisePropertyChanged(() => FontSize);
            RaisePropertyChanged(() => ImageSize);
            RaisePropertyChanged(() => ToolbarMargin);
        }

        #endregion
    }
}
