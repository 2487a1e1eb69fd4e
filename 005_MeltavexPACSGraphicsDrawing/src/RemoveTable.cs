/*
 * For CT volumes, finds the patient table and highlights it. Seed points whose intensity falls
 * inside a window are grown into regions. Each region is scored by a neural network loaded from a
 * resource, and the accepted regions are turned into one mask. GetAllCommands registers one
 * command. Its ExecuteAsync either calls DoRemoveTable at once or, when Shift is held, opens a
 * settings dialog whose Apply calls it. DoRemoveTable runs DoWorkRemoveTable on a background
 * worker, then adds the mask as a highlight and signals the CommandAsyncResult handle. The static
 * FindTable repeats the same pipeline with caller-supplied limits, and both rely on the static
 * _nnetwork being loaded before IsRegionGood runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
	public class RemoveTable
	{
		/// <summary>
		/// Returns a list holding exactly one command. The command is visible only when the scene
		/// modality is CT (Hidden otherwise), is not offered for fusion, and is restricted to the
		/// 3D license.
		/// </summary>
		public static IEnumerable<IMeltavexCommand> GetAllCommands()
		{
			var commands = new List<IMeltavexCommand>();

			var removeTable = new DrawingContainerCommand("RemoveTable", Strings.RemoveTable)
			                  	{
			                  		Fusion = false,
			                  		Quality = CodeQuality.Release,
									LicenseRestrictions = LicensedFeature.ThreeD,
			                  		GetAppearance = drawingContainer => drawingContainer.Scene.ModalityIsCT
			                  		                                    	? CommandAppearance.None
			                  		                                    	: CommandAppearance.Hidden,
			                  		ExecuteAsync = drawingContainer =>
			                  			{
											// Non-CT scenes get a message and a null result
											// instead of a CommandAsyncResult, so callers must
											// handle null here.
											if (!drawingContainer.Scene.ModalityIsCT)
											{
												MessageBox.Show(Strings.Functionality_For_CT_Only);
												return null;
											}

											var asyncResult = new CommandAsyncResult();

			                  				// A new instance per execution, so _settings starts
			                  				// from the Settings defaults and _trainingModel starts
			                  				// null on every run.
			                  				var remover = new RemoveTable();
			                  				// make sure this is a ct scan
			                  				if (drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>()[0].PixelRegion.PixelInfo.Modality.ToUpper() != "CT")
			                  				{
			                  					MessageBox.Show("This functionality works for CT Scans ONLY");
			                  				}
													// hold shift key to show property dialog
			                  				else if (Control.ModifierKeys == Keys.Shift)
			                  				{
			                  					// The dialog edits remover._settings in place, and
			                  					// each Apply runs DoRemoveTable on the same remover
			                  					// with the values current at that moment; until
			                  					// Apply, asyncResult has not been touched.
			                  					var settings = new SettingsDialog(new Dictionary<SettingsBase, string> { { remover._settings, Strings.TableremoverParameters } });
			                  					settings.DialogApply += (a, b) => remover.DoRemoveTable(drawingContainer, asyncResult);
			                  					drawingContainer.TrackDialog(settings, DialogPositioning.None);
			                  					settings.Show();
			                  				}
			                  				else
			                  				{
			                  					// Without Shift, the table search starts at once
			                  					// with the default settings.
			                  					remover.DoRemoveTable(drawingContainer, asyncResult);
			                  				}

			                  				// Returned while the background work may still be
			                  				// running; completion is signalled through
			                  				// AsyncWaitHandle in DoRemoveTable.
			                  				return asyncResult;
			                  			}
			                  	};

			commands.Add(removeTable);

			return commands;
		}

		/// <summary>
		/// Test routine. It fills a synthetic spherical shell into a BitStream, then thins a copy
		/// on a background worker one pass at a time, overlaying the original in blue and the
		/// thinned result in red after each pass.
		/// </summary>
		public static void SimpleThinningTest(DrawingContainer3D drawingContainer)
		{
			var sampler = new ImageSampler(drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>());
			var grid = drawingContainer.Scene.GetAllDecendantsOfType<Image3DGrid>().First();
			var bounds = grid.PixelRegion.Bounds;

			var bits = new BitStream(bounds.Width, bounds.Height, bounds.Depth);

			BitStream thinned = null;

			ImageSampler.RunNonImageProcessAsync("Thinning", (sender, e) =>
			                                                 	{
			                                                 		// Integer division sets the shell radii. For Width
			                                                 		// 120 the outer radius is 40 and the inner radius is
			                                                 		// 20, both exclusive.
			                                                 		var width = bounds.Width / 3;
			                                                 		var smallerWidth = bounds.Width / 6;
			                                                 		for (var z = 0; z < bounds.Depth; z++)
			                                                 			for (var y = 0; y < bounds.Height; y++)
			                                                 				for (var x = 0; x < bounds.Width; x++)
			                                                 				{
																				// Only a middle slab is filled. For Depth 64, 64*3/8
																				// = 24 and 64*5/8 = 40, so z runs from 25 to 39.
																				if (z > bounds.Depth * 3 / 8 && z < bounds.Depth * 5 / 8)
			                                                 					{
			                                                 						var xSqr = (bounds.Width / 2 - x); xSqr *= xSqr;
			                                                 						var ySqr = (bounds.Height / 2 - y); ySqr *= ySqr;
			                                                 						var zSqr = (bounds.Depth / 2 - z); zSqr *= zSqr;

			                                                 						// The distance from the volume centre is measured in
			                                                 						// voxel units, with no pixel spacing applied.
			                                                 						var r = Math.Sqrt(xSqr + ySqr + zSqr);

			                                                 						if (r > smallerWidth && r < width)
			                                                 						bits[(short)x, (short)y, (short)z] = true;
			                                                 					}
			                                                 				}

			                                                 		// A copy is thinned so that bits keeps the original
			                                                 		// shape for the blue overlay.
			                                                 		thinned = bits.Copy();
			                                                 		int removed;
			                                                 		do
			                                                 		{
			                                                 			// Passes repeat until one removes no voxels or the
			                                                 			// worker is cancelled; the one-second sleep makes
			                                                 			// each pass visible on screen.
			                                                 			removed = thinned.SurfaceThin(1);

			                                                 			sampler.RefreshImageDisplayNotLocked(drawingContainer,

			                                                 			                                     () =>
			                                                 			                                     	{
			                                                 			                                     		sampler.HighlightPixel(bits, HighlightColor.Blue, Strings.Original);
			                                                 			                                     		sampler.HighlightPixel(thinned, HighlightColor.Red, Strings.Thinned);
			                                                 			                                     		sampler.FinishHighlight();
			                                                 			                                     	});

			                                                 			System.Threading.Thread.Sleep(1000);
			                                                 		} while (removed > 0 && !(((BackgroundWorker)sender).CancellationPending));
			                                                 	}, (sender, e) =>
			                                                 	   	{
			                                                 	   		// On completion the original overlay is removed,
			                                                 	   		// leaving only the final thinned result, and a
			                                                 	   		// redraw is fired.
			                                                 	   		sampler.ClearHighlight(Strings.Original);
			                                                 	   		sampler.HighlightPixel(thinned, HighlightColor.Red, Strings.Thinned);

			                                                 	   		drawingContainer.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image, null);
			                                                 	   	}, null);
		}

		/// <summary>
		/// Per-instance parameters. The Shift dialog edits them, and DoWorkRemoveTable and
		/// IsRegionGood read them on the worker thread.
		/// </summary>
		private readonly Settings _settings = new Settings();

		/// <summary>
		/// Minimum and Maximum are standard values that are converted to pixel values. SeedStep
		/// spaces the seed scan, GrowStep is the stride of the flood fill, NeuralNetMinimum is the
		/// acceptance threshold, and Name labels a training model.
		/// </summary>
		class Settings : SettingsBase
		{
			public float Minimum = -300;
			public float Maximum = 3000;
			public int SeedStep = 16;
			public int GrowStep = 4;
			public double NeuralNetMinimum = 0.5;
			public int Layers = 4;
			public string Name = Strings.Table;
		}


		/// <summary>
		/// Only Image3DModels whose PresentationId matches the active layer are processed. When
		/// none match, asyncResult is marked completed synchronously and in error, and no worker is
		/// started.
		/// </summary>
		public void DoRemoveTable(DrawingContainer3D drawingContainer, CommandAsyncResult asyncResult)
		{
			var _models = drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>().Where(image3d => image3d != null && image3d.PresentationId == drawingContainer.ActiveLayer).ToList();

			// Captured here, before the worker starts, because DoWorkRemoveTable reads the field
			// rather than the scene.
			_trainingMode = drawingContainer.Scene.AnnotationSettings.TrainingMode;

			if (_models.Count == 0)
			{
				asyncResult.CompletedSynchronously = true;
				asyncResult.IsCompleted = true;
				asyncResult.CompletedInError = true;
				return;
			}

			// The handle is reset before the worker starts, so waiters block until the finally
			// block in the completion handler sets it.
			asyncResult.AsyncWaitHandle.Reset();
			asyncResult.CompletedSynchronously = false;
			asyncResult.IsCompleted = false;

			var sampler = new ImageSampler(_models);
			sampler.RunImageProcessAsync(Strings.RemoveTable, (sender, e) =>
			   {
				   var worker = sender as BackgroundWorker;
				   var tracker = new ProgressTracker(Strings.FindingTable, worker);

				   try
				   {
					   e.Result = DoWorkRemoveTable(sampler, tracker);
				   }
				   catch (OperationCanceledException)
				   {
					   // A cancellation exception from the work becomes e.Cancel, which the
					   // completion handler checks first.
					   e.Cancel = true;
				   }
			   }
			, (sender, e) =>
			{
				try
				{
					// On cancel, IsCompleted stays false, but the finally block still sets the
					// handle so waiters are released.
					if (e.Cancelled) return;

					// A null result (training mode, or no segment found) skips the highlight but
					// still fires the redraw and completes.
					var bits = e.Result as BitStreamSystem;
					if (bits != null)
					{
						sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, bits, default(HighlightColor), "Table", true, null);
					}
					drawingContainer.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, null);
					asyncResult.IsCompleted = true;
				}
				finally
				{
					// Inside finally, so the handle is set even if adding the highlight or firing
					// the redraw throws.
					asyncResult.AsyncWaitHandle.Set();
				}
			}, sampler, drawingContainer.Handle);

		}

		/// <summary>
		/// The pipeline reports progress at 0, .2, .4, .6 and .8, with the segmentation step adding
		/// a child tracker. It returns the largest segment of the inverted table mask, or null in
		/// training mode or when no segment has any pixels.
		/// </summary>
		BitStreamSystem DoWorkRemoveTable(ImageSampler sampler, IProgressTracker tracker)
		{
			BitStreamSystem MaskStream = null;
			// sets the boundaries of the image upon which the drawing is to take place
			tracker.SetProgress(0);
			var seedPoints = new List<Vector3s>();
			var PixelRegion = sampler.PixelRegion;

			// creates a starting point for the seed points 
			float minInput = PixelRegion.PixelInfo.StandardValueToPixelValue(_settings.Minimum);
			float maxInput = PixelRegion.PixelInfo.StandardValueToPixelValue(_settings.Maximum);

			// creates a list of neighbors and scans them
			foreach (var step in Vector3s.GetNeighborScan(PixelRegion, (short)_settings.SeedStep))
			{
				PixelValue pix;
				// adds the step parameters to our initial noodles
				if (sampler.GetPixelIntensity(step, out pix) && pix.R >= minInput && pix.R <= maxInput)
				{
					// A scan point becomes a seed only when its intensity can be read and lies
					// within [minInput, maxInput], inclusive at both ends.
					seedPoints.Add(step);
				}
			}

			tracker.SetProgress(.2);

			var regions = new List<GrownRegion>();

			// The seed count is taken before the loop consumes the list and is stored in the
			// batch.
			int seeds = seedPoints.Count;
			// Each pass grows a region from the first remaining seed, then drops every seed
			// already marked in that region. For example, if 10 seeds remain and the new region
			// covers 7, the next pass sees 3.
			while (seedPoints.Count > 0)
			{
				var startingPoint = seedPoints[0];
				seedPoints.RemoveAt(0);

				var reg = new GrownRegion();
				regions.Add(reg);

				GrowOneRegion(reg, startingPoint, minInput, maxInput, _settings.GrowStep, sampler, PixelRegion);

				// Remove from both lists all included points
				seedPoints = seedPoints.Where(s => reg.Interior.Included[s] == false).ToList();
			}

			tracker.SetProgress(.4);

			// --------------------------------
			// Rejecting extra regions by Neural Net
			var region = sampler.PixelRegion;
			var totalBounds = new Region3i(region.X1, region.Y1, region.Z1, region.Width, region.Height, region.Depth);
			var _toWorldTransform = sampler.ToWorldTransform;
			PixelOrientation orientation = sampler.Scene.ImageLoaders[0].Stacks[0].PixelOrientation;

			var batch = new RegionBatch
			{
				Bounds = totalBounds,
				Time = DateTime.Now,
				Orientation = _toWorldTransform,
				SeriesUID = region.PixelInfo.SeriesUID,
				Position = orientation.PatientPosition,
				Settings = _settings,
				User = System.Environment.UserName,
				SeedStep = _settings.SeedStep,
				Seeds = seeds,
				Regions = regions,
				Seconds = 0
			};

			// Training mode replaces this instance's previous training model with one holding the
			// new batch. MaskStream stays null, so nothing is highlighted.
			if (_trainingMode)
			{
				//  if a specific tissue is already exists, deletes it from the dataset
				if (_trainingModel != null)
				{
					_trainingModel.RemoveFromParent();
				}
				_trainingModel = new TrainingModel(batch, _settings.Name);
				_trainingModel.ToParentTransform = _toWorldTransform;
				sampler.Scene.Children.Add(_trainingModel);
			}
			else
			{
				// Loaded into the static field on each run; IsRegionGood reads it from there.
				_nnetwork = NNetwork.LoadFromResource("Table");

				// -------------------------
				// Final Neural Net Analysis
				batch.Regions.ForEach(r => r.Good = false);
				batch.Regions.ForEach(r => IsRegionGood(batch, r, sampler));

				tracker.SetProgress(.6);

				// Fallback when no region passes the threshold: the region with the highest
				// network output is accepted. Because the test is >=, ties go to the later region;
				// outputs 0.2, 0.4, 0.4 select index 2.
				if (batch.Regions.All(reg => reg.Good == false) && batch.Regions.Count > 0)
				{
					double best = double.MinValue;
					int i = 0;
					int index = -1;
					foreach (var r in batch.Regions)
					{
						var input = CalculateInput(batch, r);

						var value = _nnetwork.Calculate(input)[0];
						if (value >= best)
						{
							index = i;
							best = value;
						}
						i++;
					}

					batch.Regions[index].Good = true;
				}

				// -------------------------
				// Convert to 3D Mask
				BitStreamSystem bitstream = new BitStreamSystem();
				// Each accepted region's included points are expanded by FillFromStep at the grow
				// stride, then ORed into one mask.
				foreach (var r in batch.Regions)
				{
					if (!r.Good)
						continue;

					foreach (var singleRegion in r.Interior.Included.GetBitStreams())
					{
						singleRegion.FillFromStep(_settings.GrowStep);
						bitstream.OrBits(singleRegion);
					}
				}
				// -------------------------
				// invert the table bitstream to work with other tools
				bitstream.InvertBits(sampler.PixelRegion.Bounds);

				tracker.SetProgress(.8);

				
				// After inversion, the mask covers everything within the bounds except the table.
				// Segmentation splits it, and the segment with the most pixels is kept. Because
				// the comparison is strict, the first of equal sizes wins: sizes 500, 900, 900
				// keep the second.
				BitStream bitstream1 = bitstream.ConvertToBitStream(sampler.PixelRegion.Bounds);
				int bestPixelCount = 0;
				foreach (var subStream in bitstream1.Segment(tracker.NewChild(Strings.Segmenting_ProgressBar, 0.2)))
				{
					int currentPixelCount = subStream.Count();
					if (currentPixelCount > bestPixelCount)
					{
						bestPixelCount = currentPixelCount;
						MaskStream = BitStreamSystem.ConvertFromBitStream(subStream);
					}
				}
			}
			return MaskStream;
		}

		/// <summary>
		/// Set by DoRemoveTable and read by DoWorkRemoveTable.
		/// </summary>
		private bool _trainingMode;
		/// <summary>
		/// Holds the last training model this instance added, so the next training run can remove
		/// it from the scene.
		/// </summary>
		private TrainingModel _trainingModel;

		/// <summary>
		/// Static, so it is shared by every instance and by FindTable; the most recent load wins.
		/// </summary>
		private static NNetwork _nnetwork;

		/// <summary>
		/// Static form of DoWorkRemoveTable. The intensity window comes from the caller, while
		/// SeedStep, GrowStep and Name come from default Settings. Only the acceptance threshold
		/// comes from remover. Progress goes 0, .2, .6, .7, then a .3 segmenting child, and finally
		/// 1.
		/// </summary>
		public static BitStreamSystem FindTable(ImageSampler sampler, float min, float max, bool _trainingMode, RemoveTable remover, IProgressTracker tracker)
		{
			var PixelRegion = sampler.PixelRegion;

			// sets the boundaries of the image upon which the drawing is to take place
			tracker.SetProgress(0);
			var seedPoints = new List<Vector3s>();

			// creates a starting point for the seed points 
			var minInput = PixelRegion.PixelInfo.StandardValueToPixelValue(min);
			var maxInput = PixelRegion.PixelInfo.StandardValueToPixelValue(max);

			// A fresh default Settings object, so any dialog changes held in remover._settings do
			// not affect the seed or grow strides here.
			var settings = new Settings();
			BitStreamSystem MaskStream = null;
			// creates a list of neighbors and scans them
			foreach (Vector3s step in Vector3s.GetNeighborScan(PixelRegion, (short)settings.SeedStep))
			{
				PixelValue pix;
				// adds the step parameters to our initial noodles
				if (sampler.GetPixelIntensity(step, out pix) && pix.R >= minInput && pix.R <= maxInput)
				{
					seedPoints.Add(step);
				}
			}

			tracker.SetProgress(.2);
			var regions = new List<GrownRegion>();

			int seeds = seedPoints.Count;
			while (seedPoints.Count > 0)
			{
				var startingPoint = seedPoints[0];
				seedPoints.RemoveAt(0);

				var reg = new GrownRegion();
				regions.Add(reg);

				GrowOneRegion(reg, startingPoint, minInput, maxInput, settings.GrowStep, sampler, PixelRegion);
				// Remove from both lists all included points
				seedPoints = seedPoints.Where(s => reg.Interior.Included[s] == false).ToList();
			}
			tracker.SetProgress(0.6);
			// --------------------------------
			// Rejecting extra regions by Neural Net
			var _region = sampler.PixelRegion;
			var totalBounds = new Region3i(_region.X1, _region.Y1, _region.Z1, _region.Width, _region.Height, _region.Depth);
			var _toWorldTransform = sampler.ToWorldTransform;
			PixelOrientation orientation = sampler.Scene.ImageLoaders[0].Stacks[0].PixelOrientation;

			var batch = new RegionBatch
			{
				Bounds = totalBounds,
				Time = DateTime.Now,
				Orientation = _toWorldTransform,
				SeriesUID = _region.PixelInfo.SeriesUID,
				Position = orientation.PatientPosition,
				Settings = settings,
				User = System.Environment.UserName,
				SeedStep = settings.SeedStep,
				Seeds = seeds,
				Regions = regions,
				Seconds = 0
			};

			// Training mode adds a new model on every call without removing earlier ones, and
			// returns null.
			if (_trainingMode)
			{
				var model = new TrainingModel(batch, settings.Name);
				model.ToParentTransform = _toWorldTransform;
				sampler.Scene.Children.Add(model);
			}
			else
			{
				_nnetwork = NNetwork.LoadFromResource("Table");

				// -------------------------
				// Final Neural Net Analysis
				batch.Regions.ForEach(r => r.Good = false);
				// IsRegionGood compares against remover._settings.NeuralNetMinimum.
				batch.Regions.ForEach(r => remover.IsRegionGood(batch, r, sampler));

				if (batch.Regions.All(reg => reg.Good == false) && batch.Regions.Count > 0)
				{
					double best = double.MinValue;
					int i = 0;
					int index = -1;
					foreach (var r in batch.Regions)
					{
						var input = CalculateInput(batch, r);

						var value = _nnetwork.Calculate(input)[0];
						if (value >= best)
						{
							index = i;
							best = value;
						}
						i++;
					}

					batch.Regions[index].Good = true;
				}

				// -------------------------
				// Convert to 3D Mask
				BitStreamSystem bitstream = new BitStreamSystem();
				foreach (var r in batch.Regions)
				{
					if (!r.Good)
						continue;

					foreach (var singleRegion in r.Interior.Included.GetBitStreams())
					{
						singleRegion.FillFromStep(settings.GrowStep);
						bitstream.OrBits(singleRegion);
					}
				}

				tracker.SetProgress(.7);

				// -------------------------
				// invert the table bitstream to work with other tools
				bitstream.InvertBits(sampler.PixelRegion.Bounds);
				BitStream bitstream1 = bitstream.ConvertToBitStream(sampler.PixelRegion.Bounds);
				int bestPixelCount = 0;

				foreach (var subStream in bitstream1.Segment(tracker.NewChild(Strings.Segmenting_ProgressBar, .3)))
				{
					int currentPixelCount = subStream.Count();
					if (currentPixelCount > bestPixelCount)
					{
						bestPixelCount = currentPixelCount;
						MaskStream = BitStreamSystem.ConvertFromBitStream(subStream);
					}
				}
			}
			tracker.SetProgress(1);
			return MaskStream;
		}

		/// <summary>
		/// Clears the named highlight and redraws about 3.5 seconds later. The timer stops itself
		/// in its first Elapsed handler, which System.Timers.Timer raises on a thread-pool thread.
		/// </summary>
		static void ClearImage(ImageSampler sampler, string name)
		{
			var t = new System.Timers.Timer(3500);
			t.Enabled = true;
			t.Elapsed += ((sender, e) =>
			   {
				   sampler.ClearHighlight(name);
				   t.Stop();
				   sampler.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, null);
			   });
			t.Start();
		}

		/// <summary>
		/// Adds one highlight per bitstream of the region, named with a 1-based suffix: "name 1",
		/// "name 2", and so on.
		/// </summary>
		static void HighlightRegion(ImageSampler sampler, GrownRegion region, HighlightColor color, string name)
		{
			int i = 0;
			foreach (var singleRegion in region.Interior.Included.GetBitStreams())
			{
				sampler.HighlightPixel(singleRegion, color, name + " " + (++i));
			}
		}

		/// <summary>
		/// Builds the seven network features: size as a fraction of the volume, then centre of mass
		/// and standard deviation, each divided by the axis length. For bounds of 100x100x50
		/// (500000 voxels), a size of 25000 gives 0.05 and a centre X of 50 gives 0.5. Empty bounds
		/// leave all seven values zero.
		/// </summary>
		public static double[] CalculateInput(RegionBatch batch, GrownRegion region)
		{
			var input = new double[7];
			var bounds = batch.Bounds;
			double width = bounds.Width;   // the x-axis boundary of the original image volume
			double height = bounds.Height; // the y-axis boundary
			double depth = bounds.Depth;   // the z-axis boundary

			if (!bounds.IsEmpty)
			{
				var total = width * height * depth;

				input[0] = region.Size / total;

				// normalize by dividing the average along the axis by the axis size
				input[1] = region.CenterOfMass.X / width;
				input[2] = region.CenterOfMass.Y / height;
				input[3] = region.CenterOfMass.Z / depth;

				// normalize by dividing the standard deviation along the axis by the axis size
				input[4] = (region.RegionStdDev.X) / width;
				input[5] = (region.RegionStdDev.Y) / height;
				input[6] = (region.RegionStdDev.Z) / depth;
			}

			return input;
		}




		/// <summary>
		/// Breadth-first flood fill that moves by step voxels in the 26 directions. Each neighbor
		/// is marked in Included as soon as it is first seen, so its intensity is looked up at most
		/// once. In-window neighbors are queued and counted in Size when dequeued, out-of-window
		/// neighbors become surface edges, and unreadable ones are only marked.
		/// </summary>
		static unsafe void GrowOneRegion(GrownRegion reg, Vector3s start, float imin, float imax, int step, ImageSampler _sampler, PixelRegion _region)
		{
			var interior = new RegionInterior { Included = new BitStreamSystem() };

			reg.Interior = interior;
			var surface = new RegionSurface { Edges = new List<Vector3s>() };
			reg.Surface = surface;


			// use stackalloc to create this array explicitely on the stack
			var neighbors = stackalloc Vector3s[26];

			var pointsToCheckQueue = new Queue<Vector3s>();

			// add the typed data
			interior.Included[start] = true;
			pointsToCheckQueue.Enqueue(start);

			while (pointsToCheckQueue.Count > 0)
			{
				var checkPoint = pointsToCheckQueue.Dequeue();
				interior.Size++;

				var fastIndexer = interior.Included.GetFastNeighborIndexer(checkPoint, step);

				// an extremely fast version, storing the image bounds within region, and using an optimized version of GetNeighbors26
				checkPoint.GetNeighbors26(neighbors, step);

				for (int i = 0; i < 26; i++)
				{
					var neighbor = neighbors[i];

					// The bounds check runs before the indexer is touched.
					if (!_region.Contains(neighbor))
						continue;

					if (fastIndexer[neighbor])
						continue;

					// Marked before the intensity test, so out-of-window neighbors also end up in
					// Included and are never revisited.
					fastIndexer[neighbor] = true;

					// pixel value lookup is not fast, so delay it until we know the point is both in bounds and not already included
					PixelValue pix;
					if (_sampler.GetPixelIntensity(neighbor, out pix))
					{
						if (pix.R >= imin && pix.R <= imax)
						{
							pointsToCheckQueue.Enqueue(neighbor);
						}
						else
						{
							surface.Edges.Add(neighbor);
						}
					}
				}
			}

			// Each neighbor is marked once, so EdgeSize counts distinct out-of-window neighbors.
			surface.EdgeSize = (uint)surface.Edges.Count;

			// the center of mass of a region is the average position of all pixels
			// which are isosurface contained by this image region
			reg.Interior.CenterOfMass = interior.Included.Avg();

			Vector3 var = interior.Included.Variance(reg.Interior.CenterOfMass);
			// Standard deviation per axis is the square root of the variance on that axis.
			reg.Interior.StdDeviation = new Vector3((float)Math.Sqrt(var.X), (float)Math.Sqrt(var.Y), (float)Math.Sqrt(var.Z));

		}

		/// <summary>
		/// Requires _nnetwork to be loaded. It only ever sets Good to true, so callers clear it
		/// first; with a threshold of 0.5, an output of exactly 0.5 is accepted.
		/// </summary>
		protected void IsRegionGood(RegionBatch batch, GrownRegion region, ImageSampler sampler)
		{
			var input = CalculateInput(batch, region);
			var value = _nnetwork.Calculate(input)[0];

			if (value >= _settings.NeuralNetMinimum)
			{
				// tissue was above the threshold, treat it as a region of interest
				region.Good = true;
			}
		}
	}

	public partial class TissueSensitivityForm : Form

	{
		public TissueSensitivityForm()
		{
			InitializeComponent();
		}
		/// <summary>
		/// These read-only accessors expose the designer-created track bar, buttons and label, so
		/// owning code can attach handlers and read or set their values.
		/// </summary>
		public TrackBar TrackBar { get { return trackBar; } }

		public Button PlusBtn { get { return btnPlus; } }

		public Button MinusBtn { get { return btnMinus; } }

		public Label Label { get { return labelSensitivity; } }
	}

}
