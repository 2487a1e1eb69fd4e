/*
 * Small hand-cursor square, light blue and 20×20 by default, that owns a MouseFilter with
 * WrapMouse enabled and with its Parent pointing back at the square. Assigning a new filter
 * detaches the old one before the new one is wired up the same way the constructor does it.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class DragSquare : UserControl
    {


        public DragSquare()
        {
            this.BackColor = System.Drawing.Color.LightBlue;
            _mouseFilter = new MouseFilter();
            _mouseFilter.WrapMouse = true;
            _mouseFilter.Parent = this;
        }
        MouseFilter _mouseFilter;
        public MouseFilter MouseFilter
        {
            get { return _mouseFilter; }
            set
            {
                // The old filter's Parent is cleared so it no longer refers to this square. The
                // new value must be non-null, because its WrapMouse and Parent are set straight
                // away.
                if (_mouseFilter != null)
                {
                    _mouseFilter.Parent = null;
                }
                _mouseFilter = value;
                _mouseFilter.WrapMouse = true;
                _mouseFilter.Parent = this;
            }
        }

        /// <summary>
        /// Gets the default cursor for the control.
        /// </summary>
        protected override Cursor DefaultCursor
        {
            get
            {
                return System.Windows.Forms.Cursors.Hand;
            }
        }

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override System.Drawing.Size DefaultSize
        {
            get
            {
                return new System.Drawing.Size(20, 20);
            }
        }
        #region Designer generated code

        private MouseFilterComponent mouseFilterComponent1;
        private IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mouseFilterComponent1 = new Meltavex.PACS.Graphics.Drawing.Controls.MouseFilterComponent(this.components);
            this.SuspendLayout();
            // 
            // DragSquare
            // 
            this.Name = "DragSquare";
            this.ResumeLayout(false);
        }

        #endregion
    }
    
}
