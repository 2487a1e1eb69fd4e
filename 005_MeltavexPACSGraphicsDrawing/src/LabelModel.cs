/*
 * Draws a text string as a textured quad in screen space, placed next to the projected position of
 * a 3D anchor point. The texture is built lazily in Draw and thrown away whenever anything that
 * affects the label changes: text, font, visibility, alignment, Alignment3D or Pad, or a
 * PropertyChanged event from the font. GetBounds projects the anchor and picks an alignment. That
 * is either the fixed Alignment or the one of eight screen directions closest to Alignment3D as
 * seen from the camera. It then offsets the text rectangle by the Pad gap.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing {
    public class LabelModel : PlanarModel {
        /// <summary>
        /// Cached rendering of Text. Null means it is rebuilt on the next Draw.
        /// </summary>
        private ITexture2D _texture = null;
        private GraphicsFont _font = null;
        /// <summary>
        /// This is a direction in model space. When it is set, it overrides Alignment in GetBounds.
        /// </summary>
        private Vector3? _alignment3D = null;
        private bool _visible = true;
        private string _text = "";
        private ContentAlignment _alignment = ContentAlignment.MiddleLeft;
        /// <summary>
        /// Gap, in screen units, between the anchor and the nearest edge of the text.
        /// </summary>
        private int _pad = 5;


        public LabelModel() {
        }

        public LabelModel(string text) {
            this.Text = text;
        }

        private void DisposeTexture() {
            if (_texture != null) {
                _texture.Dispose();
            }
            _texture = null;
        }

        protected override void DisposeManaged() {
            DisposeTexture();
            if (_font != null) {
                _font.Dispose();
            }
            base.DisposeManaged();
        }

        public override string Name {
            get { return "Text"; }
        }

        public GraphicsFont Font {
            get {
                // The default font is created on first access and subscribed to, so later edits to
                // it still invalidate the texture.
                if (_font == null) {
                    _font = new GraphicsFont();
                    DisposeTexture();
                    _font.PropertyChanged += new PropertyChangedEventHandler(_font_PropertyChanged);
                }
                return _font;
            }
            set {
                if (_font != null) {
                    // Removing a handler through a new delegate instance works because delegates
                    // compare equal by target and method.
                    _font.PropertyChanged -= new PropertyChangedEventHandler(_font_PropertyChanged);
                    _font.Dispose();
                }
                _font = value;
                if (_font != null) {
                    _font.PropertyChanged += new PropertyChangedEventHandler(_font_PropertyChanged);
                }
                DisposeTexture();
            }
        }

        void _font_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            DisposeTexture();
        }

        public bool Visible {
            get { return _visible; }
            set {
                _visible = value;
                DisposeTexture();
            }
        }

        public string Text {
            get { return _text; }
            set {
                _text = value;
                DisposeTexture();
            }
        }

        public override bool ModelValid {
            get { return true; }
        }

        /// <summary>
        /// Labels are never hit by the mouse.
        /// </summary>
        public override bool DoesIntersectInPlane(Vector2 mousePoint, IDrawingContainer drawingContainer) {
            return false;
        }

        public override void Draw(ImageDrawingArgs e) {
            if (!Visible || string.IsNullOrEmpty(Text)) {
                return;
            }
            if (_texture == null) {
                // The texture is rebuilt from the current Text and font after any invalidation.
                _texture = GraphicsProvider.CreateTextureWithText(Text, Font.Font);
            }
            if (_texture != null) {
                var rect = GetBounds(e.Container);
                var textParams = e.Renderer.NewTextParams();
                // This scales the unit rectangle to the label size and moves it to the rectangle's
                // origin. The projection maps viewport pixels with y growing downward, because top
                // is 0 and bottom is the viewport height.
                textParams.Renderer.WorldTransform = Matrix.Scaling(rect.Width, rect.Height, 1) * Matrix.Translation(rect.X, rect.Y, 0);
                textParams.Renderer.ViewTransform = Matrix.Identity;
                textParams.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0, e.Container.Viewport.Width, e.Container.Viewport.Height, 0, 0.0f, 1.0f);
                textParams.Image = _texture;
                textParams.Color = Color;
                textParams.Vertices3D = GraphicsProvider.UnitRectangle;
                e.Renderer.Draw(textParams);
            }
        }


        public override bool IsVisibleInContainer(IDrawingContainer container) {
            // A label attached to a parent takes its visibility from that parent.
            if (this.Parent == null) {
                return base.IsVisibleInContainer(container);
            }
            else {
                return Parent.IsVisibleInContainer(container);
            }
        }

        public Vector3? Alignment3D {
            get { return _alignment3D; }
            set {
                _alignment3D = value;
                DisposeTexture();
            }
        }

        public ContentAlignment Alignment {
            get { return _alignment; }
            set {
                _alignment = value;
                DisposeTexture();
            }
        }

        public int Pad {
            get { return _pad; }
            set {
                _pad = value;
                DisposeTexture();
            }
        }

        /// <summary>
        /// Subclasses override this to move the anchor. The default is the model's world centre.
        /// </summary>
        public virtual Vector3 GetWorldAnchorPoint(IDrawingContainer container) {
            return WorldCenter;
        }

        protected Size GetSize(IDrawingContainer container) {
            Size textSize;
            // Before the first Draw builds a texture, the size is measured with GDI+ on the
            // container's window and rounded up. After that, the texture's pixel size is used.
            if (_texture == null) {
                using (var gr = System.Drawing.Graphics.FromHwnd(container.Handle)) {
                    textSize = Size.Ceiling(gr.MeasureString(Text, Font.Font));
                }
            }
            else {
                return new Size(this._texture.PixelRegion.Width, _texture.PixelRegion.Height);
            }
            return textSize;
        }

        protected virtual RectangleF GetBounds(IDrawingContainer container) {
            var textSize = GetSize(container);
            int width = textSize.Width;
            int height = textSize.Height;
            var projected = new Vector4(container.ProjectPoint(GetWorldAnchorPoint(container)), 1);
            if (projected.W <= 0) {//Behind Camera
                return new RectangleF(-10000, -10000, 1, 1); //hide it somewhere else
            }
            // The perspective divide turns the projected point into screen coordinates.
            var v = new Vector2(projected.X / projected.W, projected.Y / projected.W);

            ContentAlignment a = Alignment;
            // Example: with Alignment3D of (1,0,0), a view direction of about (1,0,0) scores 1
            // against MiddleRight, so MiddleRight wins. MiddleCenter is not in the table, so this
            // path never picks it.
            if (Alignment3D != null) {
                Vector3 alignmentDirection = Vector3.TransformNormalOrtho(Alignment3D.Value, this.ToWorldTransform);
                Vector3 viewDir = Vector3.TransformNormalOrtho(alignmentDirection, container.ViewTransform);
                float sqrt2 = (float)(1f / Math.Sqrt(2.0));
                Tuple<ContentAlignment, Vector3>[] alignments = new Tuple<ContentAlignment, Vector3>[]{ 
                        Tuple.Create(ContentAlignment.BottomCenter,new Vector3(0,-1,0)),
                        Tuple.Create(ContentAlignment.BottomLeft,new Vector3(-sqrt2,-sqrt2,0)),
                        Tuple.Create(ContentAlignment.BottomRight,new Vector3(sqrt2,-sqrt2,0)),
                        Tuple.Create(ContentAlignment.MiddleLeft,new Vector3(-1,0,0)),
                        Tuple.Create(ContentAlignment.MiddleRight,new Vector3(1,0,0)),
                        Tuple.Create(ContentAlignment.TopCenter,new Vector3(0,1,0)),
                        Tuple.Create(ContentAlignment.TopLeft,new Vector3(-sqrt2,sqrt2,0)),
                        Tuple.Create(ContentAlignment.TopRight,new Vector3(sqrt2,sqrt2,0)),};

                // The table entry whose unit direction gives the largest dot product with the view
                // direction is chosen.
                a = Util.MaxElement(alignments, t => Vector3.Dot(viewDir, t.Item2)).Item1;
            }
            // Example, with width 80, Pad 5 and anchor x of 200: Left alignments give 205, Center
            // alignments give 160 (width / 2 is integer division), and Right alignments give 115.
            if (a == ContentAlignment.BottomLeft || a == ContentAlignment.MiddleLeft || a == ContentAlignment.TopLeft) {
                v.X += Pad;
            }
            else if (a == ContentAlignment.BottomCenter || a == ContentAlignment.MiddleCenter || a == ContentAlignment.TopCenter) {
                v.X -= width / 2;
            }
            else if (a == ContentAlignment.BottomRight || a == ContentAlignment.MiddleRight || a == ContentAlignment.TopRight) {
                v.X -= width + Pad;
            }

            // Since y grows downward, Top puts the text below the anchor. Example, with height 20
            // and Pad 5: Top adds 5, Middle subtracts 10 and Bottom subtracts 25.
            if (a == ContentAlignment.TopLeft || a == ContentAlignment.TopCenter || a == ContentAlignment.TopRight) {
                v.Y += Pad;
            }
            else if (a == ContentAlignment.MiddleLeft || a == ContentAlignment.MiddleCenter || a == ContentAlignment.MiddleRight) {
                v.Y -= height / 2;
            }
            else if (a == ContentAlignment.BottomLeft || a == ContentAlignment.BottomCenter || a == ContentAlignment.BottomRight) {
                v.Y -= height + Pad;
            }


            return new RectangleF(v.X, v.Y, width, height);
        }


    }
}
