/*
 * Arc button for the main-menu expander that adds a caret angle and an expanded visibility to
 * ArcButtonBase. Both are AffectsRender dependency properties, so changing either triggers a new
 * render.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    #region Usings

    using System.Windows;

    #endregion

    public class MainMenuExpanderModel : ArcButtonBase
    {
        #region Static Fields

        /// <summary>
        /// Registered as "CarrotAngle", the name that XAML and bindings must use rather than the
        /// field name.
        /// </summary>
        public static readonly DependencyProperty CarrotAngleAngleProperty =
          DependencyProperty.Register(
            "CarrotAngle",
            typeof(double),
            typeof(MainMenuExpanderModel),
            new FrameworkPropertyMetadata(
              4.71238898038469, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Holds a Visibility rather than a bool, and starts as Hidden.
        /// </summary>
        public static readonly DependencyProperty ExpandedProperty =
          DependencyProperty.Register(
            "Expanded",
            typeof(Visibility),
            typeof(MainMenuExpanderModel),
            new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Public Properties

        public double CarrotAngle
        {
            get
            {
                return (double)GetValue(CarrotAngleAngleProperty);
            }
            set
            {
                SetValue(CarrotAngleAngleProperty, value);
            }
        }
        public Visibility Expanded
        {
            get { return (Visibility)GetValue(ExpandedProperty); }
            set { SetValue(ExpandedProperty, value); }
        }

        #endregion
    }
}
