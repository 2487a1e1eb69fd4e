/*
 * Trains a stored neural network on a stored history of labelled bit stream items. ExecuteUI runs
 * first and shows the learning dialog only when a history name, network name, training parameters
 * or inputs are missing. Confirming the dialog saves the chosen network and copies its settings
 * into these properties, while cancelling sets CompletedInError. ExecuteOperation then reloads
 * both collections from their folders under local application data and finds the history and
 * network by name. It turns every history item into an input vector and a target, trains, and
 * saves the network.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Modules.Highlighting.Views;
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting {
	public class NNLearnOperation : HighlightNoRegion {
		public override string Name { get { return "Neural Net Learn..."; } }
		public string HistoryName { get; set; }
		public string NetworkName { get; set; }
		public AlgNetwork.TrainingParams TrainingParams { get; set; }
		public BitStreamInput Inputs { get; set; }

		/// <summary>
		/// Folder the history collection is loaded from, recomputed on each access.
		/// </summary>
		private string HistoryPath { get {
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NNHistory");
		}}

		private string NetworkPath { get {
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NNetwork");
		}}

		protected override void ExecuteUI(ManualResetEvent uiDone) {
			base.ExecuteUI(uiDone);

			// Any one unset value sends the user through the dialog, so a fully configured
			// operation runs without it.
			if (String.IsNullOrWhiteSpace(HistoryName) || String.IsNullOrWhiteSpace(NetworkName) || TrainingParams == null || Inputs == BitStreamInput.None) {
				ICollectionProvider<BitStreamHistory> historyProvider = new DirectoryCollectionProvider<BitStreamHistory>(HistoryPath);
				ICollectionProvider<BitStreamNNet> networkProvider = new DirectoryCollectionProvider<BitStreamNNet>(NetworkPath);
				var viewModel = new NNetLearning {
					Histories = historyProvider.Collection,
					Networks = networkProvider.Collection
				};
				var view = new NNLearningView();
				view.DataContext = viewModel;
				var window = new ToolWindowImproved("Neural Net Learning", view, true);
				DialogTracker.PrepareXamlDialog(window);
				var result = window.ShowDialog();
				if (result.HasValue && result.Value) {
					// The chosen network is saved here so that ExecuteOperation, which reloads the
					// folder, can find it by NetworkName.
					networkProvider.SaveItem(viewModel.SelectedNetwork);
					HistoryName = viewModel.SelectedHistory.Name;
					NetworkName = viewModel.SelectedNetwork.Name;
					TrainingParams = viewModel.SelectedNetwork.Params;
					Inputs = viewModel.SelectedNetwork.Inputs;
				} else CompletedInError = true;
			}
		}

		protected override void ExecuteOperation(IProgressTracker tracker) {
			var historyCollection = ((ICollectionProvider<BitStreamHistory>)new DirectoryCollectionProvider<BitStreamHistory>(HistoryPath)).Collection;
			ICollectionProvider<BitStreamNNet> networkProvider = new DirectoryCollectionProvider<BitStreamNNet>(NetworkPath);

			var history = historyCollection.FirstOrDefault((h) => h.Name == HistoryName);
			var network = networkProvider.Collection.FirstOrDefault((n) => n.Name == NetworkName);
			// A history that is missing or has no batches stops the run before a network is
			// created or trained.
			if (history == null || history.Batches == null || history.Batches.Count == 0) {
				CompletedInError = true;
				return;
			}
			if (network == null) {
				// When no network has NetworkName, the new one is named after the history.
				network = new BitStreamNNet { Name = HistoryName };
				networkProvider.Collection.Add(network);
			}
			// The saved network keeps the input selection it was trained with, which
			// NNRunOperation reads back through network.Inputs.
			network.Inputs = Inputs;

			var inputList = new List<double[]>();
			var outputList = new List<double[]>();
			foreach (var batch in history.Batches)
				foreach (var item in batch.Items) {
					inputList.Add(BitStreamStats.CalculateInput(item, Inputs));
					// Each target holds one value, 1 when the item's Output is true and 0
					// otherwise, matching the single output that NNRunOperation reads.
					outputList.Add(item.Output ? new double[] { 1 } : new double[] { 0 });
				}

			network.TrainNewNetwork(TrainingParams, inputList, outputList, tracker);

			networkProvider.SaveItem(network);
		}
	}
}
