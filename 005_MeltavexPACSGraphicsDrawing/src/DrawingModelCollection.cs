/*
 * Collection of drawing models that hands each element's save decision to that model's own
 * ShouldSave value.
 */
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class DrawingModelCollection : PolymorphicSerializableObservableCollection<IDrawingModel>
    {
        protected override bool ShouldSave(IDrawingModel element)
        {
            return element.ShouldSave;
        }
    }
}
