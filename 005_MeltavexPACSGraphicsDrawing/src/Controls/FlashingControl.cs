/*
 * Overlay that blinks Image repeatedly until asked to stop. The first visible OnDrawSelf starts a
 * timer, whose tick only calls RefreshParent, and builds the texture. Each draw blends the texture
 * with CurrentAlpha, which by default rises over 500 ms, holds for 3000 ms and falls over 500 ms.
 * When a draw finds alpha at zero, it resets the start time, so the cycle repeats. Setting
 * ShouldStop makes the next draw stop the timer, remove the control from its parent and dispose
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class FlashingControl : TransparentControl
    {
        #region Properties   

        private ITexture2D _texture = null;
        private Bitmap _image = null;
        #region Properties
        /// <summary>
        /// This property set/return the fadeIn time value.
        /// </summary>
        public int FadeInMilliseconds { get { return _fadeInMilliseconds; } set { _fadeInMilliseconds = value; } }
        /// <summary>
        /// Shorter fades than FadeInFadeOut's 3000 ms give a quicker blink, while the 3000 ms hold
        /// stays the same.
        /// </summary>
        private int _fadeInMilliseconds = 500;

        /// <summary>
        /// This method set/return the fadeOut time value.
        /// </summary>
        public int FadeOutMilliseconds { get { return _fadeOutMilliseconds; } set { _fadeOutMilliseconds = value; } }
        private int _fadeOutMilliseconds = 500;

        public int DurationMilliseconds { get { return _durationMilliseconds; } set { _durationMilliseconds = value; } }
        private int _durationMilliseconds = 3000;

        public int IntervalMilliseconds { get { return _intervalMilliseconds; } set { _intervalMilliseconds = value; } }
        private int _intervalMilliseconds = 100;


        /// <summary>
        /// This method set/return the image for this fade in/out control.
        /// </summary>
        public Bitmap Image { get { return _image; } set { _image = value; this.Size = new System.Drawing.Size(Math.Max(Image.Size.Width / 4, 64), Math.Max(Image.Size.Height / 4, 64)); } }


        #endregion

        /// <summary>
        /// Uses the same phases and timer side effect as FadeInFadeOut's CurrentAlpha. With the
        /// defaults: 250 ms gives 0.5. At 2000 ms it is in the hold and sets the interval to 1500.
        /// 3750 ms gives 0.5 again, and from 4000 ms on it is 0 until a draw restarts the cycle.
        /// </summary>
        public float CurrentAlpha
        {
            get
            {
                double timeFromStart = (DateTime.Now - _timerStarted).TotalMilliseconds;

                // The 0.001 floor matters because OnDrawSelf restarts on exactly 0. Right after a
                // restart, alpha reads as 0.001 rather than 0.
                if (timeFromStart < _fadeInMilliseconds) // fading in                
                    return Math.Max((float)timeFromStart / (float)_fadeInMilliseconds, 0.001F);

                timeFromStart = timeFromStart - _fadeInMilliseconds;

                if (timeFromStart < _durationMilliseconds) // in full display mode
                {
                    int newInterval = (int)(_durationMilliseconds - timeFromStart);
                    if (newInterval < 1) newInterval = 1;
                    _timer.Interval = newInterval;
                    return 1.0f;
                }
                else
                    _timer.Interval = _intervalMilliseconds;
                timeFromStart = timeFromStart - _durationMilliseconds;

                if (timeFromStart < _fadeOutMilliseconds) // fading out                
                    return 1.0f - ((float)timeFromStart / (float)_fadeOutMilliseconds);
                return 0;
            }
        }

        Timer _timer;
        DateTime _timerStarted;

        public void SetupTimer()
        {
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = _intervalMilliseconds;
            _timerStarted = DateTime.Now;
            _timer.Start();
            // The tick only triggers RefreshParent. Stopping and restarting are both decided in
            // OnDrawSelf.
            _timer.Tick += (o1, e1) =>
            {
                this.RefreshParent();
               

            };

        }      
        #endregion

        #region Variables
        /// <summary>
        /// Required designer variable.
        /// </summary>        
        private System.ComponentModel.IContainer components;
        #endregion

        private bool _shouldStop = false;
        /// <summary>
        /// Read only in OnDrawSelf, so a stop takes effect on the next draw of a visible control.
        /// </summary>
        public bool ShouldStop { get {return _shouldStop; } set { _shouldStop = value; } }

        #region Constructors
        /// <summary>
        /// This is the constructor use when a control is created programmatically.
        /// </summary>
   
        public FlashingControl()
        {           
            InitializeComponent();            
        }

       

        #endregion

        #region Destructors
        /// <summary>
        /// Cleans up the resources used by this instance.
        /// </summary> 
        protected override void Dispose(bool disposing)
        {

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
        #endregion

        protected override void OnDrawSelf(IRenderer renderer, IDrawingContainer container)
        {
            if (!this.Visible)
                return;

            if (_timer == null)
                SetupTimer();

            // The control is removed and disposed in the middle of drawing. Parent must be
            // non-null, and nothing else is drawn for this frame.
            if (ShouldStop)
            {
                _timer.Stop();
                this.Parent.Controls.Remove(this);
                this.Dispose(true);                
                return;
            }

            // Restarts the cycle. The CurrentAlpha read further down then uses the new start, so
            // it returns about 0.001.
            if( this.CurrentAlpha == 0)
                _timerStarted = DateTime.Now;
            

            // Built once from the Image held at the first visible draw, which must be non-null.
            if (_texture == null) {               
                _texture = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(Image.Width, Image.Height, PixelType.ARGB), 1);                
                PixelStream.FromBitmap(Image).Fill(_texture.LockForWriting());
                _texture.UnlockAll();
                

            }


            if (_texture != null)
            {
                var texparam = renderer.NewTexture2DParams();
                // Places the unit rectangle at the control's Location and size, in the parent's
                // client pixels with y down.
                texparam.Renderer.WorldTransform = Matrix.Scaling(this.Width, this.Height, 1) * Matrix.Translation(this.Location.X, this.Location.Y, 0);
                texparam.Renderer.ViewTransform = Matrix.Identity;

                System.Drawing.Size parentsize = this.Parent.Size;
                texparam.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0, parentsize.Width, parentsize.Height, 0, 0, 1);


                texparam.Image.Texture = _texture;
                texparam.Image.Intercept = 0.0f;
                texparam.Image.Slope = 1.0f;
                //blendingTechnique = 7 (AlphaLuminance)

                texparam.Blending.BlendingTechnique = BlendingTechnique.Average;
                // The blink's current opacity. Reading it also retunes the timer.
                texparam.Blending.BlendFactor = this.CurrentAlpha;
                texparam.Vertices3D = GraphicsProvider.UnitRectangle;

                renderer.Draw(texparam);
            }            
        }

       

        #region UserControl Member functions

        #region Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion

        #endregion
    }
}
