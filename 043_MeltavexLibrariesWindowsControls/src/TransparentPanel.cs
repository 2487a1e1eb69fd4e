using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Panel base whose parent shows through, because it draws no background of its own. Derived
    /// classes must implement OnPaint.
    /// </summary>
    public abstract class TransparentPanel : Panel
    {
        public TransparentPanel()
            : base()
        {
            InitializeComponent();
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            // Add the transparent flag
            get
            {
                CreateParams CP = base.CreateParams;
                // 0x20 is WS_EX_TRANSPARENT, so siblings underneath are painted before this
                // control.
                CP.ExStyle = CP.ExStyle | 0x20;
                return CP;
            }
        }

        // Force a re-draw
        protected void InvalidateEx()
        {
            // A panel without a parent has nothing to repaint behind it.
            if (Parent == null)
                return;
            Rectangle Rc = new Rectangle(Location, Size);
            // The parent area under the panel, including its children, is invalidated so the
            // content behind is redrawn before the panel paints over it.
            Parent.Invalidate(Rc, true);
        }

        /// <summary>
        /// Painting no background leaves the parent's pixels visible; calling the base here would
        /// erase them.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Don't wipe out the background
        }
        #region Code that was in the designer.cs file

        //Required designer variable.
        private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
				if (components != null)
				{
					components.Dispose();
				}
            }
            base.Dispose(disposing);
        }

        protected abstract override void OnPaint(PaintEventArgs e);
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion
    }
}
