namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Meltavex.PACS.Graphics.Drawing.Controls;

    /// <summary>
    /// Pop-up window for vessel analysis.
    /// </summary>
    public class VesselAnalysis : ToolWindow
    {
        private List<VesselPerimeter> _perimeters;
        /// <summary>
        /// Every perimeter and cross-camera accessor in this window goes through this spline, so it
        /// must be set before the window is used.
        /// </summary>
        private SplineModel _currentModel;

        /// <summary>
        /// Initializes a new instance of Vessel Analysis with default parameters.
        /// </summary>
        public VesselAnalysis()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of Vessel Analysis with the given container and spline.
        /// </summary>
        /// <param name="model">
        /// Spline parent of Vessel Perimeter
        /// </param>
        public VesselAnalysis(SplineModel model)
        {
            this._currentModel = model;
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the list of active Vessel Perimeters.
        /// </summary>
        public List<VesselPerimeter> VesselPerimeters
        {
            get
            {
                return this._perimeters;
            }

            set
            {
                this._perimeters = value;
            }
        }

        /// <summary>
        /// Gets or sets the Camera Cross Curve MPR buttons for the Perimeter.
        /// </summary>
        public CameraCrossCurve CrossCam
        {
            get
            {
                return this.Perimeter.CrossCam;
            }

            set
            {
                this.Perimeter.CrossCam = value;
            }
        }

        /// <summary>
        /// Gets or sets the the active spline of this pop-up.
        /// </summary>
        public SplineModel CurrentModel
        {
            get
            {
                return this._currentModel;
            }

            set
            {
                this._currentModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the current Vessel Perimeter.
        /// </summary>
        public VesselPerimeter Perimeter
        {
            get
            {
                return this.CurrentModel.VesselPerimeter;
            }

            set
            {
                this.CurrentModel.VesselPerimeter = value;
            }
        }

        /// <summary>
        /// Gets or sets the active Stenosis.
        /// </summary>
        public Stenosis Stenosis
        {
            get
            {
                return this.listBoxStenosis.SelectedItem as Stenosis;
            }

            set
            {
                this.listBoxStenosis.SelectedItem = value;
            }
        }        

        /// <summary>
        /// Updates and displays the current and past places measured from.
        /// </summary>
        public void UpdateVesselList()
        {
            this.listBoxVessels.Items.Clear();
            foreach (SplineModel spline in this.CurrentModel.TopModel.GetAllDecendantsOfType<ISplineModel>())
            {
                this.listBoxVessels.Items.Add(spline);
            }

            // Reselecting the current spline raises the vessel selection handler, which copies the
            // cross camera and reloads the stenosis list.
            this.listBoxVessels.SelectedItem = this.CurrentModel;
        }

        /// <summary>
        /// Updates the Stenoses list to display the current placed stenoses.
        /// </summary>
        public void UpdateStenosesList()
        {
            this.listBoxStenosis.Items.Clear();
            foreach (Stenosis stenosis in this.Perimeter.Stenoses)
            {
                this.listBoxStenosis.Items.Add(stenosis);
            }
        }

        /// <summary>
        /// Updates the label when stenosis set is done
        /// </summary>
        public void OnDoneStenosis()
        {
            this.labelDragSten.Visible = false;
            this.Perimeter.Parent.ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Annotation, null);
        }

        /// <summary>
        /// Respond to the selection changed event.  This will fire when a new vessel has been selected from the list.
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void listBoxVessels_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching vessels moves the cross camera and analysis window from the old perimeter
            // to the new one. The old perimeter is read before _currentModel changes, because
            // Perimeter is derived from it.
            SplineModel newSelection = this.listBoxVessels.SelectedItem as SplineModel;
            if (newSelection != null)
            {
                VesselPerimeter tempPerimeter = this.Perimeter;
                this._currentModel = newSelection;
                this.Perimeter.CrossCam = tempPerimeter.CrossCam;
                this.Perimeter.AnalysisWindow = tempPerimeter.AnalysisWindow;

                // Logic to handle when no Cross camera exists.
                if (this.Perimeter.CrossCam != null)
                {
                    // Both the cross camera and its curved camera are pointed at the new spline so
                    // that CurvedMPRLength.Draw shows only this vessel's measurements.
                    this.Perimeter.CrossCam.SplineCurve = this.CurrentModel;
                    if (this.Perimeter.CrossCam.CurvedCam != null)
                    {
                        this.Perimeter.CrossCam.CurvedCam.SplineCurve = this.CurrentModel;
                    }

                    this.Perimeter.CrossCam.UpdatePosition(true);
                    this.Perimeter.CrossCam.Parent.ChangeSignal.Fire(null, false);
                }

                // The new perimeter takes over the current edit checkbox state.
                this.Perimeter.EditMode = this.checkBoxEditPerimeter.Checked;
                this.UpdateStenosesList();
            }
        }

        /// <summary>
        /// Respond when the Edit Perimeter checkBox has been checked/unchecked
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void checkBoxEditPerimeter_CheckedChanged(object sender, EventArgs e)
        {
            // Edit and reference modes exclude each other. Unchecking the other box raises its own
            // handler, which fires the redraw; when this box is cleared while reference stays on,
            // the signal is skipped so only one redraw goes out.
            bool fireSignal = true;
            if (this.checkBoxRefPerimeter.Checked && this.checkBoxEditPerimeter.Checked)
            {
                this.checkBoxRefPerimeter.Checked = false;
            }
            else if (!this.checkBoxEditPerimeter.Checked && this.checkBoxRefPerimeter.Checked)
            {
                fireSignal = false;
            }

            if (this.CrossCam.CompareIndicator != null)
            {
                this.CrossCam.CompareIndicator.Fixed = this.checkBoxEditPerimeter.Checked;
            }

            if (this.checkBoxEditPerimeter.Checked)
            {
                this.Perimeter.OnEdit();
            }
            else
            {
                this.Perimeter.OnDoneEdit();
            }

            if (fireSignal)
            {
                this.Perimeter.CrossCam.Parent.ChangeSignal.Fire(null, false);
            }
        }

        /// <summary>
        /// Respond when the Ref Perimeter checkBox has been checked/unchecked
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void checkBoxRefPerimeter_CheckedChanged(object sender, EventArgs e)
        {
            bool fireSignal = true;
            if (this.checkBoxEditPerimeter.Checked && this.checkBoxRefPerimeter.Checked)
            {
                this.checkBoxEditPerimeter.Checked = false;
            }
            else if (this.checkBoxEditPerimeter.Checked && !this.checkBoxRefPerimeter.Checked)
            {
                fireSignal = false;
            }

            if (this.CrossCam.CompareIndicator != null)
            {
                // Swap runs on every change of the reference box, so checking and then unchecking
                // it swaps back.
                this.CrossCam.Swap();
                this.CrossCam.CompareIndicator.Fixed = this.checkBoxRefPerimeter.Checked;
            }

            if (this.checkBoxRefPerimeter.Checked)
            {
                this.Perimeter.OnEdit();
            }
            else
            {
                this.Perimeter.OnDoneEdit();
            }

            if (fireSignal)
            {
                this.Perimeter.CrossCam.Parent.ChangeSignal.Fire(null, false);
            }
        }

        /// <summary>
        /// Respond when the Stenosis listbox has been clicked on
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void listBoxStenosis_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, the last stenosis is shown; with no stenoses, the method leaves
            // the camera untouched.
            Stenosis selected = (Stenosis)this.listBoxStenosis.SelectedItem;
            if (selected == null)
            {
                selected = this.Perimeter.Stenoses.LastOrDefault();
            }

            if (selected == null)
            {
                return;
            }

            // The compare indicator is fixed while both locations are set, then released.
            this.CrossCam.CompareIndicator.Fixed = true;
            this.CrossCam.CompareLocation = selected.Reference;
            this.CrossCam.SplineLocation = selected.Current;
            this.CrossCam.CompareIndicator.Fixed = false;
            this.Perimeter.CrossCam.Parent.ChangeSignal.Fire(null, false);
        }

        /// <summary>
        /// Respond when the New Stenosis button has been clicked on
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void buttonNewStenosis_Click(object sender, EventArgs e)
        {
            SceneModel modelTop = this._currentModel.TopModel as SceneModel;
            if (modelTop != null)
            {
                // Create a new Length Modeland add in the active session.
                CurvedMPRLength model = new CurvedMPRLength(this.CurrentModel);
                modelTop.ActiveSession.Children.Add(model);

                this.labelDragSten.Visible = true;
                this.UpdateStenosesList();
            }
        }

        /// <summary>
        /// Respond when the New Stent button has been clicked on.
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void buttonNewStent_Click(object sender, EventArgs e)
        {
            SceneModel modelTop = this._currentModel.TopModel as SceneModel;
            if (modelTop != null)
            {
                // Create a new Length Model and add in the active session.
                CurvedMPRLength model = new CurvedMPRLength(this.CurrentModel, true);
                modelTop.ActiveSession.Children.Add(model);

                this.labelDragSten.Visible = true;
                this.UpdateStenosesList();
            }
        }

        /// <summary>
        /// Respond when the Delete Stenosis button has been clicked on
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void buttonDeleteStenosis_Click(object sender, EventArgs e)
        {
            if (this.listBoxStenosis.SelectedItem != null)
            {
                Stenosis stenosis = this.listBoxStenosis.SelectedItem as Stenosis;
                // The stenosis's curved line is removed as well as the stenosis itself, so no
                // length measurement is left behind.
                stenosis.CurvedLine.RemoveFromParent();
                stenosis.RemoveFromParent();
                this.UpdateStenosesList();
                this.Perimeter.CrossCam.Parent.ChangeSignal.Fire(null, false);
            }
        }

        /// <summary>
        /// Respond when the Save button has been clicked on
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Save and Cancel both only close the window; edits are already applied to the models
            // as they are made.
            this.Close();
        }

        /// <summary>
        /// Respond when the Cancel button has been clicked on
        /// </summary>
        /// <param name="sender">
        /// Caller of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Dispose of the Stenosis Analysis.
        /// </summary>
        /// <param name="disposing">
        /// Is disposing true/false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VesselAnalysis));
            this.listBoxVessels = new System.Windows.Forms.ListBox();
            this.listBoxStenosis = new System.Windows.Forms.ListBox();
            this.stenosis = new System.Windows.Forms.Label();
            this.checkBoxEditPerimeter = new System.Windows.Forms.CheckBox();
            this.checkBoxRefPerimeter = new System.Windows.Forms.CheckBox();
            this.buttonNewStenosis = new System.Windows.Forms.Button();
            this.buttonDeleteStenosis = new System.Windows.Forms.Button();
            this.vessels = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.labelLength = new System.Windows.Forms.Label();
            this.labelDragSten = new System.Windows.Forms.Label();
            this.labelDist = new System.Windows.Forms.Label();
            this.buttonNewStent = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // listBoxVessels
            //
            this.listBoxVessels.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxVessels, "listBoxVessels");
            this.listBoxVessels.Name = "listBoxVessels";
            this.listBoxVessels.SelectedIndexChanged += new System.EventHandler(this.listBoxVessels_SelectedIndexChanged);
            //
            // listBoxStenosis
            //
            this.listBoxStenosis.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxStenosis, "listBoxStenosis");
            this.listBoxStenosis.Name = "listBoxStenosis";
            this.listBoxStenosis.SelectedIndexChanged += new System.EventHandler(this.listBoxStenosis_SelectedIndexChanged);
            //
            // stenosis
            //
            resources.ApplyResources(this.stenosis, "stenosis");
            this.stenosis.Name = "stenosis";
            //
            // checkBoxEditPerimeter
            //
            resources.ApplyResources(this.checkBoxEditPerimeter, "checkBoxEditPerimeter");
            this.checkBoxEditPerimeter.Name = "checkBoxEditPerimeter";
            this.checkBoxEditPerimeter.UseVisualStyleBackColor = true;
            this.checkBoxEditPerimeter.CheckedChanged += new System.EventHandler(this.checkBoxEditPerimeter_CheckedChanged);
            //
            // checkBoxRefPerimeter
            //
            resources.ApplyResources(this.checkBoxRefPerimeter, "checkBoxRefPerimeter");
            this.checkBoxRefPerimeter.Name = "checkBoxRefPerimeter";
            this.checkBoxRefPerimeter.UseVisualStyleBackColor = true;
            this.checkBoxRefPerimeter.CheckedChanged += new System.EventHandler(this.checkBoxRefPerimeter_CheckedChanged);
            //
            // buttonNewStenosis
            //
            resources.ApplyResources(this.buttonNewStenosis, "buttonNewStenosis");
            this.buttonNewStenosis.Name = "buttonNewStenosis";
            this.buttonNewStenosis.UseVisualStyleBackColor = true;
            this.buttonNewStenosis.Click += new System.EventHandler(this.buttonNewStenosis_Click);
            //
            // buttonDeleteStenosis
            //
            resources.ApplyResources(this.buttonDeleteStenosis, "buttonDeleteStenosis");
            this.buttonDeleteStenosis.Name = "buttonDeleteStenosis";
            this.buttonDeleteStenosis.UseVisualStyleBackColor = true;
            this.buttonDeleteStenosis.Click += new System.EventHandler(this.buttonDeleteStenosis_Click);
            //
            // vessels
            //
            resources.ApplyResources(this.vessels, "vessels");
            this.vessels.Name = "vessels";
            //
            // buttonCancel
            //
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            //
            // buttonSave
            //
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            //
            // labelLength
            //
            resources.ApplyResources(this.labelLength, "labelLength");
            this.labelLength.Name = "labelLength";
            //
            // labelDragSten
            //
            this.labelDragSten.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.labelDragSten, "labelDragSten");
            this.labelDragSten.Name = "labelDragSten";
            //
            // labelDist
            //
            resources.ApplyResources(this.labelDist, "labelDist");
            this.labelDist.Name = "labelDist";
            //
            // buttonNewStent
            //
            resources.ApplyResources(this.buttonNewStent, "buttonNewStent");
            this.buttonNewStent.Name = "buttonNewStent";
            this.buttonNewStent.UseVisualStyleBackColor = true;
            this.buttonNewStent.Click += new System.EventHandler(this.buttonNewStent_Click);
            //
            // VesselAnalysis
            //
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonNewStent);
            this.Controls.Add(this.labelDist);
            this.Controls.Add(this.labelDragSten);
            this.Controls.Add(this.labelLength);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonDeleteStenosis);
            this.Controls.Add(this.buttonNewStenosis);
            this.Controls.Add(this.checkBoxRefPerimeter);
            this.Controls.Add(this.checkBoxEditPerimeter);
            this.Controls.Add(this.vessels);
            this.Controls.Add(this.stenosis);
            this.Controls.Add(this.listBoxStenosis);
            this.Controls.Add(this.listBoxVessels);
            this.Name = "VesselAnalysis";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ListBox listBoxVessels;
        private IContainer components;
        private ListBox listBoxStenosis;
        private Label stenosis;
        private CheckBox checkBoxEditPerimeter;
        private CheckBox checkBoxRefPerimeter;
        private Button buttonNewStenosis;
        private Button buttonDeleteStenosis;
        private Label vessels;
        private Button buttonCancel;
        private Button buttonSave;
        private Label labelLength;
        private Label labelDragSten;
        private Label labelDist;
        private Button buttonNewStent;
    }
}
