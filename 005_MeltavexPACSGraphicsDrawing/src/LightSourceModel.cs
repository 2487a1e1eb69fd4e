/*
 * Marks the camera's light direction with a white dot placed on the sphere that encloses the
 * scene's bounding box. The model is never hit-tested, never reported visible in a container and
 * has no draw type.
 */
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing {
    public class LightSourceModel : DrawingModel {

        public LightSourceModel() {
            DrawType = DrawType.None;
        }

        public override bool ModelValid {
            get { return true; }
        }

        public override string Name {
            get { return "Light Source"; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container) {
            return false;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container) {
            return Vector3.Zero;
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container) {
            return false;
        }

        public override void Draw(ImageDrawingArgs e) {
            var container = e.Container;
            var box = container.BoundingBox;
            // Converts the light direction from camera space into world space.
            var dir = Vector3.TransformNormal(container.Camera.LightDirection, container.Camera.ToWorldTransform);
            // Half the box diagonal. For a 200×200×100 box that gives a diagonal of 300 and a dist
            // of 150.
            var dist = (box.Maximum - box.Minimum).Length / 2;
            var boxTransform = Matrix.Scaling(dist, dist, dist) * Matrix.Translation(box.Center);
            // The direction is scaled by dist and then offset to the box centre.
            var lightPos = Vector3.TransformCoordinate(dir, boxTransform);
            e.Renderer.DrawDot(lightPos, 10, PixelValue.White);
        }
    }
}
