/*
 * Holds the brushes that PropertyChanged listeners read and swaps them when the color theme
 * changes. The constructor loads BlueGrayColorSet and registers with ThemesMediator for
 * ColorThemeChanged. Each message whose payload is an IColorSet is passed to CopyColors, which
 * assigns all eight brushes through the property setters. Each setter raises PropertyChanged only
 * when the new brush differs from the stored one, so only properties that actually changed produce
 * notifications.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Shared.Messaging;
using Meltavex.Pacs.StudyBrowserView.Messages;
using System.Windows.Media;
using System.Windows;

namespace Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors
{
    public class CurrentColors : NotifyPropertyObject
    {
        /// <summary>
        /// These fields are written only through the matching property setters, which keeps change
        /// notifications in step with the stored values.
        /// </summary>
        private Brush _themeForegroundBrush;
        private Brush _themeBackgroundBrush;
        private Brush _themeTextBrush;
        private Brush _themeDataGridRow1Brush;
        private Brush _themeDataGridRow2Brush;
        private Brush _themeDataGridTextBrush;
        private Brush _themeSelectedRowBrush;
        private Brush _themeFilterTextBrush;

        public Brush ThemeForeGroundBrush { 
            get { return _themeForegroundBrush; }
            set
            {
                // The static object.Equals accepts null on either side, so setting null over null
                // raises nothing, while null over a brush, or a brush over null, raises the event.
                if (!Equals(_themeForegroundBrush, value))
                {
                    _themeForegroundBrush = value;
                    RaisePropertyChanged(() => ThemeForeGroundBrush);
                }
            }
        }
        public Brush ThemeBackGroundBrush {
            get { return _themeBackgroundBrush; }
            set
            {
                if (!Equals(_themeBackgroundBrush, value))
                {
                    _themeBackgroundBrush = value;
                    RaisePropertyChanged(() => ThemeBackGroundBrush);
                } 
            }
        }
        public Brush ThemeTextBrush {
            
            get { return _themeTextBrush; }
            set
            {
                if (!Equals(_themeTextBrush, value))
                {
                    _themeTextBrush = value;
                    RaisePropertyChanged(() => ThemeTextBrush);
                }
            }
        }
        public Brush ThemeDataGridRow1Brush {
            get { return _themeDataGridRow1Brush; }
            set
            {
                if (!Equals(_themeDataGridRow1Brush, value))
                {
                    _themeDataGridRow1Brush = value;
                    RaisePropertyChanged(() => ThemeDataGridRow1Brush);
                } 
            }
        }
        public Brush ThemeDataGridRow2Brush {
            get { return _themeDataGridRow2Brush; }
            set
            {
                if (!Equals(_themeDataGridRow2Brush, value))
                {
                    _themeDataGridRow2Brush = value;
                    RaisePropertyChanged(() => ThemeDataGridRow2Brush);
                } 
            }
        }
        public Brush ThemeDataGridTextBrush {
            get { return _themeDataGridTextBrush; }
            set
            {
                if(!Equals(_themeDataGridTextBrush, value))
                {
                    _themeDataGridTextBrush = value;
                    RaisePropertyChanged(() => ThemeDataGridTextBrush);
                } 
            }
        }
        public Brush ThemeSelectedRowBrush
        {
            get { return _themeSelectedRowBrush; }
            set
            {
                if (!Equals(_themeSelectedRowBrush, value))
                {
                    _themeSelectedRowBrush = value;
                    RaisePropertyChanged(() => ThemeSelectedRowBrush);
                }
            }
        }

        public Brush ThemeFilterTextBrush
        {
            get { return _themeFilterTextBrush; }
            set
            {
                if (_themeFilterTextBrush != value)
                {
                    _themeFilterTextBrush = value;
                    RaisePropertyChanged(() => ThemeFilterTextBrush);
                }
            }
        }

        /// <summary>
        /// The initial colors are copied before registering, so the object holds a complete palette
        /// even if no theme message is ever sent.
        /// </summary>
        public CurrentColors()
        {
            CopyColors(BlueGrayColorSet.Instance);
            ThemesMediator.Instance.Register(ThemesMediatorMessages.ColorThemeChanged, OnColorThemeChanged);
        }

        /// <summary>
        /// A payload that is null or is not an IColorSet is ignored, and the current brushes stay
        /// as they are.
        /// </summary>
        void OnColorThemeChanged(object obj)
        {
            var colors = obj as IColorSet;
            
            if (colors!=null)
                CopyColors(colors);
           
        }

        /// <summary>
        /// Assigns references to the color set's own Brush objects, so this instance shares them
        /// with the singleton. A later assignment to a color set's property is not seen here until
        /// CopyColors runs again. colors must not be null, because the first read would throw
        /// NullReferenceException. Passing the set that is already in use raises no events, because
        /// every brush equals itself.
        /// </summary>
        public void CopyColors(IColorSet colors)
        {
            ThemeForeGroundBrush = colors.ThemeForeGroundBrush;
            ThemeBackGroundBrush = colors.ThemeBackGroundBrush;
            ThemeTextBrush = colors.ThemeTextBrush;
            ThemeDataGridRow1Brush = colors.ThemeDataGridRow1Brush;
            ThemeDataGridRow2Brush = colors.ThemeDataGridRow2Brush;
            ThemeDataGridTextBrush = colors.ThemeDataGridTextBrush;
            ThemeSelectedRowBrush = colors.ThemeSelectedRowBrush;
            ThemeFilterTextBrush = colors.ThemeFilterTextBrush;
        }
    }
}
