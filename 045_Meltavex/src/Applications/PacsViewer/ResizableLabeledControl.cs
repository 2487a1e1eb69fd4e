/*
 * Hosts an auto-fit label whose horizontal drag resizes the whole control, and gives the derived
 * wrappers a shared ValueChangedEvent and an Available switch. A left-button press on the label
 * starts a drag. Each mouse move adds the horizontal change to Width, and releasing the button
 * ends the drag. Setting Available to false hides the control and remembers whether it was
 * visible, so setting it back to true can restore that state.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

#endregion

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// A user control that has a text box and a movable boundary
    /// </summary>
    public class ResizableLabeledControl : System.Windows.Forms.UserControl
    {
        private bool _available = true;
        /// <summary>
        /// Set only by a left-button press on the label and cleared by any button release; while it
        /// is true, mouse moves over the label resize the control.
        /// </summary>
        private bool m_dragging;
        /// <summary>
        /// Last pointer X in label coordinates, so each move applies only the change since the
        /// previous mouse event.
        /// </summary>
        private int m_lastx;
        private Meltavex.Libraries.WindowsControls.AutoFitLabel m_label;
        private bool _previousVisibilityState;


        private System.ComponentModel.Container components = null;

        #region Public Methods

        public ResizableLabeledControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Seeds the remembered visibility, so setting Available to true before it was ever
            // false restores the initial Visible value.
            _previousVisibilityState = this.Visible;
        }

        public event EventHandler ValueChangedEvent;
        protected virtual void OnValueChanged(EventArgs args)
        {
            if (this.ValueChangedEvent != null) ValueChangedEvent(this, args);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResizableLabeledControl));
            this.m_label = new Meltavex.Libraries.WindowsControls.AutoFitLabel();
            this.SuspendLayout();
            // 
            // m_label
            // 
            this.m_label.AlignStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.AlignStyles.None;
            this.m_label.Cursor = System.Windows.Forms.Cursors.SizeWE;
            resources.ApplyResources(this.m_label, "m_label");
            this.m_label.EllipisStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.EllipisStyles.End;
            this.m_label.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_label.Name = "m_label";
            this.m_label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.m_label.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.m_label.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // ResizableLabeledControl
            // 
            this.Controls.Add(this.m_label);
            this.Name = "ResizableLabeledControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Other buttons neither start a drag nor move the stored X.
            if (e.Button == MouseButtons.Left)
            {
                m_dragging = true;
                m_lastx = e.X;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_dragging)
            {
                // Example: last X was 100 and the pointer is now at 112, so diff is 12 and a
                // 200-pixel control becomes 212. A result of 30 or less is refused, though m_lastx
                // still advances.
                int diff = e.X - m_lastx;
                m_lastx = e.X;
                if (Width + diff > 30)
                {
                    Width += diff;
                }
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            this.m_dragging = false;
        }

        #region Properties

        public System.Windows.Forms.Label Label
        {
            get { return m_label; }
        }

        public bool Available
        {
            get
            {
                return _available; 
            } 
            set
            {
                // Only a real change acts, so setting false twice does not overwrite the saved
                // state with the already-hidden false.
                if( _available != value )
                {
                    _available = value;
                    if( _available )
                    {
                        Visible = _previousVisibilityState;
                    }
                    else
                    {
                        _previousVisibilityState = this.Visible;
                        Visible = false;
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
