/*
 * Provides a child window that tracks the study being dictated, titles itself with the study name
 * and offers an always-on-top option stored in dialog preferences. Assigning a different Study
 * ends the old session and starts the new one, and closing the window ends the current one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.DocumentServices;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.AppCore;


namespace Meltavex.Applications.PacsViewer
{
    public class DictationForm : ViewerChildWindow
    {
        private StudyDocumentViewModel _study;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox alwaysOnTopCheck;

        public DictationForm(Form parent, IDialogPreferenceProvider prefProvider) : base(parent, prefProvider)
        {
            InitializeComponent();

            // InitializeComponent sets Font scaling; switching to None here turns off automatic
            // scaling, so the manual Scale below is the one that applies.
            this.AutoScaleMode = AutoScaleMode.None;
            if (!DesignMode)
            {
                // Form resize resize issue. This is .NET 1.1 bug hack
                SizeF newDimensions = this.AutoScaleDimensions;
                if (newDimensions.Width != this.AutoScaleBaseSize.Width)
                {
                    // The factor is the ratio of current to base dimensions on each axis, so a
                    // width of 8 against a base of 6 scales by 1.333. The base is then updated so
                    // that a later check sees no difference.
                    SizeF factor = new SizeF((float)newDimensions.Width / (float)this.AutoScaleBaseSize.Width, (float)newDimensions.Height / (float)this.AutoScaleBaseSize.Height);
                    this.Scale(factor);
                    this.AutoScaleBaseSize = newDimensions.ToSize();
                }
            }
        }

        public StudyDocumentViewModel Study
        {
            get
            {
                return _study;
            }
            set
            {
                // Only a different reference triggers the end and start pair, so assigning the
                // same study again does nothing, and assigning null ends the old study without
                // changing the title.
                if (_study != value)
                {
                    EndDictation();
                    _study = value;
                    StartDictation();
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Setting the checkbox raises CheckedChanged when the value differs. That handler
            // applies TopMost and writes the same value back to preferences.
            alwaysOnTopCheck.Checked = Preferences.StayVisible;
        }

        protected override void OnClosed(EventArgs e)
        {
            EndDictation();
            base.OnClosed(e);
        }

        private void OnAlwaysOnTopCheckChanged(object sender, EventArgs e)
        {
            TopMost = alwaysOnTopCheck.Checked;
            this.Preferences.StayVisible = alwaysOnTopCheck.Checked;
        }

        private void StartDictation()
        {
            if (_study == null)
                return;

            Text = String.Format(Strings.DictationForm0001, _study.Name);
        }

        private void EndDictation()
        {
            if (_study == null)
                return;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region [ Windows Form Designer generated code ]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DictationForm));
            this.alwaysOnTopCheck = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // alwaysOnTopCheck
            // 
            resources.ApplyResources(this.alwaysOnTopCheck, "alwaysOnTopCheck");
            this.alwaysOnTopCheck.Name = "alwaysOnTopCheck";
            this.alwaysOnTopCheck.UseVisualStyleBackColor = true;
            this.alwaysOnTopCheck.CheckedChanged += OnAlwaysOnTopCheckChanged;
            // 
            // DictationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.alwaysOnTopCheck);
            this.Name = "DictationForm";
            this.SaveLocation = true;
            this.SaveSize = true;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
