/*
 * A contract for one arc segment's look and geometry: fill and stroke brushes, stroke settings,
 * center, start and end angles, radius, thickness and a SmallAngle flag.
 */
using System.Windows;
using System.Windows.Media;

namespace Meltavex.Pacs.OrbitalMenu.Interfaces
{
    public interface IArcModel
    {
        Brush Fill { get; set; }
        Brush Stroke { get; set; }
        bool IsStroked { get; set; }
        double StrokeThickness { get; set; }
        Point Center { get; set; }
        double StartAngle { get; set; }
        double EndAngle { get; set; }
        double Radius { get; set; }
        double Thickness { get; set; }
        bool SmallAngle { get; set; }
    }
}
