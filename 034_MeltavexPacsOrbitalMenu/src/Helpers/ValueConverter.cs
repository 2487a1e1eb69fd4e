/*
 * WPF binding converters for an orbital menu. Each one turns a bound value into something the view
 * can show: a collection plus a path becomes a command item, a string becomes an icon template, a
 * bool becomes a style, a menu item becomes a brush, and a button becomes a positioned gradient.
 * Only the icon converter keeps state, a resource dictionary it loads once per instance. Every
 * ConvertBack throws NotSupportedException, so these bindings must be one-way. The command-item
 * converter changes the collection it is bound to.
 */
using Meltavex.Pacs.OrbitalMenu.DrawElements;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.WPFCommon.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Meltavex.Pacs.OrbitalMenu.Helpers
{
  public class ListPathToCommandItemConverter : IValueConverter
  {
    /// <summary>
    /// Returns the first non-null item whose CommandIdentifier equals the converter parameter. If
    /// there is none, it builds a new item, names it through OrbitalMenuHelper.GetFriendlyName and
    /// appends it to the bound collection. Later calls with the same path then find that item
    /// instead of adding another one.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      try
      {
        OrbitalMenuCommandItem ret = null;
        ObservableCollection<OrbitalMenuCommandItem> menuToCheck = value as ObservableCollection<OrbitalMenuCommandItem>;
        var path = parameter as string;
        if (menuToCheck != null && !string.IsNullOrEmpty(path))
        {
          ret = menuToCheck.Where(t => t != null && t.CommandIdentifier.Equals(path)).FirstOrDefault();
          if (ret == null)
          {
            ret = new OrbitalMenuCommandItem() { CommandIdentifier = path };
            ret.DisplayText = OrbitalMenuHelper.GetFriendlyName(ret);
            // Adding to an ObservableCollection raises CollectionChanged, so other bindings on
            // this collection refresh while this conversion is still running.
            menuToCheck.Add(ret);
          }

          return ret;
        }
        else
        {
          // The value was not this collection type, or the parameter was null, not a string, or
          // empty.
          return null;
        }
      }
      catch (Exception)
      {
      }
      // If the lookup, the naming or the add throws, the exception ends here and the target gets
      // null.
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
  public class StringToTaxonomyControlTemplateIcon : IValueConverter
  {
    /// <summary>
    /// Loaded from the pack URI when the converter instance is built; every Convert call on this
    /// instance reads this same dictionary.
    /// </summary>
    ResourceDictionary _resourceDictionary = new ResourceDictionary() { Source = new Uri("pack://application:,,,/Meltavex.Pacs.OrbitalMenu;component/Views/Icons/TaxonomyIcons.xaml", UriKind.RelativeOrAbsolute) };

    #region IValueConverter Members
    /// <summary>
    /// Maps a string key to a ControlTemplate. A non-string or empty value gives null. An unknown
    /// key falls back to "IconNotFound" if present, otherwise to a new empty template. Example: "X"
    /// is absent and "IconNotFound" exists, so the result is the "IconNotFound" template.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      ControlTemplate retTemplate = null;

      string path = "";
      if (value is string)
      {
        path = value as string;
      }
      if (!string.IsNullOrEmpty(path))
      {
        if (_resourceDictionary.Contains(path))
        {
          retTemplate = (ControlTemplate)_resourceDictionary[path];
        }
        else
        {
          retTemplate = new ControlTemplate();
          if (_resourceDictionary.Contains("IconNotFound"))
          {
            retTemplate = (ControlTemplate)_resourceDictionary["IconNotFound"];
          }
        }
      }
      return retTemplate;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
    #endregion
  }
  public class StyleConverter : IValueConverter
  {
    /// <summary>
    /// The parameter's type picks the pair of style keys and the bool picks one of the pair. For
    /// example, true with an OrbitalButton gives "GreyOrbitalMenuItemButtonSelected", and false
    /// with a MenuButton gives "GreyLightMenuButtonDisabled". TryFindResource gives null for a
    /// missing key, and so does any other parameter type or a non-bool value.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is bool)
      {
        if (parameter is OrbitalButton)
        {
          bool highlight = (bool)value;
          OrbitalButton button = parameter as OrbitalButton;

          if (highlight)
          {
            return (Style)button.TryFindResource("GreyOrbitalMenuItemButtonSelected");
          }
          else
          {
            return (Style)button.TryFindResource("GreyOrbitalMenuItemButton");
          }
        }
        else if (parameter is MenuButton)
        {
          bool enabled = (bool)value;
          MenuButton theButton = parameter as MenuButton;

          if (enabled)
          {
            return (Style)theButton.TryFindResource("GreyLightMenuButton");
          }
          else
          {
            return (Style)theButton.TryFindResource("GreyLightMenuButtonDisabled");
          }
        }
      }
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// type checker and converter for parent menu items
  /// </summary>
  public class OrbitalMenuCommandItemToBrush : IValueConverter, IMultiValueConverter
  {
    /// <summary>
    /// Uses the item's own Brush. Otherwise it walks the Parent chain to the first ancestor that
    /// has a Brush. Example: the item and its parent have none and the grandparent has red, so the
    /// result is red. Items with empty DisplayText, or with no brush anywhere in the chain, give
    /// Transparent. Brushes must be SolidColorBrush, because of the casts.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      SolidColorBrush theBrush = Brushes.Transparent;
      OrbitalMenuCommandItem theMenuItem = value as OrbitalMenuCommandItem;
      if (theMenuItem != null && !string.IsNullOrEmpty(theMenuItem.DisplayText))
      {
        if (theMenuItem.Brush != null)
        {
          theBrush = (SolidColorBrush)theMenuItem.Brush;
        }
        else if (theMenuItem.Parent != null)
        {
          OrbitalMenuCommandItem parent = theMenuItem.Parent;
          while (parent != null && parent.Brush == null)
          {
            parent = parent.Parent;
          }
          if (parent != null)
          {
            theBrush = (SolidColorBrush)parent.Brush;
          }
        }
      }
      return theBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// In the multi-binding form, values[0] is the item and values[1] is where the ancestor walk
    /// starts, including values[1] itself. Without a second value, an item that has no brush of its
    /// own gives Transparent.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      SolidColorBrush theBrush = Brushes.Transparent;
      OrbitalMenuCommandItem theMenuItem = values[0] as OrbitalMenuCommandItem;
      if (theMenuItem != null && !string.IsNullOrEmpty(theMenuItem.DisplayText))
      {
        if (theMenuItem.Brush != null)
        {
          theBrush = (SolidColorBrush)theMenuItem.Brush;
        }
        else if (values.Length > 1 && values[1] is OrbitalMenuCommandItem)
        {
          OrbitalMenuCommandItem parent = values[1] as OrbitalMenuCommandItem;
          while (parent != null && parent.Brush == null)
          {
            parent = parent.Parent;
          }
          if (parent != null)
          {
            theBrush = (SolidColorBrush)parent.Brush;
          }
        }
      }
      return theBrush;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class ArcBaseToGradientConverter : IValueConverter
  {
    /// <summary>
    /// Moves the parameter brush onto the button: the gradient origin and centre go to the button's
    /// Center, translated by the ArcCenterToOrbitCenter offset. The parameter instance itself is
    /// changed and returned, so bindings sharing that parameter share one brush with the last
    /// conversion's settings.
    /// </summary>
    public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (value != null && parameter != null && value is OrbitalButton && parameter is RadialGradientBrush)
      {
        OrbitalButton theButton = value as OrbitalButton;
        RadialGradientBrush baseBrush = parameter as RadialGradientBrush;
        TransformGroup trans = new TransformGroup();

        Vector offset = OrbitalMenuHelper.ArcCenterToOrbitCenter(theButton);
        trans.Children.Add(new TranslateTransform(offset.X, offset.Y));

        baseBrush.GradientOrigin = theButton.Center;
        baseBrush.Center = theButton.Center;
        baseBrush.SpreadMethod = GradientSpreadMethod.Pad;
        baseBrush.Transform = trans;
        return baseBrush;
      }
      else
      {
        // Used when the value is not an OrbitalButton or the parameter is not a
        // RadialGradientBrush: a new horizontal gradient (angle 0).
        return new LinearGradientBrush(Colors.AliceBlue, Colors.Blue, 0);
      }
    }

    public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
  public class OrbitalButtonToShadedArcControlTemplate : IValueConverter
  {
    /// <summary>
    /// Performs the same steps as ArcBaseToGradientConverter and returns the brush, not a
    /// ControlTemplate. The same shared-parameter behaviour applies.
    /// </summary>
    public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (value != null && parameter != null && value is OrbitalButton && parameter is RadialGradientBrush)
      {
        OrbitalButton theButton = value as OrbitalButton;
        RadialGradientBrush baseBrush = parameter as RadialGradientBrush;
        TransformGroup trans = new TransformGroup();

        Vector offset = OrbitalMenuHelper.ArcCenterToOrbitCenter(theButton);
        trans.Children.Add(new TranslateTransform(offset.X, offset.Y));

        baseBrush.GradientOrigin = theButton.Center;
        baseBrush.Center = theButton.Center;
        baseBrush.SpreadMethod = GradientSpreadMethod.Pad;
        baseBrush.Transform = trans;
        return baseBrush;
      }
      else
      {
        // The same fallback gradient as ArcBaseToGradientConverter.
        return new LinearGradientBrush(Colors.AliceBlue, Colors.Blue, 0);
      }
    }

    public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
