/*
 * Empty WinForms user control whose designer component container is disposed along with the
 * control.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Meltavex.Pacs.StudyBrowser.Controls
{
    public class PresenterViewControl : UserControl
    {
        private System.ComponentModel.IContainer components;

        public PresenterViewControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
