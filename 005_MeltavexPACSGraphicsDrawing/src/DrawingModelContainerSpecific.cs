/*
 * A base for drawing models that belong to one container. It holds that container through a
 * WeakReference, so the model does not keep it alive. Visibility and hit testing both succeed only
 * in the container the model was bound to.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    public abstract class DrawingModelContainerSpecific : DrawingModel
    {
        private WeakReference _container;
        public IDrawingContainer Container
        {
            get
            {
                // The getter returns null if the container was never set, was cleared, or has been
                // garbage collected.
                if (_container == null)
                {
                    return null;
                }
                if (!_container.IsAlive)
                {
                    return null;
                }
                return (IDrawingContainer)_container.Target;
            }
            set
            {
                if (value == null)
                {
                    _container = null;
                }
                else
                {
                    _container = new WeakReference(value);
                }
            }
        }


        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // This compares references. Once the target is collected, Target is null and will not
            // match a real container.
            return _container == null ? false : _container.Target == container;
        }
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return _container == null ? false : _container.Target == container;
        }
    }
}
