using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Client panel of a FormControl. Its painting is handed to the given handlers, so the
    /// owner's OnPaint and OnPaintBackground paint the client area.
    /// </summary>
    public class FormPanel : Panel
    {
        private PaintEventHandler onPaintHandler;
        private PaintEventHandler onPaintBackgroundHandler;


        public FormPanel()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }


        public PaintEventHandler OnPaintHandler
        {
            get
            {
                return this.onPaintHandler;
            }
            set
            {
                this.onPaintHandler = value;
            }
        }


        public PaintEventHandler OnPaintBackgroundHandler
        {
            get
            {
                return this.onPaintBackgroundHandler;
            }
            set
            {
                this.onPaintBackgroundHandler = value;
            }
        }


        /// <summary>
        /// A child whose window was made before the panel's (a control that asks for its handle
        /// before it has a parent) is moved under the panel's window, as Windows Forms does when it
        /// creates a control; Mono's Windows Forms leaves such a window on its hidden parking window.
        /// </summary>
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            foreach (Control child in this.Controls)
            {
                if (child.IsHandleCreated)
                {
                    NativeMethods.SetParent(child.Handle, this.Handle);
                }
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.onPaintHandler != null)
            {
                this.onPaintHandler(this, e);
            }
            else
            {
                base.OnPaint(e);
            }
        }


        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (this.onPaintBackgroundHandler != null)
            {
                this.onPaintBackgroundHandler(this, e);
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }
    }
}
