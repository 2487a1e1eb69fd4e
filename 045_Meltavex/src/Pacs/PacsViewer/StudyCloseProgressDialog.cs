/*
 * Shows a fixed, uncloseable Windows Forms dialog with overall and per-series progress while a
 * study document is cancelled and saved in the background. Assigning Study sets the title and
 * subscribes to the study's cancelling progress and to each item in Series and DatasetSeriesList;
 * Study must be set before the form loads, because OnLoad hands it to a CloseStudyDocument started
 * with ExecuteAsync. When that operation completes, the form closes itself, and OnClosed detaches
 * every handler it attached.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.PacsViewer
{
    public class StudyCloseProgressDialog : Form
    {
        // Controls
        private IContainer components;
        private ProgressBar _totalProgress;
        private Label label2;
        private Label _seriesProgressLabel;
        private ProgressBar _seriesProgress;

        // Data Members
        private const string TitleText = "Closing study: {0}";
        private const string SeriesProgressText = "Series: {0}";

        private StudyDocumentViewModel _study;
        private CloseStudyDocument _closeStudy;

        public StudyCloseProgressDialog()
        {
            this.InitializeComponent();
        }

        public StudyDocumentViewModel Study
        {
            get
            {
                return _study;
            }
            set
            {
                // The title is reset first, so assigning null leaves "Closing study: " with no
                // description.
                this.Text = String.Format(TitleText,String.Empty);
                if ((_study = value) != null)
                {
                    this.Text = String.Format(TitleText, _study.Model.DocumentData.StudyDescription);
                    _study.CancellingProgressChanged += new EventHandler<ProgressChangedEventArgs>(this.OnStudyCancellingProgressChanged);
                    foreach (var seriesDoc in _study.Series)
                    {
                        seriesDoc.CancellingProgressChanged += new EventHandler<ProgressChangedEventArgs>(this.OnSeriesCancellingProgressChanged);
                    }
                    foreach (var seriesDoc in _study.DatasetSeriesList)
                    {
                        seriesDoc.CancellingProgressChanged += new EventHandler<ProgressChangedEventArgs>(this.OnSeriesCancellingProgressChanged);
                    }

                }
            }
        }

        /// <summary>
        /// Handler removal matches the delegates added in Study and OnLoad by target and method, so
        /// new delegate instances work here.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (_closeStudy != null)
            {
                _closeStudy.Completed -= new AsyncCompletedEventHandler(this.OnStudyCloseCompleted);
                _closeStudy = null;
            }

            if (this.Study != null)
            {
                this.Study.CancellingProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.OnStudyCancellingProgressChanged);
                foreach (var seriesDoc in _study.Series)
                {
                    seriesDoc.CancellingProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.OnSeriesCancellingProgressChanged);
                }
                foreach (var seriesDoc in _study.DatasetSeriesList)
                {
                    seriesDoc.CancellingProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.OnSeriesCancellingProgressChanged);
                }
            }
            base.OnClosed(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Close the study on a background thread
            _closeStudy = new CloseStudyDocument();
            _closeStudy.Completed += new AsyncCompletedEventHandler(this.OnStudyCloseCompleted);
            // A null study reaches OnExecute, which throws InvalidOperationException.
            _closeStudy.ExecuteAsync(new CloseStudyGroupExecParams() { StudyDocument = _study });
        }

        private void OnStudyCancellingProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The bar keeps its default 0–100 range, so the reported percentage must stay within
            // it or the Value setter throws.
            _totalProgress.Value = e.ProgressPercentage;

            // Required - otherwise only the first event will be processed, and with the rest, it will freeze,
            // although the viewer is fine after that. This is based on the dialog running in the context of the viewer.
            System.Windows.Forms.Application.DoEvents();
        }

        private void OnSeriesCancellingProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            SeriesDocument document = sender as SeriesDocument;
            // The label names whichever series raised the event, so it changes as the close moves
            // from series to series.
            _seriesProgressLabel.Text = String.Format(SeriesProgressText, document.DocumentData.SeriesDescription);
            _seriesProgress.Value = e.ProgressPercentage;
        }

        private void OnStudyCloseCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Closing runs OnClosed, which unsubscribes from the study, its series and the close
            // operation.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// ControlBox is false, so the user cannot close the dialog; it closes only when the close
        /// operation completes.
        /// </summary>
        private void InitializeComponent()
        {
            this._totalProgress = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this._seriesProgressLabel = new System.Windows.Forms.Label();
            this._seriesProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // _totalProgress
            // 
            this._totalProgress.Location = new System.Drawing.Point(13, 27);
            this._totalProgress.Name = "_totalProgress";
            this._totalProgress.Size = new System.Drawing.Size(275, 23);
            this._totalProgress.Step = 1;
            this._totalProgress.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Overall Progress";
            // 
            // _seriesProgressLabel
            // 
            this._seriesProgressLabel.AutoSize = true;
            this._seriesProgressLabel.Location = new System.Drawing.Point(10, 58);
            this._seriesProgressLabel.Name = "_seriesProgressLabel";
            this._seriesProgressLabel.Size = new System.Drawing.Size(79, 13);
            this._seriesProgressLabel.TabIndex = 4;
            this._seriesProgressLabel.Text = "Series progress";
            // 
            // _seriesProgress
            // 
            this._seriesProgress.Location = new System.Drawing.Point(13, 74);
            this._seriesProgress.Name = "_seriesProgress";
            this._seriesProgress.Size = new System.Drawing.Size(275, 23);
            this._seriesProgress.TabIndex = 5;
            // 
            // StudyCloseProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 116);
            this.ControlBox = false;
            this.Controls.Add(this._seriesProgress);
            this.Controls.Add(this._seriesProgressLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._totalProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StudyCloseProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Closing study";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
