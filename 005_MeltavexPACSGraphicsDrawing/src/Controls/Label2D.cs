/*
 * Draws text labels as GPU textures inside a DrawingControl instead of through WinForms painting.
 * Window painting is suppressed, and the parent's render pass calls OnDraw, which places the text
 * image at the label's Location in pixel coordinates. Text images live in a static pool keyed by
 * graphics provider, font and text, so labels with identical content share one texture. Each label
 * holds at most one pool entry and counts as one reference on it; changing Text or Location, or
 * disposing the label, releases that reference, and the texture is disposed when the last one
 * goes. OnDraw looks a texture up in the pool first and creates and registers one only when none
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class Label2D : Label, IDrawable
    {
        protected IGraphicsProvider _graphicsProvider;

        #region Shared texture management

        /// <summary>
        /// Dictionary key for the pool. Dictionary uses this IEquatable implementation, which
        /// compares provider, font and text; the hash adds the three parts, so equal keys hash
        /// equally.
        /// </summary>
        private class LabelTextureKey : IEquatable<LabelTextureKey>
        {
            private IGraphicsProvider _graphicsProvider;
            private Font _font;
            private string _text;

            public LabelTextureKey(IGraphicsProvider graphicsProvider, Font font, string text)
            {
                _graphicsProvider = graphicsProvider;
                _font = font;
                _text = text;
            }

            public IGraphicsProvider GraphicsProvider { get { return _graphicsProvider; } }
            public Font Font { get { return _font; } }
            public string Text { get { return _text; } }

            protected static int GetFontHashCode(Font font)
            {
                // Hashes the font's string form plus its style, so two equal fonts give the same
                // value.
                string s = font.ToString();
                return (s + font.Style.ToString()).GetHashCode();
            }

            public override int GetHashCode()
            {
                return _graphicsProvider.GetHashCode() + GetFontHashCode(_font) + _text.GetHashCode();
            }

            public bool Equals(LabelTextureKey other)
            {
                return _graphicsProvider.Equals(other._graphicsProvider) && _font.Equals(other._font) && _text.Equals(other._text);
            }


            public override string ToString()
            {
                return string.Format("\"{0}\" {1}/{2}", _text, _font.Name, _font.Size);
            }
        }

        /// <summary>
        /// One pooled texture, together with the number of labels holding it and the time it was
        /// last read.
        /// </summary>
        private class LabelTexture
        {
            private ITexture2D _texture;
            private int _referenceCount;
            private DateTime _lastAccess;
            private LabelTextureKey _key;

            public LabelTexture(ITexture2D texture, LabelTextureKey key)
            {
                _texture = texture;
                _referenceCount = 0;
                _lastAccess = DateTime.Now;
                _key = key;
            }

            public ITexture2D Texture
            {
                get
                {
                    // Every read of Texture, including the memory statistics below, refreshes the
                    // last-access time.
                    _lastAccess = DateTime.Now;
                    return _texture;
                }
            }

            public int ReferenceCount { get { return _referenceCount; } }

            public DateTime LastAccess { get { return _lastAccess; } }

            public LabelTextureKey Key { get { return _key; } }

            public void AddReference()
            {
                _referenceCount++;
            }

            public void DropReference()
            {
                _referenceCount--;
            }

            public override string ToString()
            {
                return string.Format("({0},{1}) {2} {3:t}", _texture.PixelRegion.Width, _texture.PixelRegion.Height, _referenceCount, _lastAccess);
            }
        }

        /// <summary>
        /// Static and shared by every Label2D in the process across all graphics providers; the
        /// provider is part of the key.
        /// </summary>
        private static Dictionary<LabelTextureKey, LabelTexture> _sharedTexturePool = new Dictionary<LabelTextureKey, LabelTexture>();

        /// <summary>
        /// The pool entry this label currently holds a reference on, or null.
        /// </summary>
        private LabelTexture _sharedTexture = null;

        private LabelTextureKey CreateLabelTextureKey() { return new LabelTextureKey(_graphicsProvider, this.Font, Text); }

        protected ITexture2D GetSharedTexture()
        {
            LabelTextureKey key = CreateLabelTextureKey();
            LabelTexture texture;
            // A miss returns null, which tells OnDraw to create the texture.
            if (!_sharedTexturePool.TryGetValue(key, out texture))
            {
                //Not in pool!
                return null;
            }

            // A label adds its reference only once per entry. On first lookup it takes the entry.
            // If its key now maps to a different entry, as after a font change, it releases the
            // old one (possibly disposing it) before taking the new one. If the entry is
            // unchanged, the count stays as is.
            if (_sharedTexture == null)
            {
                //set as current texture
                _sharedTexture = texture;
                _sharedTexture.AddReference();
            }
            else if (_sharedTexture != texture)
            {
                //switch to new texture!
                DeleteSharedTexture();
                _sharedTexture = texture;
                _sharedTexture.AddReference();
            }
            return _sharedTexture.Texture;
        }

        protected void SetSharedTexture(ITexture2D texture)
        {
            //Validate
            if (_sharedTexture != null)
            {
                DeleteSharedTexture();
            }

            LabelTextureKey key = CreateLabelTextureKey();
            // If another label already registered this key, the method returns without pooling the
            // given texture, and this label holds no entry.
            if (_sharedTexturePool.ContainsKey(key)) return;

            //Create and bind to key, add reference
            LabelTexture labelTexture = new LabelTexture(texture, key);
            // The new entry starts at one reference, owned by this label.
            labelTexture.AddReference();
            //Add item to pool
            _sharedTexturePool.Add(key, labelTexture);
            _sharedTexture = labelTexture;

        }

        protected void DeleteSharedTexture()
        {
            if (_sharedTexture != null)
            {
                // Example: two labels with the same text and font share a count of 2. Disposing
                // one leaves 1; disposing the other reaches 0, which removes the key and disposes
                // the texture.
                _sharedTexture.DropReference();

                //check if texture should be disposed
                if (_sharedTexture.ReferenceCount < 1)
                {
                    //remove key
                    _sharedTexturePool.Remove(_sharedTexture.Key);
                    //Destroy texture
                    _sharedTexture.Texture.Dispose();
                }

                _sharedTexture = null;
            }
        }

        protected static int SharedMemoryBytes
        {
            get
            {
                // Sums width times height over every pooled texture, so each shared texture is
                // counted once.
                int size = 0;
                var en = _sharedTexturePool.Values.GetEnumerator();
                while (en.MoveNext())
                {
                    LabelTexture lt = en.Current;
                    size += lt.Texture.PixelRegion.Width * lt.Texture.PixelRegion.Height;
                }
                return size;
            }
        }

        protected static int SavedMemoryBytes
        {
            get
            {
                // Counts the area that extra holders would otherwise duplicate: a 40x12 texture
                // held by 3 labels adds (3-1)*480 = 960.
                int size = 0;
                var en = _sharedTexturePool.Values.GetEnumerator();
                while (en.MoveNext())
                {
                    LabelTexture lt = en.Current;
                    size += (lt.ReferenceCount - 1) * lt.Texture.PixelRegion.Width * lt.Texture.PixelRegion.Height;
                }
                return size;
            }
        }

        #endregion

        public Label2D(IGraphicsProvider graphicsProvider, string text)
            : this(graphicsProvider)
        {
            this.Text = text;
        }

        public DrawType DrawType { get { return _drawType; } set { _drawType = value; } }
        protected DrawType _drawType = DrawType.Annotation;

        public Label2D(IGraphicsProvider graphicsProvider)
        {
            // No double buffering and a fully transparent back color, since the label never paints
            // itself.
            DoubleBuffered = false;
            _graphicsProvider = graphicsProvider;
            BackColor = Color.FromArgb(0, 0, 0, 0);
        }

        protected override CreateParams CreateParams
        {
            //{'Required to show transparent label'}
            get
            {
                var parms = base.CreateParams;
                parms.ExStyle |= 0x20;  // WS_EX_TRANSPARENT
                return parms;
            }
        }

        public override string Text
        {
            set
            {
                // Only a real change does work. Calls from other threads are marshalled to the UI
                // thread with Invoke, which re-enters this setter, and the held texture is
                // released so the next OnDraw looks up or creates one for the new text.
                if (base.Text != value)
                {
                    if (InvokeRequired)
                    {
                        Invoke(((MethodInvoker)delegate() { Text = value; }));
                        return;
                    }
                    base.Text = value;
                    DeleteSharedTexture();
                }
            }
        }

        /// <summary>
        /// Hides Control.Location with new, so only callers holding a Label2D reference reach this
        /// setter. A change marshals to the UI thread like Text and releases the held texture.
        /// </summary>
        public new Point Location
        {
            get { return base.Location; }
            set
            {
                if (base.Location != value)
                {
                    if (InvokeRequired)
                    {
                        Invoke(((MethodInvoker)delegate() { base.Location = value; }));
                        return;
                    }

                    base.Location = value;
                    DeleteSharedTexture();
                }
            }
        }

        /// <summary>
        /// Both paint overrides are empty, so the label appears only through OnDraw in the parent's
        /// render pass.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            //Do not draw!
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            //Force no paint background
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the pool reference before base disposal, so the shared texture is freed if
            // this label was its last holder.
            DeleteSharedTexture();
            base.Dispose(disposing);
        }

        public virtual void OnDraw(ImageDrawingArgs e)
        {
            // Hidden or zero-sized labels draw nothing and neither look up nor create a texture.
            if (!this.Visible) return;
            if (Width <= 0 || Height <= 0) return;
            ITexture2D texture = GetSharedTexture();
            //Create 2D texture if not available
            if (texture == null)
            {
                //Create text image
                texture = _graphicsProvider.CreateTextureWithText(Text, Font);
                //Add to shared memory pool
                SetSharedTexture(texture);
            }

            if (texture != null)
            {
                //Create text parameters
                ITextParams p = e.Renderer.NewTextParams();
                // Stretches the unit rectangle to the texture's pixel size and moves it to
                // Location. Example: for a rectangle spanning 0 to 1, an 80x16 texture at (10, 20)
                // covers x 10..90 and y 20..36.
                p.Renderer.WorldTransform = Matrix.Scaling(texture.PixelRegion.Width, texture.PixelRegion.Height, 1) *
                                          Matrix.Translation(Location.X, Location.Y, 0);
                p.Renderer.ViewTransform = Matrix.Identity;
                // An orthographic projection with top 0 and bottom at the viewport height makes y
                // grow downward, matching WinForms client coordinates.
                p.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0, e.Container.Viewport.Width,
                                                                         e.Container.Viewport.Height, 0, 0, 1);
                //Set texture parameters
                p.Image = texture;
                // ForeColor is passed as the text color.
                p.Color = PixelValue.FromArgb(ForeColor.ToArgb());
                p.Vertices3D = _graphicsProvider.UnitRectangle;
                //Draw image
                e.Renderer.Draw(p);
            }
        }

        #region No-STAThread rendering

        /// <summary>
        /// Measures text width without a window: a 1x1 bitmap supplies the Graphics, and the method
        /// returns the right edge of the measured range inside a 1000x1000 layout box. Null or
        /// empty text returns 0. The caller's StringFormat is modified, since its measurable
        /// character ranges are set on that same object.
        /// </summary>
        public static float MeasureDisplayStringWidth(string text1, Font font, StringFormat strFormat)
        {
            if (string.IsNullOrEmpty(text1))
                return 0;
            using (Image image = new Bitmap(1, 1))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
                {
                    //measure one string
                    StringFormat format = strFormat;
                    RectangleF rect = new RectangleF(0, 0, 1000, 1000);
                    CharacterRange[] ranges = { new CharacterRange(0, text1.Length) };
                    Region[] regions = new Region[1];
                    format.SetMeasurableCharacterRanges(ranges);
                    regions = g.MeasureCharacterRanges(text1, font, rect, format);
                    rect = regions[0].GetBounds(g);
                    regions[0].Dispose();
                    return rect.Right;
                }
            }
        }

        #endregion
    }
}
