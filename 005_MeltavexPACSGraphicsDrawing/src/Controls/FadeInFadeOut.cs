/*
 * Overlay that shows Image once as a texture whose opacity rises, holds and falls, and then takes
 * itself out of its parent. Setting Image sizes the control to a quarter of the bitmap, at least
 * 64 pixels each way; 400×120 gives 100×64. The first visible OnDrawSelf starts a WinForms timer
 * and builds the texture. Each tick calls RefreshParent, and CurrentAlpha, computed from the time
 * since start, sets the blend factor and retunes the timer. When alpha reaches zero, the tick
 * hides, removes and disposes the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class FadeInFadeOut : TransparentControl
    {
        private ITexture2D _texture = null;
        private Bitmap _image = null;
        #region Properties
        /// <summary>
        /// This property set/return the fadeIn time value.
        /// </summary>
        public int FadeInMilliseconds { get { return _fadeInMilliseconds; } set { _fadeInMilliseconds = value; } }
        private int _fadeInMilliseconds = 3000;

        /// <summary>
        /// This method set/return the fadeOut time value.
        /// </summary>
        public int FadeOutMilliseconds { get { return _fadeOutMilliseconds; } set { _fadeOutMilliseconds = value; } }
        private int _fadeOutMilliseconds = 3000;

        public int DurationMilliseconds { get { return _durationMilliseconds; } set { _durationMilliseconds = value; } }
        private int _durationMilliseconds = 3000;

        public int IntervalMilliseconds { get { return _intervalMilliseconds; } set { _intervalMilliseconds = value; } }
        /// <summary>
        /// Tick period during the fades. During the hold, CurrentAlpha stretches the interval to
        /// the time remaining.
        /// </summary>
        private int _intervalMilliseconds = 100;

        
        /// <summary>
        /// This method set/return the image for this fade in/out control.
        /// </summary>
        public Bitmap Image { get {return _image;} set { _image = value; this.Size = new System.Drawing.Size( Math.Max(Image.Size.Width/4,64), Math.Max(Image.Size.Height/4, 64));} }


        #endregion
 
          #region Constructors
        /// <summary>
        /// This is the constructor use when a control is created programmatically.
        /// </summary>

        public FadeInFadeOut()
        {           
            InitializeComponent();            
        }

       

        #endregion

        /// <summary>
        /// Cleans up the resources used by this instance.
        /// </summary> 
        protected override void Dispose(bool disposing)
        {

            // Releases the texture, the timer and the designer components when disposing from
            // code.
            if (disposing)
            {
                if (_texture != null)
                {
                    _texture.Dispose();
                    _texture = null;
                }
            
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// Reads the clock on each access and, as a side effect, changes _timer.Interval, so
        /// SetupTimer must have run first. Example with the 3000 ms defaults: at 1500 ms alpha is
        /// 0.5. At 4000 ms it is in the hold, returns 1 and sets the interval to 2000, so the next
        /// tick lands at the end of the hold. At 7500 ms it is 0.5 again, and from 9000 ms on it is
        /// 0.
        /// </summary>
        public float CurrentAlpha
        {
            get
            {
                double timeFromStart = (DateTime.Now - _timerStarted).TotalMilliseconds;

                // The 0.001 floor keeps alpha above zero at the very start, so the tick's <= 0
                // check cannot end the control before it has faded in.
                if (timeFromStart < _fadeInMilliseconds) // fading in                
                    return  (float)Math.Max((float)timeFromStart / (float)_fadeInMilliseconds, 0.001);                                    

                timeFromStart = timeFromStart - _fadeInMilliseconds;

                if (timeFromStart < _durationMilliseconds) // in full display mode
                {
                    int newInterval = (int)(_durationMilliseconds - timeFromStart);
                    // Keeps the interval at least 1 ms, the smallest value the timer accepts.
                    if (newInterval < 1) newInterval = 1;
                    _timer.Interval = newInterval;
                    return 1.0f;
                }
                else
                    _timer.Interval = _intervalMilliseconds;
                timeFromStart = timeFromStart - _durationMilliseconds;

                if (timeFromStart < _fadeOutMilliseconds) // fading out                
                    return 1.0f - ( (float)timeFromStart / (float)_fadeOutMilliseconds);                                                                            
                return 0;                                
            }
        }

        Timer _timer ;
        DateTime _timerStarted;

        public void SetupTimer() {
            // The handler is attached after Start. That is enough, because ticks run on the
            // message loop of this thread, and none can arrive before this method returns.
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = _intervalMilliseconds;
            _timerStarted = DateTime.Now;
            _timer.Start();
            _timer.Tick += (o1, e1) => {
                this.RefreshParent();
               
                // True only after fade-in, hold and fade-out have all elapsed. Disposal also frees
                // the texture and the timer.
                if (this.CurrentAlpha <= 0)
                {
                    this.Visible = false;
                    _timer.Stop();
                    this.Parent.Controls.Remove(this);
                    this.Dispose();
                }

            };
        
        }

        protected override void OnDrawSelf(IRenderer renderer, IDrawingContainer container)
        {
            // A hidden instance draws nothing and never starts its timer.
            if (!this.Visible)
                return;

            if (_timer == null)
                SetupTimer();

            
            if (_texture == null) {
                // Built once from the Image held at the first visible draw, which must be
                // non-null. Assigning Image later does not rebuild it.
                _texture = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(Image.Width, Image.Height, PixelType.ARGB), 1);                
                PixelStream.FromBitmap(Image).Fill(_texture.LockForWriting());
                _texture.UnlockAll();

               
            }


            if (_texture != null)
            {
                var texparam = renderer.NewTexture2DParams();
                // The unit rectangle is scaled to the control's size and moved to its Location.
                // The ortho projection spans the parent's client size with y down, so the image
                // lands where the control sits inside its parent; Parent must be set.
                texparam.Renderer.WorldTransform = Matrix.Scaling(this.Width, this.Height, 1) * Matrix.Translation(this.Location.X, this.Location.Y, 0);
                texparam.Renderer.ViewTransform = Matrix.Identity;

                System.Drawing.Size parentsize = this.Parent.Size;
                texparam.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0, parentsize.Width, parentsize.Height, 0, 0, 1);


                texparam.Image.Texture = _texture;               
                texparam.Image.Intercept = 0.0f;
                texparam.Image.Slope = 1.0f;
                //blendingTechnique = 7 (AlphaLuminance)

                texparam.Blending.BlendingTechnique = BlendingTechnique.Average;
                // This frame's opacity. Reading it here also retunes the timer for the next tick.
                texparam.Blending.BlendFactor = this.CurrentAlpha;
                texparam.Vertices3D = GraphicsProvider.UnitRectangle;

                renderer.Draw(texparam);
            }            
        }

         #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "FadeInFadeOut";
            this.Size = new System.Drawing.Size(501, 491);
            this.ResumeLayout(false);

        }
#endregion

         #region Variables
        /// <summary>
        /// Required designer variable.
        /// </summary>        
        private System.ComponentModel.IContainer components;
        #endregion


    }
}
