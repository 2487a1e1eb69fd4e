/*
 * Base for the orbital menu's buttons. It holds the OrbitalMenuCommandItem a button represents,
 * plus press and drag state that subclasses update in their mouse handlers. Whenever CommandItem
 * changes, the change callback sets Disabled and then calls the virtual SetupCommand, where
 * subclasses bind their command to the item. Clicks run only while the item exists and is enabled.
 */
using Meltavex.Pacs.OrbitalMenu.Commands;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    public abstract class GenericButton : Button
    {
        /// <summary>
        /// Press, drag and anchor state written by subclass mouse handlers; their mouse-up handlers
        /// clear the flags.
        /// </summary>
        protected bool _rightMouseDown;
        protected bool _leftMouseDown;
        protected bool _dragging;
        protected Point _dragLocation;

        /// <summary>
        /// Distance a press must travel before a subclass treats it as a drag; subclasses may
        /// replace it in their constructors.
        /// </summary>
        protected double _dragThreshold = 10;


        public GenericButton()
        {


        }

        #region "Properties"
        /// <summary>
        /// The default OrbitalMenuCommandItem is created once at registration and shared by every
        /// button with no value set. The change callback does not run for that default, so
        /// SetupCommand first runs when a value is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty CommandItemProperty =
            DependencyProperty.Register(
                "CommandItem",
                typeof(OrbitalMenuCommandItem),
                typeof(GenericButton),
                new FrameworkPropertyMetadata(
                    new OrbitalMenuCommandItem(),
                    FrameworkPropertyMetadataOptions.AffectsArrange,
                    new PropertyChangedCallback(OnCommandItemChanged))
                );
        public OrbitalMenuCommandItem CommandItem
        {
            get
            {
                return (OrbitalMenuCommandItem)GetValue(CommandItemProperty);
            }

            set
            {
                SetValue(CommandItemProperty, value);
            }
        }

        public static readonly DependencyProperty IndicatorColorProperty =
            DependencyProperty.Register(
                "IndicatorColor",
                typeof(Brush),
                typeof(GenericButton),
                new FrameworkPropertyMetadata(
                    new SolidColorBrush(Colors.Transparent),
                    FrameworkPropertyMetadataOptions.AffectsRender)
                );
        public Brush IndicatorColor
        {
            get
            {
                return (Brush)GetValue(IndicatorColorProperty);
            }

            set
            {
                SetValue(IndicatorColorProperty, value);
            }
        }


        /// <summary>
        /// Defaults to true. The callback sets it to false when a non-null item is assigned and to
        /// true when the item becomes null. It is separate from UIElement.IsEnabled.
        /// </summary>
        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register(
                "Disabled",
                typeof(bool),
                typeof(GenericButton),
                new FrameworkPropertyMetadata(true)
                );

        public bool Disabled
        {
            get
            {
                return (bool)GetValue(DisabledProperty);
            }
            set
            {
                SetValue(DisabledProperty, value);
            }
        }
        #endregion //"Properties"

        #region "Events"
        /// <summary>
        /// Skipping base.OnClick means Click is not raised and Command is not executed when the
        /// item is missing or disabled.
        /// </summary>
        protected override void OnClick()
        {
            if (null != this.CommandItem && this.CommandItem.IsEnabled)
            {
                base.OnClick();
            }
        }

        protected static void OnCommandItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GenericButton button = (GenericButton)d;
            button.Disabled = (null != e.NewValue) ? false : true;

            OrbitalMenuCommandItem oldItem = (OrbitalMenuCommandItem)e.OldValue;
            OrbitalMenuCommandItem newItem = (OrbitalMenuCommandItem)e.NewValue;

            if (null == newItem &&
                !System.Windows.Data.BindingOperations.IsDataBound(button, CommandItemProperty))
            {
                OrbitalMenuCommandItem item = new OrbitalMenuCommandItem();
            }

            // Runs for null and non-null items alike; each override shown checks CommandItem for
            // null itself.
            button.SetupCommand();
        }

        #endregion "Events"
        /// <summary>
        /// Sets up the link between this generic button and the OrbitalMenuCommand item.
        /// </summary>
        protected virtual void SetupCommand()
        {

        }
    }


}
