/*
 * Static helpers for a circular menu drawn as rings of arc-shaped buttons. They load the default
 * menu layout from an embedded XML resource and turn it into a tree of command items. They look up
 * display names and hints in the string resources, and wire WPF bindings from command items to
 * button parts. They build arc, dot and text-path geometry, map pointer angles to slot positions,
 * and work out how many rings a list of items needs and which part of a circle fits on the current
 * display. Nearly every geometric method first passes its angles through SetupStartEndAngle, so
 * they all share one convention: start is below end and the span is on the requested side of half
 * a turn. The only shared state is in the public static fields and the two lazily created lists.
 */
using Meltavex.Pacs.OrbitalMenu.DrawElements;
using Meltavex.Pacs.OrbitalMenu.Interfaces;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.PACS.Graphics.Hardware;
using Meltavex.Pacs.OrbitalMenu.Resources;
using System;
using System.Collections.Generic;
using System.Resources;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using System.Reflection;

namespace Meltavex.Pacs.OrbitalMenu.Helpers {
    public class OrbitalMenuHelper {
        /// <summary>
        /// Items per ring for up to three rings. NewBlankCommandItemChild adds the three counts, 10
        /// + 14 + 19 = 43, as its search limit. That equals the default max of
        /// CheckMenuHasAvailablePositions.
        /// </summary>
        public static int[] levelCounts = { 10, 14, 19 };
        public static int[] subMenuItemsLevelCounts = { 6, 8, 11, 14 };
        public static int FavoritesMaxItems = 10;
        /// <summary>
        /// Arc length in pixels that one button takes along a ring. GetNumberOfNeededOrbits and
        /// GetNumberOfFittingDivisions divide ring lengths by it.
        /// </summary>
        public static double ButtonWidth = 65.8;

        /// <summary>
        /// Resource lookup used to turn command identifiers into display text and hint text.
        /// </summary>
        public static ResourceManager stringManager = Strings.ResourceManager;


        /// <summary>
        /// Filled from Display.FromRuntime on the first read of Displays. Nothing in this class
        /// refreshes it afterwards, so later display changes are not seen here.
        /// </summary>
        private static List<Display> _displays;
        public static List<Display> Displays
        {
            get
            {
                if (_displays == null)
                {
                    _displays = Display.FromRuntime();
                }
                return _displays;
            }
        }

        /// <summary>
        /// Read access creates an empty list on first use, so callers never get null from the
        /// getter.
        /// </summary>
        private static List<string> _disabledCommands;
        public static List<string> DisabledCommands
        {
            get
            {
                if (_disabledCommands == null)
                {
                    _disabledCommands = new List<string>();
                }
                return _disabledCommands;
            }
            set
            {
                // The value is stored when no list exists yet or when it is a different list
                // reference. Assigning null is stored too, and the next get then creates a new
                // empty list.
                if (_disabledCommands == null || value != _disabledCommands)
                {
                    _disabledCommands = value;
                }
            }
        }



        #region setup

        public static OrbitalMenuPreferences GetDefaultOrbitalMenuPreferences()
        {
            // The XML must be embedded under exactly this manifest name. If it is missing,
            // GetManifestResourceStream yields null and building the StreamReader throws.
            Assembly _assembly = Assembly.GetExecutingAssembly();
            string xmlFileName = "Meltavex.Pacs.OrbitalMenu.Resources.OrbitalMenuDefaultPreferences.xml";
            Stream xmlStream = _assembly.GetManifestResourceStream(xmlFileName);
            // The root element is named explicitly so the XML's top element
            // "OrbitalMenuPreferences" maps onto the preferences type.
            XmlRootAttribute xRoot = new XmlRootAttribute();
            xRoot.ElementName = "OrbitalMenuPreferences";
            xRoot.IsNullable = true;
            XmlSerializer serializer = new XmlSerializer(typeof(OrbitalMenuPreferences), xRoot);
            OrbitalMenuPreferences list = (OrbitalMenuPreferences)serializer.Deserialize(new StreamReader(xmlStream));
            return list;
        }

        /// <summary>
        /// Builds the top two levels of the command tree from the preference categories and hands
        /// deeper levels to FillInMenuItems. Null categories are skipped.
        /// </summary>
        public static List<OrbitalMenuCommandItem> GetDefaultPreferenceMenus(OrbitalMenuPreferences orbitalMenuPrefs)
        {
            List<OrbitalMenuCommandItem> rootCommands = new List<OrbitalMenuCommandItem>();

            foreach (var orbitalMenuRoot in orbitalMenuPrefs.OrbitalMenuCategories)
            {
                if (orbitalMenuRoot != null)
                {
                    OrbitalMenuCommandItem rootCommand = new OrbitalMenuCommandItem
                    {
                        CommandIdentifier = orbitalMenuRoot.CategoryName,
                        DisplayText = orbitalMenuRoot.CategoryName,
                        Brush = orbitalMenuRoot.Color == null ? Brushes.Transparent : new SolidColorBrush((Color)orbitalMenuRoot.Color),
                    };

                    List<OrbitalMenuCommandItem> subCommands = new List<OrbitalMenuCommandItem>();
                    foreach (OrbitalMenuItem subMenuItem in orbitalMenuRoot.ChildNodes)
                    {
                        OrbitalMenuCommandItem subCommand = new OrbitalMenuCommandItem
                        {
                            CommandIdentifier = subMenuItem.CommandIdentifier,
                            Brush = subMenuItem.Color == null ? null : new SolidColorBrush((Color)subMenuItem.Color),
                            Parent = rootCommand
                        };

                        // At this second level the children list stays null when the item has no
                        // child nodes. Here ChildNodes is read without a null check, whereas
                        // FillInMenuItems checks for null.
                        subCommand.ChildrenCommands = subMenuItem.ChildNodes.Count > 0 ? FillInMenuItems(subMenuItem, subCommand) : null;
                        subCommands.Add(subCommand);
                    }

                    rootCommand.ChildrenCommands = subCommands;
                    rootCommands.Add(rootCommand);
                }
            }

            return rootCommands;
        }

        /// <summary>
        /// Recurses depth first. Each created item points back to the command item passed as
        /// parent, so the result keeps both the child lists and the Parent links.
        /// </summary>
        public static List<OrbitalMenuCommandItem> FillInMenuItems(OrbitalMenuItem orbitalMenuItem, OrbitalMenuCommandItem parent)
        {
            List<OrbitalMenuCommandItem> subCommands = new List<OrbitalMenuCommandItem>();

            foreach (OrbitalMenuItem subMenuItem in orbitalMenuItem.ChildNodes)
            {
                OrbitalMenuCommandItem subCommand = new OrbitalMenuCommandItem
                {
                    CommandIdentifier = subMenuItem.CommandIdentifier,
                    Brush = subMenuItem.Color == null ? null : new SolidColorBrush((Color)subMenuItem.Color),
                    Parent = parent
                };

                // When the item has no child nodes, ChildrenCommands is simply not assigned, so it
                // keeps whatever the item's default is.
                if (subMenuItem.ChildNodes != null && subMenuItem.ChildNodes.Count > 0)
                {
                    subCommand.ChildrenCommands = FillInMenuItems(subMenuItem, subCommand);
                }

                subCommands.Add(subCommand);
            }

            return subCommands;
        }
        public static string GetFriendlyName(OrbitalMenuCommandItem item)
        {
            return GetFriendlyName(item, null);
        }

        /// <summary>
        /// Resolves a name in this order: item's DisplayText, other's DisplayText, a resource
        /// lookup of item's CommandIdentifier, then a resource lookup of other's. It returns null
        /// when both items are null.
        /// </summary>
        public static string GetFriendlyName(OrbitalMenuCommandItem item, OrbitalMenuCommandItem other)
        {
            //Find usable name
            string displayText = null;
            if (item != null && !string.IsNullOrEmpty(item.DisplayText))
            {
                displayText = item.DisplayText;
            }
            else
            {
                if (other != null && !string.IsNullOrEmpty(other.DisplayText))
                {
                    displayText = other.DisplayText;
                }
                else
                {
                    if (item != null)
                    {
                        displayText = stringManager.GetString(item.CommandIdentifier);
                    }
                    else if (other != null)
                    {
                        displayText = stringManager.GetString(other.CommandIdentifier);
                    }
                }
            }
            return displayText;
        }

        /// <summary>
        /// Appends "_Hint" unless the identifier already contains it, so "X" and "X_Hint" look up
        /// the same resource. A null identifier throws on Contains.
        /// </summary>
        public static string GetFriendlyHint(string commandIdentifier)
        {
            if (!commandIdentifier.Contains("_Hint"))
            {
                commandIdentifier += "_Hint";
            }
            return stringManager.GetString(commandIdentifier);
        }

        #endregion

        /// <summary>
        /// Walks the whole subtree depth first, passing the indent string four spaces longer at
        /// each level.
        /// </summary>
        public static void WriteOutCommandItemData(OrbitalMenuCommandItem item, string space)
        {
            string displayText = item.DisplayText;

            if (item.ChildrenCommands != null && item.ChildrenCommands.Count > 0)
            {
                foreach (OrbitalMenuCommandItem child in item.ChildrenCommands)
                {
                    WriteOutCommandItemData(child, space + "    ");
                }
            }
        }

        /// <summary>
        /// Binds the icon and curved label to the item, and the label's colour and size to the
        /// button. The hidden MeasureableText gets the same text and follows the label's font size,
        /// so measuring it gives the label's width. That is the kind of TextBox
        /// CreateArcPathSegments measures and shrinks.
        /// </summary>
        public static void BindOrbitalButton(OrbitalButton button, OrbitalMenuCommandItem item)
        {
            BindProperties(button.ImageContentControl, ContentControl.ForegroundProperty, button, "Foreground", BindingMode.OneWay);
            BindProperties(button.ImageContentControl, ContentControl.TemplateProperty, item, "IconSource", BindingMode.OneWay);

            BindProperties(button.TextOnPath, ContentControl.ForegroundProperty, button, "Foreground", BindingMode.OneWay);
            BindProperties(button.TextOnPath, TextOnPath.TextProperty, item, "DisplayTextHint", BindingMode.OneWay);
            BindProperties(button.TextOnPath, FrameworkElement.WidthProperty, button, "Width", BindingMode.OneWay);
            BindProperties(button.TextOnPath, FrameworkElement.HeightProperty, button, "Height", BindingMode.OneWay);

            BindProperties(button.MeasureableText, TextBox.TextProperty, item, "DisplayTextHint", BindingMode.OneWay);
            BindProperties(button.MeasureableText, ContentControl.FontSizeProperty, button.TextOnPath, "FontSize", BindingMode.OneWay);
        }

        public static void BindButtonCommand(GenericButton button, OrbitalMenuCommandItem item)
        {
            // These bindings are one-way, so changes to the item's brush, command, parameter or
            // text show on the button, but the button never writes back.
            BindProperties(button, GenericButton.IndicatorColorProperty, item, "Brush", BindingMode.OneWay);
            BindProperties(button, ButtonBase.CommandProperty, item, "CommandToRun", BindingMode.OneWay);
            BindProperties(button, ButtonBase.CommandParameterProperty, item, "CommandParameter", BindingMode.OneWay);
            BindProperties(button, FrameworkElement.ToolTipProperty, item, "DisplayText", BindingMode.OneWay);
        }

        #region binding controls
        /// <summary>
        /// Every binding made here updates on PropertyChanged, which only matters for bindings that
        /// write back to the source (TwoWay or OneWayToSource).
        /// </summary>
        public static void BindProperties(DependencyObject target, DependencyProperty targetProperty, object source, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParam = null)
        {
            Binding binding = new Binding
            {
                Source = source,
                Path = new PropertyPath(path),
                Mode = mode,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = converter,
                ConverterParameter = converterParam
            };
            BindingOperations.SetBinding(target, targetProperty, binding);
        }

        /// <summary>
        /// Each given Binding is added in array order, so the converter receives values in that
        /// same order.
        /// </summary>
        public static void MultiBindProperties(DependencyObject target, DependencyProperty targetProperty, Binding[] Bindings, IMultiValueConverter converter = null, object converterParam = null)
        {
            MultiBinding binding = new MultiBinding
            {
                Converter = converter,
                ConverterParameter = converterParam
            };
            foreach(var Binding in Bindings)
            {
                binding.Bindings.Add(Binding);
            }
            BindingOperations.SetBinding(target, targetProperty, binding);
        }
        #endregion

        #region create polygons
        /// <summary>
        /// The path built from a single ellipse geometry has one figure, and that figure is what
        /// gets returned.
        /// </summary>
        public static PathFigure MakeDot(Point startPoint, double radius)
        {
            var ellipseGeom = new EllipseGeometry(startPoint, radius, radius);
            var ellipse = PathGeometry.CreateFromGeometry(ellipseGeom);
            PathFigure ellipseFigure = ellipse.Figures[0]; //figure for ellipse part of circle
            return ellipseFigure;
        }

        //deprecated
        public static PathFigure MakeTriangle(Point center, double angle, int radius)
        {
            System.Windows.Shapes.Path triangle = new System.Windows.Shapes.Path();

            // The three corners are 120 degrees apart. The tip at the given angle sits at half the
            // radius, and the two back corners sit at the full radius.
            double delta = 2 * Math.PI / 3;

            List<PathSegment> path = new List<PathSegment>(3)
            {
                new LineSegment((center + new Vector(Math.Cos(angle), Math.Sin(angle)) * (radius/2)), true ),
                new LineSegment((center + new Vector(Math.Cos(angle + delta), Math.Sin(angle + delta)) * (radius)), true ),
                new LineSegment((center + new Vector(Math.Cos(angle - delta), Math.Sin(angle - delta)) * (radius)), true )
            };

            return new PathFigure(center + new Vector(Math.Cos(angle), Math.Sin(angle)) * (radius / 2), path, true) { IsFilled = false };
        }

        /// <summary>
        /// Lays out a polyline along an arc for text of the given TextBox and shrinks the TextBox
        /// font until the text fits. It returns null when the text has no width, when the usable
        /// span is under 0.1 rad, or on any exception.
        /// </summary>
        public static PathGeometry CreateArcPathSegments(Point center, double startAngle, double endAngle, double radius, TextBox measureableText, bool textOnOutside, bool smallAngle = false)
        {
            try
            {
                measureableText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // The number of characters decides how many straight pieces the path has: one
                // point per character boundary.
                double letterCount = measureableText.Text.Count();


                // Padding and centring are applied to the caller's original angles, while the
                // usable span comes from the normalized copies below.
                double tempStart = startAngle;
                double tempEnd = endAngle;
                SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);

                // Example: a span of 1.0 rad gives angleRange 0.9 and a padding of 0.9 × 0.05 =
                // 0.045 rad at each end.
                double angleRange = (endAngle - startAngle) * .9; //90% of the total arc, as we want to center the textBox
                double angleCenter = angleRange * .05; //roughly adding 5% to the end of arc
                if (textOnOutside)
                {
                    tempStart += angleCenter; //add padding to the end of text
                    tempEnd -= angleCenter; //add padding to the end of text
                }
                else
                {
                    tempStart -= angleCenter; //add padding to the end of text
                    tempEnd += angleCenter; //add padding to the end of text
                }
                // The width-zero check also keeps the ratio below from dividing into zero text
                // width cases.
                if (measureableText.DesiredSize.Width == 0 || angleRange < .1)
                    return null;
                // The ratio compares text width with the usable arc length (angle × radius). With
                // radius 100 and angleRange 0.9 the length is 90 px, so 45 px of text gives 0.5.
                double ratio = measureableText.DesiredSize.Width / (angleRange * radius); //use as ratio to determine timetowaiot for font size adjust
                //scale language if need be
                while (ratio > 1)
                {
                    measureableText.FontSize -= .1; //Setting any smaller than .1 causes issues when resizing. A lot of time with this text box is spent forcing it to measure, even when nothing is changing.
                    measureableText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    ratio = measureableText.DesiredSize.Width / (angleRange * radius);
                }

                //center the text depending on the size
                double delta = angleRange*(1-ratio)*.5; //this is the angle that we subtract from the startingAngle to center
                // When textOnOutside is false, both the padding and the centring shift are applied
                // with opposite signs.
                if (textOnOutside)
                {
                    tempStart +=  delta;
                    tempEnd -= delta;
                }
                else
                {
                    tempStart -=  delta;
                    tempEnd += delta;
                }
                // The angle is split evenly per character. Point i lies at tempStart + i ×
                // pathAngle, so the loop includes both ends of the arc.
                double pathAngle = (tempEnd - tempStart) / letterCount; //size of individual letter in arc
                List<PathSegment> path = new List<PathSegment>();
                for (int i = 0; i <= letterCount; ++i)
                {
                    Point p = center + new Vector(Math.Cos(tempStart + (pathAngle * i)), Math.Sin(tempStart + (pathAngle * i))) * radius;
                    path.Add(new LineSegment(p, true));
                }
                var points = new Polygon();
                PathFigure pFigure = new PathFigure
                {
                    StartPoint = center + new Vector(Math.Cos(tempStart), Math.Sin(tempStart)) * radius,
                    IsClosed = false,
                    Segments = new PathSegmentCollection(path)
                };
                return new PathGeometry(new List<PathFigure> { pFigure }, FillRule.EvenOdd, null);
            }
            catch { }
            return null;
            
        }

        /// <summary>
        /// Returns an unfilled, open arc of a single segment. scaleFactor keeps that fraction of
        /// the span centred: a span of 1.0 with scaleFactor 0.8 trims 0.1 rad from each end.
        /// </summary>
        public static PathFigure MakeArcSegment(Point center, double startAngle, double endAngle, double radius, bool smallAngle = false, double scaleFactor = 1)
        {
            SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);
            // The arc size falls back to 1 × 1 when the radius is not positive. The end points
            // still use the given radius.
            Size radiusSize = new Size(1, 1);
            if (radius > 0)
            {
                radiusSize.Width = radius;
                radiusSize.Height = radius;
            }

            double angleSizeDouble = (endAngle - startAngle - ((endAngle - startAngle) * scaleFactor)) / 2;
            startAngle += angleSizeDouble;
            endAngle -= angleSizeDouble;

            Point startPoint = center + new Vector(Math.Cos(startAngle), Math.Sin(startAngle)) * (radius);
            Point endingPoint = center + new Vector(Math.Cos(endAngle), Math.Sin(endAngle)) *(radius);

            // WPF needs the large-arc flag whenever the trimmed span is more than half a turn.
            // Clockwise in screen coordinates (y pointing down) is the direction of increasing
            // angle.
            if (endAngle - startAngle > Math.PI)
            {
                smallAngle = false;
            }
            else
            {
                smallAngle = true;
            }
            var arcSeg = new ArcSegment(endingPoint, radiusSize, 0, !smallAngle, SweepDirection.Clockwise, true);
            var pFigure = new PathFigure(startPoint, new List<ArcSegment>() { arcSeg }, false) { IsFilled = false };
            return pFigure;
        }

        /// <summary>
        /// Like MakeArcSegment, but it trims a fixed pixel gap instead of a fraction. The padding
        /// is turned into an angle at this radius and removed from each end.
        /// </summary>
        public static PathFigure MakePaddedArcSegment(Point center, double startAngle, double endAngle, double radius, bool smallAngle = false, int padding = 0)
        {
            SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);

            Size radiusSize = new Size(radius, radius);
            double spacingInRadians = PixelSpacingToRadians(radius, padding);
            startAngle += spacingInRadians;
            endAngle -= spacingInRadians;

            Point startPoint = center + new Vector(Math.Cos(startAngle), Math.Sin(startAngle)) * (radius);
            Point endingPoint = center + new Vector(Math.Cos(endAngle), Math.Sin(endAngle)) * (radius);

            if (endAngle - startAngle > Math.PI)
            {
                smallAngle = false;
            }
            else
            {
                smallAngle = true;
            }
            var arcSeg = new ArcSegment(endingPoint, radiusSize, 0, !smallAngle, SweepDirection.Clockwise, true);
            var pFigure = new PathFigure(startPoint, new List<ArcSegment>() { arcSeg }, false) { IsFilled = false };
            return pFigure;
        }

        
        /// <summary>
        /// Wraps the arc figure in a PathGeometry with Nonzero fill.
        /// </summary>
        public static Geometry MakeArcSegmentGeometry(Point center, double startAngle, double endAngle, double radius, bool smallAngle = false, double scaleFactor = 1)
        {
            PathFigure path = MakeArcSegment(center, startAngle, endAngle, radius, smallAngle, scaleFactor);
            Geometry geometry = new PathGeometry(new List<PathFigure> { path }, FillRule.Nonzero, null);
            return geometry;
        }
        
        /// <summary>
        /// Wraps the padded arc figure in a PathGeometry with Nonzero fill.
        /// </summary>
        public static Geometry MakePaddedArcSegmentGeometry(Point center, double startAngle, double endAngle, double radius, bool smallAngle = false, int padding = 0)
        {
            PathFigure path = MakePaddedArcSegment(center, startAngle, endAngle, radius, smallAngle, padding);
            Geometry geometry = new PathGeometry(new List<PathFigure> { path }, FillRule.Nonzero, null);
            return geometry;
        }

        //deprecated except for testing orbital weirdness
        public static Geometry MakeArc(Point center, double startAngle, double endAngle, double radius, double thickness, bool smallAngle, bool isStroked)
        {
            // The band runs from radius outward to radius + thickness.
            double outerRadius = radius + thickness;
            double innerRadius = radius;

            SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);

            Point Location = center + new Vector(Math.Cos(startAngle), Math.Sin(startAngle)) * (outerRadius);
            Point OuterArcEnding = center + new Vector(Math.Cos(endAngle), Math.Sin(endAngle)) * (outerRadius);
            Point InnerArcEnding = center + new Vector(Math.Cos(endAngle), Math.Sin(endAngle)) * (innerRadius);
            Point InnerArcBeginning = center + new Vector(Math.Cos(startAngle), Math.Sin(startAngle)) * (innerRadius);
            // The outline goes along the outer arc clockwise, straight in to the inner ring, then
            // back along the inner arc counterclockwise.
            var path = new List<PathSegment>(4)
            {
                new ArcSegment(OuterArcEnding, new Size(outerRadius, outerRadius), 0, !smallAngle, SweepDirection.Clockwise, isStroked),
                new LineSegment(InnerArcEnding, isStroked),
                new ArcSegment(InnerArcBeginning, new Size(innerRadius, innerRadius), 0, !smallAngle, SweepDirection.Counterclockwise, isStroked)
            };

            // The figure's third argument is its closed flag, so the closing edge back to the
            // outer start is drawn only when isStroked is true.
            PathFigure pFigure = new PathFigure(Location, path, isStroked) { IsFilled = true };

            return new PathGeometry(new List<PathFigure> { pFigure }, FillRule.EvenOdd, null);
        }

        /// <summary>
        /// Places numDots dots evenly with the first on start and the last on end. Example: a span
        /// of 1.0 with 5 dots gives delta 0.25. excludeStartEnd drops the two end dots but keeps
        /// the spacing of the others.
        /// </summary>
        public static Geometry MakeDotArc(Point center, double startAngle, double endAngle, double radius, bool smallAngle, double numDots, double dotsize, bool excludeStartEnd)
        {
            SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);
            double delta = (endAngle - startAngle) / (numDots - 1);

            Point newpoint;
            List<PathFigure> ellipseGeometryList = new List<PathFigure>(1);

            for (int i = 0; i < numDots; ++i)
            {
                if (excludeStartEnd && (i == 0 || i == numDots - 1))
                {
                    continue;
                }
                newpoint = center + new Vector(Math.Cos(startAngle + delta * i), Math.Sin(startAngle + delta * i)) * radius;
                ellipseGeometryList.Add(MakeDot(new Point(newpoint.X, newpoint.Y), dotsize / 2));
            }
            return new PathGeometry(ellipseGeometryList, FillRule.Nonzero, null);
        }

        /// <summary>
        /// Spaces dots a fixed pixel distance apart and centres the group on the arc's middle
        /// angle. Example: radius 100 and spacing 10 give about 0.0997 rad per gap, so 5 dots span
        /// about 0.399 rad.
        /// </summary>
        public static Geometry MakeCenterDotArc(Point center, double startAngle, double endAngle, double radius, bool smallAngle, double numDots, double dotsize, int pixelSpacing)
        {
            SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);

            double centerAngle = (endAngle + startAngle) / 2;

            double delta = PixelSpacingToRadians(radius, pixelSpacing);
            double totalDelta = delta * (numDots - 1);
            double firstDot = centerAngle - (totalDelta / 2);
            // When the first dot would lie within one gap of the start angle, one dot is removed
            // and the group is centred again. This is done only once.
            if (Math.Abs(firstDot - startAngle) < delta)
            {
                numDots--;
                totalDelta = delta * (numDots - 1);
                firstDot = centerAngle - (totalDelta / 2);
            }
            List<PathFigure> ellipseGeometryList = new List<PathFigure>(1);

            for (int i = 0; i < numDots; ++i)
            {
                Point newpoint = center + new Vector(Math.Cos(firstDot + delta * i), Math.Sin(firstDot + delta * i)) * radius;
                ellipseGeometryList.Add(MakeDot(new Point(newpoint.X, newpoint.Y), dotsize / 2));
            }
            return new PathGeometry(ellipseGeometryList, FillRule.Nonzero, null);
        }
        #endregion

        #region polygon geometeries stuff
        /// <summary>
        /// Centroid of a simple polygon by the shoelace formula. The sum is twice the signed area,
        /// and the coordinate sums are divided by 3 × that sum, which equals 6 × the area. Example:
        /// the unit square (0,0),(1,0),(1,1),(0,1) gives a sum of 2 and a centre of (3/6, 3/6) =
        /// (0.5, 0.5).
        /// </summary>
        public static Point GetCentroid(Point[] poly)
        {
            double accumulatedArea = 0;
            double centerX = 0;
            double centerY = 0;

            // j trails i by one and starts at the last vertex, so the closing edge from the last
            // point to the first is included.
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                double temp = poly[j].X * poly[i].Y - poly[i].X * poly[j].Y;
                accumulatedArea += temp;
                centerX += (poly[i].X + poly[j].X) * temp;
                centerY += (poly[i].Y + poly[j].Y) * temp;
            }

            // Near-zero area includes an empty array (the loop never runs) and collinear points.
            // All of these return the origin.
            if (Math.Abs(accumulatedArea) < 1E-7f)
            {
                return new Point(0, 0);  // Avoid division by zero
            }

            accumulatedArea *= 3;
            return new Point(centerX / accumulatedArea, centerY / accumulatedArea);
        }

        public static double GetDistanceBetweenPoints(Point p, Point q)
        {
            double a = p.X - q.X;
            double b = p.Y - q.Y;
            return Math.Sqrt(a * a + b * b);
        }

        /// <summary>
        /// Only values above 2π are reduced, for example 7.0 becomes about 0.7168. Negative values
        /// are left as they are. The two are then ordered so that start ≤ end.
        /// </summary>
        public static void NormalizeStartEndAngle(ref double start, ref double end)
        {
            double tempStart = start > (Math.PI * 2.0) ? start % (Math.PI * 2.0) : start;
            double tempEnd = end > (Math.PI * 2.0) ? end % (Math.PI * 2.0) : end;
            start = Math.Min(tempEnd, tempStart);
            end = Math.Max(tempEnd, tempStart);
        }

        /// <summary>
        /// Sorts the angles, then picks the side of the circle the caller wants. If smallAngle is
        /// set but the span is over π, or not set and the span is under π, it switches to the other
        /// arc. Example: start 0.5, end 5.0, small → start 5.0, end 6.783 (span 1.783). Example:
        /// start 1, end 2, large → start 2, end 7.283.
        /// </summary>
        public static void SetupStartEndAngle(ref double start, ref double end, bool smallAngle)
        {
            NormalizeStartEndAngle(ref start, ref end);

            if (smallAngle && (end - start > Math.PI))
            {
                double temp = (Math.PI * 2.0) + start;
                start = end;
                end = temp;
            }
            else if ((!smallAngle) && (end - start < Math.PI))
            {
                double temp = (Math.PI * 2.0) + start;
                start = end;
                end = temp;
            }
        }

        /// <summary>
        /// Angle of point as seen from origin, mapped from Atan2's range (-π, π] onto [0, 2π].
        /// </summary>
        public static double GetUnsignedAngle(Point origin, Point point)
        {
            Vector delta = point - origin;
            double angle = Math.Atan2(delta.Y, delta.X);
            return GetUnsignedAngle(ref angle);
        }

        /// <summary>
        /// Adds or subtracts one full turn at most. For Atan2 results one addition is enough: -π/2
        /// becomes 3π/2.
        /// </summary>
        public static double GetUnsignedAngle(ref double angle)
        {
            double wheelEnd = Math.PI * 2;

            if (angle < 0)
            {
                angle = angle + wheelEnd;
            }
            else if (angle > wheelEnd)
            {
                angle = angle - wheelEnd; //result is renormalized
            }
            return angle;
        }

        /// <summary>
        /// Moves an angle by one turn so it falls into a window one turn wide that begins at end
        /// (normalized). The start parameter is not read. The turn is 2π rounded to 6.28. Example:
        /// end 1.0, angle 0.5 → 6.78, and angle 7.5 (above 7.28) → 1.22.
        /// </summary>
        public static void FitUnsignedAngle(ref double angle, double start, double end)
        {
            double wheelEnd = Math.Round(Math.PI * 2,2);
            // end is a value parameter, so normalizing it here changes only the local copy.
            double midStart = GetUnsignedAngle(ref end);
            midStart = midStart == wheelEnd ? 0 : midStart;
            double midEnd = midStart + wheelEnd;

            if (angle > midEnd)
            {
                angle = angle - wheelEnd;
            }
            else if (angle < midStart)
            {
                angle = angle + wheelEnd;
            }
        }

        /// <summary>
        /// Maps an angle to a slot on an arc split into count equal slots. The result is i when the
        /// angle lies within halfMargin of slot i's centre, and i ± 0.5 when it lies in the gap
        /// before or after that centre. It is -0.5 after the last slot on a full circle, and -2
        /// when nothing matches.
        /// </summary>
        public static double AngleToListPosition(double itemAngle, double insertMargin, double startAngle, double endAngle, bool smallAngle, int count)
        {
            SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);

            double fullAngle = (endAngle - startAngle) / (count); //full angle of spot including margins
            FitUnsignedAngle(ref itemAngle, startAngle, endAngle);
            double UsedAngle = (endAngle - startAngle) / (count);
            // Example: a span of π with count 4 gives slots of about 0.785 rad. With insertMargin
            // 0.285, halfMargin is 0.25, so slot 0's centre zone is about 0.143 to 0.643 above
            // start.
            double halfMargin = (fullAngle - insertMargin) * .5;
            double checkAngle = startAngle + (UsedAngle * .5); //begin the check on the first point which is half the angle in between points
            double prevCheckAngle = startAngle; //previous end of angle/beginning of next angle
            double nextCheckAngle = startAngle + UsedAngle; //enf of this angle/begining of next flip before reset
           
            double checkAngleMax; //max for TooSmall , inside circle
            double checkAngleMin; //min for TooSmall , inside circle

            // https://stackoverflow.com/questions/3403330/c-sharp-equality-in-floating-point-arithmetic/25919637#25919637
            // unless we use this way, we always have 360 != 360 comparing
            bool checkEqual = false;
            // Compared after rounding to two decimals, so a full circle is recognised despite
            // rounding error in the angles.
            if (Math.Round(endAngle - startAngle, 2) == Math.Round(Math.PI * 2,2))
            {
                checkEqual = true;
            }
            for (int i = 0; i < count; ++i)
            {
                checkAngleMin = checkAngle - halfMargin;
                checkAngleMax = checkAngle + halfMargin;
                // between centroids.
                if (itemAngle >= checkAngleMin && itemAngle <= checkAngleMax)
                {
                    return i;
                }
                else if (itemAngle >= prevCheckAngle && itemAngle < checkAngleMin) //anything more than the beginning of the flip before
                {
                    return i - 0.5;
                }
                else if (itemAngle > checkAngleMax && itemAngle <= nextCheckAngle)
                {
                    // On a full circle the gap after the last slot is the same place as the gap
                    // before the first, so it is reported as -0.5, not count - 0.5.
                    if (checkEqual && i == count - 1)
                    {
                        return -0.5;
                    }
                    return i + 0.5;
                }
                //update points
                checkAngle += UsedAngle;
                prevCheckAngle += UsedAngle;
                nextCheckAngle = prevCheckAngle + UsedAngle;
            }
            return -2;
        }

        /// <summary>
        /// Angle subtended at the centre by a tangent offset of pixelSpace at this radius. Example:
        /// radius 100 and 10 px give about 0.0997 rad. It returns 0 when either value is zero.
        /// </summary>
        public static double PixelSpacingToRadians(double radius, int pixelSpace)
        {
            if (radius == 0 || pixelSpace == 0)
                return 0;
            return Math.Atan2(pixelSpace, radius);
        }

        /// <summary>
        /// Point in the middle of the arc's angle, three quarters of the way out through its
        /// thickness. The angles are normalized on local copies, so the caller's values stay
        /// unchanged.
        /// </summary>
        public static Point ArcCenterPoint(Point Center, double StartAngle, double EndAngle, double Radius, double Thickness, bool SmallAngle)
        {
            double startPoint = StartAngle;
            double endPoint = EndAngle;
            SetupStartEndAngle(ref startPoint, ref endPoint, SmallAngle);
            double center = (startPoint + endPoint) / 2;
            return Center + new Vector(Math.Cos(center), Math.Sin(center)) * (Radius + Thickness * .75);
        }

        /// <summary>
        /// Vector from that mid-arc point back to the arc's centre.
        /// </summary>
        public static Vector ArcCenterToOrbitCenter(ArcButtonBase arc)
        {
            Point centerPoint = ArcCenterPoint(arc.Center, arc.StartAngle, arc.EndAngle, arc.Radius, arc.Thickness, arc.SmallAngle);
            return new Vector(arc.Center.X - centerPoint.X, arc.Center.Y - centerPoint.Y);
        }

        /// <summary>
        /// Function assumes that that the coordiate system is correct with center being the Model.Center
        /// </summary>
        public static bool IsPointInside(Point position, IArcModel model, double xOffset, double yOffset)
        {
            double start = model.StartAngle;
            double end = model.EndAngle;
            SetupStartEndAngle(ref start, ref end, model.SmallAngle);
            // NaN offsets, for example from unset layout values, are treated as zero.
            if (double.IsNaN(xOffset))
            {
                xOffset = 0;
            }
            if (double.IsNaN(yOffset))
            {
                yOffset = 0;
            }
            double angle = GetUnsignedAngle(model.Center, position);
            OrbitalMenuHelper.FitUnsignedAngle(ref angle, start, end);

            // The angle is measured from model.Center without the offsets, but the distance is
            // measured from the offset centre.
            double distance = OrbitalMenuHelper.GetDistanceBetweenPoints(new Point(model.Center.X + xOffset, model.Center.Y + yOffset), position);
            // All comparisons are strict, so points exactly on an edge or a ring boundary count as
            // outside.
            if (angle < end && angle > start && distance > model.Radius && distance < model.Radius + model.Thickness)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// A menu with fewer than max children always has room. Otherwise blank children (null or
        /// empty DisplayText) count as free: 45 children with 3 blank leave 42 in use, which is
        /// below 43, so it returns true. A null menu or null child list returns false.
        /// </summary>
        public static bool CheckMenuHasAvailablePositions(OrbitalMenuCommandItem menu, int max = 43)
        {
            if (menu != null && menu.ChildrenCommands != null)
            {
                if (menu.ChildrenCommands.Count < max)
                {
                    return true;
                }
                else
                {
                    int count = 0;
                    foreach (OrbitalMenuCommandItem item in menu.ChildrenCommands)
                    {
                        if (string.IsNullOrEmpty(item.DisplayText))
                        {
                            count++;
                        }
                    }

                    int max2 = menu.ChildrenCommands.Count - count;
                    return max > max2;
                }

            }
            return false;
        }
        //finds the next available location
        public static int GetNextAvailablePosition(OrbitalMenuCommandItem menu)
        {
            // It returns the index of the first blank child. Failing that, it returns Count,
            // meaning append, when there is room, and -1 otherwise. A null or empty child list
            // also gives -1.
            if (menu != null && menu.ChildrenCommands != null && menu.ChildrenCommands.Count > 0)
            {
                int count = 0;
                foreach (OrbitalMenuCommandItem item in menu.ChildrenCommands)
                {
                    if (string.IsNullOrEmpty(item.DisplayText))
                    {
                        return count;
                    }
                    count++;
                }
                if (CheckMenuHasAvailablePositions(menu))
                    return menu.ChildrenCommands.Count;
            }
            return -1;
        }

        public static OrbitalMenuCommandItem NewBlankCommandItemChild(OrbitalMenuCommandItem menu)
        {
            int count = 0;
            if (menu != null && menu.ChildrenCommands != null && menu.ChildrenCommands.Count > 0)
            {
                // Identifiers are tried as the strings "0" to "42". The first unused one is taken,
                // so children "0", "1" and "3" give "2". If all are in use, or the menu has no
                // children, the identifier is "0".
                int max = levelCounts[0] + levelCounts[1] + levelCounts[2];
                for (int i = 0; i < max; ++i)
                {
                    if (!menu.ChildrenCommands.Any(child => child.CommandIdentifier == i.ToString()))
                    {
                        count = i;
                        break;
                    }
                }
            }
            return new OrbitalMenuCommandItem() { CommandIdentifier = count.ToString() };
        }

        /// <summary>
        /// Angle covered by numItems items of itemLength along a ring. This reduces to numItems ×
        /// itemLength / radius, so 3 items of 65.8 at radius 200 give about 0.987 rad.
        /// </summary>
        public static double GetAngleForNumberOfItems(double radius, int numItems, double itemLength)
        {
            double width = numItems * itemLength;
            double circumference = Math.PI * 2 * radius;
            double angle = Math.PI * 2 * (width / circumference);
            return angle;
        }

        /// <summary>
        /// When the items need two or more rings, it adds up the slots of every ring except the
        /// outermost. If every child from that index onward is blank, it removes them all, dropping
        /// the empty outer ring.
        /// </summary>
        public static void RemoveBlankOuterOrbit(OrbitalMenuCommandItem menu, ArcModel model)
        {
            int count = menu.ChildrenCommands.Count;
            int numOrbits = GetNumberOfNeededOrbits(count, model.StartAngle, model.EndAngle, model.SmallAngle, model.Radius, model.Thickness, ButtonWidth);
            if (numOrbits < 2)
            {
                return;
            }
            int numButtons = GetNumberOfFittingDivisions(model.StartAngle, model.EndAngle, model.SmallAngle, model.Radius + (model.Thickness * numOrbits) - 1, ButtonWidth);
            bool topBlank = true;
            int totalCutoff = 0;
            for (int i = 1; i < numOrbits; ++i)
            {
                totalCutoff += GetNumberOfFittingDivisions(model.StartAngle, model.EndAngle, model.SmallAngle, model.Radius + (model.Thickness * i), ButtonWidth);
            }
            for (int i = totalCutoff; i < count; i++)
            {
                if (!string.IsNullOrEmpty(menu.ChildrenCommands[i].DisplayText))
                {
                    topBlank = false;
                }
            }
            if (topBlank)
            {
                // Removing at the same index count - totalCutoff times deletes the tail, because
                // each removal shifts the next item down into that index.
                for (int i = totalCutoff; i < count; i++)
                {
                    menu.ChildrenCommands.RemoveAt(totalCutoff);
                }
            }
        }

        /// <summary>
        /// Ring k (from 1) is measured at radius + thickness × k. Rings are added until the count
        /// of items that fit covers numItems, and zero or negative input returns 0.
        /// </summary>
        public static int GetNumberOfNeededOrbits(int numItems, double startAngle, double endAngle, bool smallAngle, double radius, double thickness, double itemLength)
        {
            int result = 0;
            while (numItems > 0)
            {
                result++;
                numItems -= GetNumberOfFittingDivisions(startAngle, endAngle, smallAngle, radius + (thickness * result), itemLength);
            }
            return result;
        }

        #region Menu Window placement
        /// <summary>
        /// Flags marking which display edges lie closer to the menu centre than its radius. Several
        /// can be set at once.
        /// </summary>
        [Flags]
        enum Sides
        {
            Top = 0b0001,
            Bottom = 0b0010, 
            Left = 0b0100, 
            Right = 0b1000,
        }
        /// <summary>
        /// Finds the display whose bounds contain the centre and the edges within radius of it. It
        /// sets start and end at points on those edges, then replaces the angles with ones toward
        /// those points. When no display contains the centre, or no edge is that close, the angles
        /// are left unchanged.
        /// </summary>
        public static void GetPossibleStartEnd(Point center, double radius, ref double startAngle, ref double endAngle)
        {
            Display display = null;
            foreach(Display disp in Displays)
            {
                if(disp.BoundsX<= center.X && disp.BoundsY<= center.Y && center.X <= (disp.BoundsX + disp.BoundsW) && center.Y <= disp.BoundsY + disp.BoundsH) //tostring form is {x=-1080,y=0,width=1080,height=1920}
                {
                    display = disp;
                    break;
                }
            }
            if(display == null)
            {
                return;
            }


            Point start = center;
            Point end = center;

            List<Point> newPoints = new List<Point>();

            Sides sides = 0;

            // Each check compares the free distance from the centre to one edge with the radius. A
            // menu near a corner sets two flags.
            if(center.X - display.BoundsX < radius)
            {
                sides |= Sides.Left;
            }
            if(display.BoundsX + display.BoundsW - center.X < radius)
            {
                sides |= Sides.Right;
            }


            if (center.Y - display.BoundsY < radius)
            {
                sides |= Sides.Top;
            }
            if (display.BoundsY + display.BoundsH - center.Y < radius)
            {
                sides |= Sides.Bottom;
            }

            if(sides == 0)
            {
                return;
            }

            // newDist is the hypotenuse of the distance to the edge and the radius. It is used as
            // an offset along the edge on both sides of the centre's projection.
            if((sides &  Sides.Left) != 0)
            {
                double newDist = Math.Sqrt(Math.Pow(center.X - display.BoundsX, 2) + Math.Pow(radius, 2));
                start = new Point(display.BoundsX, center.Y - newDist);
                end = new Point(display.BoundsX, center.Y + newDist);
            }
            // When both Left and Right are set, this block overwrites both points chosen for Left.
            if ((sides & Sides.Right) != 0)
            {
                double newDist = Math.Sqrt(Math.Pow(center.X - (display.BoundsX + display.BoundsW), 2) + Math.Pow(radius, 2));
                end = new Point(display.BoundsX + display.BoundsW, center.Y - newDist);
                start = new Point(display.BoundsX + display.BoundsW, center.Y + newDist);
            }
            // When a side edge is also set, only one of the two points is moved to the top edge.
            // Which one depends on whether Left or Right is set.
            if ((sides & Sides.Top) != 0)
            {
                double newDist = Math.Sqrt(Math.Pow(center.Y - display.BoundsY, 2) + Math.Pow(radius, 2));
                if ((sides & Sides.Left) != 0) //left border got assigned to start, only have to change end
                {
                    start = new Point(center.X + newDist, display.BoundsY);
                }
                else if ((sides & Sides.Right) != 0)//right border existed got assigned to end, only have to change start
                {
                    end = new Point(center.X - newDist, display.BoundsY);
                }
                else //when no side, just assign equally
                {
                    start = new Point(center.X + newDist, display.BoundsY);
                    end = new Point(center.X - newDist, display.BoundsY);
                }
            }
            if ((sides & Sides.Bottom) != 0)
            {
                double newDist = Math.Sqrt(Math.Pow(center.Y - (display.BoundsY + display.BoundsH), 2) + Math.Pow(radius, 2));
                if ((sides & Sides.Left) != 0) //left border got assigned to start, only have to change end
                {
                    end = new Point(center.X + newDist, display.BoundsY + display.BoundsH);
                }
                else if ((sides & Sides.Right) != 0)//right border existed got assigned to end, only have to change start
                {
                    start = new Point(center.X - newDist, display.BoundsY + display.BoundsH);
                }
                else //when no side, just assign equally
                {
                    start = new Point(center.X - newDist, display.BoundsY + display.BoundsH);
                    end = new Point(center.X + newDist, display.BoundsY + display.BoundsH);
                }
            }
            // Atan2 gets the X offset as its first argument and the Y offset as its second.
            startAngle = Math.Atan2(start.X - center.X, start.Y - center.Y);
            endAngle = Math.Atan2(end.X - center.X, end.Y - center.Y);
        }
        #endregion

        /// <summary>
        /// Arc length of the chosen span divided by the item width, rounded to the nearest integer
        /// (ties to even). Example: a span of π/2 at radius 200 is about 314.2 px, and 314.2 / 65.8
        /// ≈ 4.77 → 5.
        /// </summary>
        public static int GetNumberOfFittingDivisions(double startAngle, double endAngle, bool smallAngle,  double radius, double widthInPixels) //width is pixels
        {
            SetupStartEndAngle(ref startAngle, ref endAngle, smallAngle);

            double maxCount = Math.PI * 2 * radius * ((endAngle - startAngle) / (Math.PI * 2)) / widthInPixels; //max circumference / width of button

            return (int) Math.Round(maxCount);
        }

        /// <summary>
        /// Tests the working area, not the full bounds used by GetPossibleStartEnd. The coordinates
        /// are truncated to integers first. It returns null when no display contains the point.
        /// </summary>
        public static Display GetDisplay(Point mouseLocation)
        {
            double x = mouseLocation.X;
            double y = mouseLocation.Y;
            foreach (Display disp in Displays)
            {
                if (disp.WorkingArea.Contains(new System.Drawing.Point((int)mouseLocation.X, (int)mouseLocation.Y)))
                {
                    return disp;
                }
            }
            return null;
        }

        /// <summary>
        /// Scales red, green and blue by the factor and keeps alpha. Each channel is clamped to
        /// 0–255, then truncated by the byte cast. For example (200, 100, 50) × 1.5 gives (255,
        /// 150, 75).
        /// </summary>
        public static Color AdjustBrightness(Color originalColor, double brightnessFactor)
        {
            return Color.FromArgb(
                originalColor.A,
                (byte)Math.Max(0, Math.Min(255, originalColor.R * brightnessFactor)),
                (byte)Math.Max(0, Math.Min(255, originalColor.G * brightnessFactor)),
                (byte)Math.Max(0, Math.Min(255, originalColor.B * brightnessFactor))
            );
        }
    }
}
