/*
 * Runs a saved neural network over the selected highlight regions and acts on every region whose
 * single output passes the threshold test. ExecuteUI shows the running dialog only when
 * NetworkName is blank, and it locks the images only when no error has been set. ExecuteOperation
 * reloads the network by name and errors out if it or any regions are missing. For each matching
 * region it queues one action. A deleted region is only removed. Union merges matching regions
 * into one new region. Otherwise each region gets a numbered replacement.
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
	public class NNRunOperation : HighlightMultiRegions {
		private string NetworkPath { get {
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NNetwork");
		}}

		/// <summary>
		/// Defaults so a new operation starts with a blue, enabled result region and a midpoint
		/// threshold.
		/// </summary>
		public NNRunOperation() {
			NewColor = HighlightColor.Blue;
			Threshold = 0.5;
			NewEnabled = true;
			NewName = "New Name";
		}
		public override string Name { get { return "Neural Net Run..."; } }
		public string NetworkName { get; set; }
		public bool GreaterThan { get; set; }
		public double Threshold { get; set; }
		public bool ActionDelete { get; set; }
		public bool ActionUnion { get; set; }
		public bool ActionKeep { get; set; }
		public string NewName { get; set; }
		public HighlightColor NewColor { get; set; }
		[XmlIgnore]
		public string NewColorName {
			get { return NewColor.ToString(); }
			// A name that is not a HighlightColor member leaves NewColor unchanged.
			set { HighlightColor newColor; if (Enum.TryParse(value, out newColor)) NewColor = newColor; }
		}
		public bool NewEnabled { get; set; }

		/// <summary>
		/// The network name alone decides whether the dialog is skipped, because the remaining
		/// settings keep their defaults.
		/// </summary>
		public bool CanRun { get { return !String.IsNullOrWhiteSpace(NetworkName); }}

		protected override void ExecuteUI(ManualResetEvent uiDone) {
			base.ExecuteUI(uiDone);
			if (!CanRun) {
				ICollectionProvider<BitStreamNNet> networkProvider = new DirectoryCollectionProvider<BitStreamNNet>(NetworkPath);
				var viewModel = new NNetRunning {
					Networks = networkProvider.Collection,
					RunOperation = this
				};
				var view = new NNRunningView();
				view.DataContext = viewModel;
				var window = new ToolWindowImproved("Neural Net Running", view, true);
				DialogTracker.PrepareXamlDialog(window);
				var result = window.ShowDialog();
				if (result.HasValue && result.Value) {
					NetworkName = viewModel.SelectedNetwork.Name;
				} else CompletedInError = true;
			}
			if (!CompletedInError)
				LockImages();
		}

		protected override void ExecuteOperation(IProgressTracker tracker) {
			ICollectionProvider<BitStreamNNet> networkProvider = new DirectoryCollectionProvider<BitStreamNNet>(NetworkPath);
			var network = networkProvider.Collection.FirstOrDefault((n) => n.Name == NetworkName);
			var regions = GetRegionsByName(Regions);
			if (regions.Length == 0 || network == null) {
				CompletedInError = true;
				return;
			}

			RegionHighlighting unionRegion = null;
			// Starting number for the numbered names given to new regions, so they follow names
			// already in use.
			var nextOutput = GetNextNameNumber(NewName);
			foreach (var region in regions) {
				var input = BitStreamStats.CalculateInput(region.Region, _sampler, network.Inputs);
				var output = network.Calculate(input)[0];
				// Example with Threshold 0.5: an output of exactly 0.5 matches when GreaterThan is
				// true and fails when it is false, because the test is >= in one case and < in the
				// other.
				if ((GreaterThan && output >= Threshold) || (!GreaterThan && output < Threshold)) {
					// ActionDelete is checked before ActionUnion, so if both are set, matching
					// regions are only deleted.
					if (ActionDelete) _regionsToDelete.Add(region);
					else if (ActionUnion) {
						if (unionRegion == null) {
							// The first matching region seeds the union with its bits, thresholds
							// and presentation, and later matches are ORed into that region.
							unionRegion = new RegionHighlighting {
								Color = NewColor,
								Enabled = NewEnabled,
								Name = NewName,
								PresentationID = region.PresentationID,
								Region = region.Region
							};
							unionRegion.Thresholds.AddRange(region.Thresholds);
							_regionsToCreate.Add(unionRegion);
							_regionsToDelete.Add(region);
						} else {
							unionRegion.Region.OrBits(region.Region);
							_regionsToDelete.Add(region);
						}
					} else {
						// Each new region copies its source's bits, presentation and thresholds,
						// and its name is NewName plus the next number, for example "New Name 3".
						var newRegion = new RegionHighlighting {
							Color = NewColor,
							Enabled = NewEnabled,
							Name = NewName + " " + (nextOutput++),
							PresentationID = region.PresentationID,
							Region = region.Region
						};
						newRegion.Thresholds.AddRange(region.Thresholds);
						_regionsToCreate.Add(newRegion);
						_regionsToDelete.Add(region);
					}
				}
			}
		}
	}
}
