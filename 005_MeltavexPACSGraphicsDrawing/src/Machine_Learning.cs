/*
 * Trains a feed-forward neural network from a saved region history, in a fixed-size dialog, to
 * score grown regions as good or not. Open reads a history file and keeps its name. Start reads
 * the hyperparameter boxes and runs training on a BackgroundWorker. The completion handler then
 * lists how heavily each input is weighted and enables Save. The kept history name is the shared
 * state: it picks the feature function and is the key used to reload the history on the worker
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Machine_Learning : Form
    {
        private double momentum;

        /// <summary>
        /// Start-up defaults only; btnStart_Click overwrites each of these before every run,
        /// falling back to these same values when a box does not parse.
        /// </summary>
        private int neuronsInFirstLayer = 20, iterations = 1000;
        private double learningRate = 0.1, sigmoidAlphaValue = 2.0, thresholdError = 0.1;
        private BackgroundWorker _worker;
        /// <summary>
        /// Assigned on the worker thread by RunTraining and read on the UI thread in the completion
        /// and Save handlers; Save stays disabled while a run is in flight.
        /// </summary>
        NNetwork _network;
        /// <summary>
        /// Empty until a history file loads; any name other than "Colon" or "Table" makes
        /// btnStart_Click return without training.
        /// </summary>
        private string _name = string.Empty;
        /// <summary>
        /// Turns one batch and one of its regions into the network's input vector; chosen per run
        /// from _name.
        /// </summary>
        private Func<RegionBatch, GrownRegion, double[]> _calculateInput;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label LearningRate;
        private System.Windows.Forms.TextBox TbxLearningRate;
        private System.Windows.Forms.Label Momentum;
        private System.Windows.Forms.Label Iterations;
        private System.Windows.Forms.TextBox TbxMomentum;
        private System.Windows.Forms.TextBox TbxIterations;
        private System.Windows.Forms.Label NeuronsInFirstLayer;
        private System.Windows.Forms.TextBox TbxNneuronsInFirstLayer;
        private System.Windows.Forms.TextBox TbxStoppingThreshold;
        private System.Windows.Forms.Label LblStoppingThreshold;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label progressbar;
        private System.Windows.Forms.Label Sigmoidvalue;
        private System.Windows.Forms.TextBox TbxSigmoidAlphaValue;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ListBox listInputs;
        private System.Windows.Forms.ProgressBar progressBarError;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox TbxError;
        private System.Windows.Forms.TextBox TxbCurrentIterations;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textHistoryFile;
        private System.Windows.Forms.Button buttonOpen;

        public Machine_Learning()
        {
            InitializeComponent();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // The history name selects the feature extractor; an unknown or empty name leaves
            // every control as it is and trains nothing.
            switch (_name)
            {
                case "Colon":
                    _calculateInput = ColonFinderModel.CalculateInput;
                    break;
                case "Table":
                    _calculateInput = RemoveTable.CalculateInput;
                    break;
                default:
                    return;
            }

            // Each box is parsed with the current culture, and text that fails silently falls back
            // to a fixed default, e.g. "abc" in the learning-rate box gives 0.1; the iterations
            // fallback is 1000 although the box starts at "10000".
            try { learningRate = double.Parse(TbxLearningRate.Text); }
            catch
            {
                learningRate = 0.1;
            }

            try { iterations = int.Parse(TbxIterations.Text); }
            catch
            {
                iterations = 1000;
            }

            try { momentum = double.Parse(TbxMomentum.Text); }
            catch
            {
                momentum = 0.0;
            }

            try { thresholdError = double.Parse(TbxStoppingThreshold.Text); }
            catch
            {
                thresholdError = 0.1;
            }

            try { neuronsInFirstLayer = int.Parse(TbxNneuronsInFirstLayer.Text); }
            catch
            {
                neuronsInFirstLayer = 20;
            }

            try { sigmoidAlphaValue = double.Parse(TbxSigmoidAlphaValue.Text); }
            catch
            {
                sigmoidAlphaValue = 2.0;
            }

            TbxError.Clear();
            TxbCurrentIterations.Clear();
            // Locking the buttons stops a second run or a save of a half-trained network;
            // worker_RunWorkerCompleted restores them.
            btnStart.Enabled = false;
            btnCancel.Enabled = true;
            btnSave.Enabled = false;

            // A new worker is made per run and btnCancel_Click targets whichever is current.
            // ProgressChanged is raised on the UI thread, so setting the bar there is allowed, but
            // the percentage must stay within the bar's 0 to 100 range or the setter throws.
            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.WorkerReportsProgress = true;
            _worker.ProgressChanged += (w, p) =>
            {
                progressBar1.Value = p.ProgressPercentage;
            };

            // Handlers are attached before RunWorkerAsync so no progress or completion event is
            // missed.
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            _worker.DoWork += RunTraining;
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread once training ends, whether it finished or was cancelled, and
        /// resets the controls.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnStart.Enabled = true;
            btnCancel.Enabled = false;
            listInputs.Items.Clear();
            progressBar1.Value = 0;

            // After a normal finish, each input is listed with the largest absolute weight any
            // first-layer neuron gives it, a rough measure of its influence; e.g. weights 0.2,
            // -0.7 and 0.5 on input 0 show "[0]  0.700".
            if (!e.Cancelled && _network != null)
            {
                btnSave.Enabled = true;

                for (int i = 0; i < _network.InputCount; i++)
                {
                    double max = 0.0;
                    for (int j = 0; j < _network.Layers[0].Neurons.Count; j++)
                        max = Math.Max(max, Math.Abs(_network.Layers[0].Neurons[j].Weights[i]));
                    listInputs.Items.Add(string.Format("[{0}]  {1:0.000}", i, max));
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread, so it touches no controls and reads only fields
        /// btnStart_Click set before RunWorkerAsync.
        /// </summary>
        private void RunTraining(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            ProgressTracker progress = new ProgressTracker("Learning", worker);

            // Reloads by history name, not from the path shown in textHistoryFile.
            RegionHistory history = RegionHistory.Load(_name);

            List<double[]> inputs = new List<double[]>();
            List<double[]> outputs = new List<double[]>();
            foreach (RegionBatch batch in history.Batches)
            {
                foreach (GrownRegion region in batch.Regions)
                {
                    inputs.Add(_calculateInput(batch, region));
                    // One output per sample: 1.0 for a region marked good, 0.0 otherwise.
                    outputs.Add(region.Good ? new double[] { 1.0 } : new double[] { 0.0 });
                }
            }

            // One hidden layer of neuronsInFirstLayer nodes using a bipolar sigmoid; progress
            // flows through the tracker to the worker.
            NNetwork.TrainingParams param = new NNetwork.TrainingParams
            {
                ActivationFunction = NNetwork.Function.Bipolarsigmoid,
                SigmoidAlpha = sigmoidAlphaValue,
                ErrorThreshold = thresholdError,
                IntermediateLayerNodes = new int[] { neuronsInFirstLayer },
                LearningRate = learningRate,
                MaxIterations = iterations,
                Momentum = momentum,
            };
            _network = NNetwork.TrainNewNetwork(param, inputs, outputs, progress);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only requests cancellation; training stops early only if the training loop notices
            // it, and the completion handler runs either way.
            if (_worker != null)
                _worker.CancelAsync();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (_network != null)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                // Suggests a name built from the history name, e.g. "NeuralNet-Colon.xml".
                saveFileDialog.FileName = "NeuralNet-" + _name + ".xml";
                saveFileDialog.Filter = "Xml files (*.xml)|*.xml;|All files (*.*)|*.*";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.Title = "Save Neural Network";

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    _network.SaveToFile(saveFileDialog.FileName);
            }
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Xml files (*.xml)|*.xml;|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.InitialDirectory = RegionHistory.GetXmlDirectory();
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Choose a History File";

            // Start is enabled only after a history file is read; a file that fails to load is
            // just traced and leaves the earlier name and Start state unchanged.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    RegionHistory history = RegionHistory.LoadFile(openFileDialog.FileName);
                    _name = history.Name;
                    textHistoryFile.Text = openFileDialog.FileName;
                    btnStart.Enabled = true;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Start, Cancel and Save begin disabled, so a history file must be opened before anything
        /// can run.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnStart = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.LearningRate = new System.Windows.Forms.Label();
            this.TbxLearningRate = new System.Windows.Forms.TextBox();
            this.Momentum = new System.Windows.Forms.Label();
            this.Iterations = new System.Windows.Forms.Label();
            this.TbxMomentum = new System.Windows.Forms.TextBox();
            this.TbxIterations = new System.Windows.Forms.TextBox();
            this.NeuronsInFirstLayer = new System.Windows.Forms.Label();
            this.TbxNneuronsInFirstLayer = new System.Windows.Forms.TextBox();
            this.TbxStoppingThreshold = new System.Windows.Forms.TextBox();
            this.LblStoppingThreshold = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.progressbar = new System.Windows.Forms.Label();
            this.Sigmoidvalue = new System.Windows.Forms.Label();
            this.TbxSigmoidAlphaValue = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.listInputs = new System.Windows.Forms.ListBox();
            this.progressBarError = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.TbxError = new System.Windows.Forms.TextBox();
            this.TxbCurrentIterations = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textHistoryFile = new System.Windows.Forms.TextBox();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.Enabled = false;
            this.btnStart.Location = new System.Drawing.Point(257, 390);
            this.btnStart.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(104, 46);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(476, 390);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(104, 46);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // LearningRate
            // 
            this.LearningRate.AutoSize = true;
            this.LearningRate.Location = new System.Drawing.Point(47, 94);
            this.LearningRate.Name = "LearningRate";
            this.LearningRate.Size = new System.Drawing.Size(98, 17);
            this.LearningRate.TabIndex = 3;
            this.LearningRate.Text = "Learning Rate";
            // 
            // TbxLearningRate
            // 
            this.TbxLearningRate.Location = new System.Drawing.Point(152, 90);
            this.TbxLearningRate.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TbxLearningRate.Name = "TbxLearningRate";
            this.TbxLearningRate.Size = new System.Drawing.Size(113, 22);
            this.TbxLearningRate.TabIndex = 4;
            this.TbxLearningRate.Text = "0.1";
            // 
            // Momentum
            // 
            this.Momentum.AutoSize = true;
            this.Momentum.Location = new System.Drawing.Point(68, 134);
            this.Momentum.Name = "Momentum";
            this.Momentum.Size = new System.Drawing.Size(77, 17);
            this.Momentum.TabIndex = 5;
            this.Momentum.Text = "Momentum";
            // 
            // Iterations
            // 
            this.Iterations.AutoSize = true;
            this.Iterations.Location = new System.Drawing.Point(49, 256);
            this.Iterations.Name = "Iterations";
            this.Iterations.Size = new System.Drawing.Size(95, 17);
            this.Iterations.TabIndex = 6;
            this.Iterations.Text = "Max Iterations";
            // 
            // TbxMomentum
            // 
            this.TbxMomentum.Location = new System.Drawing.Point(152, 130);
            this.TbxMomentum.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TbxMomentum.Name = "TbxMomentum";
            this.TbxMomentum.Size = new System.Drawing.Size(113, 22);
            this.TbxMomentum.TabIndex = 7;
            this.TbxMomentum.Text = "0.0";
            // 
            // TbxIterations
            // 
            this.TbxIterations.Location = new System.Drawing.Point(152, 252);
            this.TbxIterations.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TbxIterations.Name = "TbxIterations";
            this.TbxIterations.Size = new System.Drawing.Size(113, 22);
            this.TbxIterations.TabIndex = 8;
            this.TbxIterations.Text = "10000";
            // 
            // NeuronsInFirstLayer
            // 
            this.NeuronsInFirstLayer.AutoSize = true;
            this.NeuronsInFirstLayer.Location = new System.Drawing.Point(84, 175);
            this.NeuronsInFirstLayer.Name = "NeuronsInFirstLayer";
            this.NeuronsInFirstLayer.Size = new System.Drawing.Size(62, 17);
            this.NeuronsInFirstLayer.TabIndex = 9;
            this.NeuronsInFirstLayer.Text = "Neurons";
            // 
            // TbxNneuronsInFirstLayer
            // 
            this.TbxNneuronsInFirstLayer.Location = new System.Drawing.Point(152, 171);
            this.TbxNneuronsInFirstLayer.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TbxNneuronsInFirstLayer.Name = "TbxNneuronsInFirstLayer";
            this.TbxNneuronsInFirstLayer.Size = new System.Drawing.Size(113, 22);
            this.TbxNneuronsInFirstLayer.TabIndex = 10;
            this.TbxNneuronsInFirstLayer.Text = "20";
            // 
            // TbxStoppingThreshold
            // 
            this.TbxStoppingThreshold.Location = new System.Drawing.Point(152, 293);
            this.TbxStoppingThreshold.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TbxStoppingThreshold.Name = "TbxStoppingThreshold";
            this.TbxStoppingThreshold.Size = new System.Drawing.Size(113, 22);
            this.TbxStoppingThreshold.TabIndex = 11;
            this.TbxStoppingThreshold.Text = "0.01";
            // 
            // LblStoppingThreshold
            // 
            this.LblStoppingThreshold.AutoSize = true;
            this.LblStoppingThreshold.Location = new System.Drawing.Point(40, 297);
            this.LblStoppingThreshold.Name = "LblStoppingThreshold";
            this.LblStoppingThreshold.Size = new System.Drawing.Size(108, 17);
            this.LblStoppingThreshold.TabIndex = 12;
            this.LblStoppingThreshold.Text = "Error Threshold";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(15, 409);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(211, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 13;
            // 
            // progressbar
            // 
            this.progressbar.AutoSize = true;
            this.progressbar.Location = new System.Drawing.Point(11, 390);
            this.progressbar.Name = "progressbar";
            this.progressbar.Size = new System.Drawing.Size(66, 17);
            this.progressbar.TabIndex = 14;
            this.progressbar.Text = "Iterations";
            // 
            // Sigmoidvalue
            // 
            this.Sigmoidvalue.AutoSize = true;
            this.Sigmoidvalue.Location = new System.Drawing.Point(8, 215);
            this.Sigmoidvalue.Name = "Sigmoidvalue";
            this.Sigmoidvalue.Size = new System.Drawing.Size(138, 17);
            this.Sigmoidvalue.TabIndex = 15;
            this.Sigmoidvalue.Text = "Sigmoid Alpha Value";
            // 
            // TbxSigmoidAlphaValue
            // 
            this.TbxSigmoidAlphaValue.Location = new System.Drawing.Point(152, 212);
            this.TbxSigmoidAlphaValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TbxSigmoidAlphaValue.Name = "TbxSigmoidAlphaValue";
            this.TbxSigmoidAlphaValue.Size = new System.Drawing.Size(113, 22);
            this.TbxSigmoidAlphaValue.TabIndex = 16;
            this.TbxSigmoidAlphaValue.Text = "2.0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(311, 94);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 17);
            this.label1.TabIndex = 14;
            this.label1.Text = "Input Wts";
            // 
            // btnSave
            // 
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(367, 390);
            this.btnSave.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(104, 46);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save...";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // listInputs
            // 
            this.listInputs.FormattingEnabled = true;
            this.listInputs.ItemHeight = 16;
            this.listInputs.Location = new System.Drawing.Point(388, 90);
            this.listInputs.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.listInputs.Name = "listInputs";
            this.listInputs.Size = new System.Drawing.Size(189, 196);
            this.listInputs.TabIndex = 17;
            // 
            // progressBarError
            // 
            this.progressBarError.Location = new System.Drawing.Point(15, 351);
            this.progressBarError.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.progressBarError.Name = "progressBarError";
            this.progressBarError.Size = new System.Drawing.Size(211, 23);
            this.progressBarError.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarError.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 332);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 17);
            this.label2.TabIndex = 14;
            this.label2.Text = "Error";
            // 
            // TbxError
            // 
            this.TbxError.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TbxError.Location = new System.Drawing.Point(55, 332);
            this.TbxError.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TbxError.Name = "TbxError";
            this.TbxError.ReadOnly = true;
            this.TbxError.Size = new System.Drawing.Size(152, 15);
            this.TbxError.TabIndex = 18;
            this.TbxError.Text = "1.0";
            // 
            // TxbCurrentIterations
            // 
            this.TxbCurrentIterations.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxbCurrentIterations.Location = new System.Drawing.Point(88, 390);
            this.TxbCurrentIterations.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TxbCurrentIterations.Name = "TxbCurrentIterations";
            this.TxbCurrentIterations.ReadOnly = true;
            this.TxbCurrentIterations.Size = new System.Drawing.Size(83, 15);
            this.TxbCurrentIterations.TabIndex = 19;
            this.TxbCurrentIterations.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 31);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 17);
            this.label3.TabIndex = 3;
            this.label3.Text = "History File";
            // 
            // textHistoryFile
            // 
            this.textHistoryFile.Location = new System.Drawing.Point(97, 27);
            this.textHistoryFile.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.textHistoryFile.Name = "textHistoryFile";
            this.textHistoryFile.Size = new System.Drawing.Size(372, 22);
            this.textHistoryFile.TabIndex = 4;
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(476, 16);
            this.buttonOpen.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(104, 46);
            this.buttonOpen.TabIndex = 1;
            this.buttonOpen.Text = "Open...";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // Machine_Learning
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(599, 446);
            this.Controls.Add(this.TxbCurrentIterations);
            this.Controls.Add(this.TbxError);
            this.Controls.Add(this.listInputs);
            this.Controls.Add(this.TbxSigmoidAlphaValue);
            this.Controls.Add(this.Sigmoidvalue);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressbar);
            this.Controls.Add(this.progressBarError);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.LblStoppingThreshold);
            this.Controls.Add(this.TbxStoppingThreshold);
            this.Controls.Add(this.TbxNneuronsInFirstLayer);
            this.Controls.Add(this.NeuronsInFirstLayer);
            this.Controls.Add(this.TbxIterations);
            this.Controls.Add(this.TbxMomentum);
            this.Controls.Add(this.Iterations);
            this.Controls.Add(this.Momentum);
            this.Controls.Add(this.textHistoryFile);
            this.Controls.Add(this.TbxLearningRate);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.LearningRate);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "Machine_Learning";
            this.Text = "Machine Learning";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
