/*
 * Builds per-series display-set content controllers from the studies held by the image-set content
 * controllers a caller hands in, and keeps them in step as studies, series and series visibility
 * change. For each study of a source controller it creates a separate image-set content controller
 * that carries the source's image-set number and label. Under that controller it creates one
 * display-set content controller for each series not excluded from layout. Event handlers on the
 * source study collections, on each study's series collection and on each series' properties route
 * changes back through the same create and tear-down helpers. Every display-set controller created
 * here is published through DisplaySetContentControllers and disposed here when removed.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using ViewDisplaySet = Meltavex.Applications.PacsViewer.DicomViewer.DisplaySetDocumentViewModel;
using ViewStudy = Meltavex.Applications.PacsViewer.DicomViewer.StudyDocumentViewModel;

namespace Meltavex.Pacs.HangingProtocol.Managers {
	/// <summary>
	/// Shares no state with callers beyond the controllers they add; all lists are owned here and
	/// are built lazily on first access.
	/// </summary>
	internal sealed class SeriesDisplaySetContentControllerLifetimeManager : Model, ISeriesDisplaySetContentControllerLifetimeManager, IDisposable {
		private IContentControllerFactory _contentControllerFactory;
		/// <summary>
		/// Output collection of per-series controllers, exposed read-only through
		/// DisplaySetContentControllers.
		/// </summary>
		private IObservableList<IDisplaySetContentController> _displaySetContentControllers;
		/// <summary>
		/// Controllers supplied through AddImageSetContentController; their Studies collections are
		/// observed for changes.
		/// </summary>
		private IList<IImageSetContentController> _sourceImageSetContentControllers;
		/// <summary>
		/// Controllers created here, one per study and image-set number, each holding a single
		/// study; the lookups elsewhere use Single on the pair of study and image-set number.
		/// </summary>
		private IList<IImageSetContentController> _studyImageSetContentControllers;

		public SeriesDisplaySetContentControllerLifetimeManager(IContentControllerFactory contentControllerFactory) {
			if (contentControllerFactory == null)
				throw new ArgumentNullException("contentControllerFactory");

			_contentControllerFactory = contentControllerFactory;
		}

		/// <summary>
		/// Tears down every generated controller and unsubscribes handlers before dropping the
		/// references; touching a lazy property afterwards would quietly create a new empty list.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				AllSourceImageSetContentControllersRemoved();

				_contentControllerFactory = null;
				_displaySetContentControllers = null;
				_sourceImageSetContentControllers = null;
				_studyImageSetContentControllers = null;
			}

			base.Dispose(disposing);
		}

		#region Collection
		public IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers {
			get { return InternalDisplaySetContentControllers; }
		}

		public IEnumerable<IImageSetContentController> ImageSetContentControllers {
			get { return InternalSourceImageSetContentControllers; }
		}

		private IList<IImageSetContentController> InternalSourceImageSetContentControllers {
			get {
				if (_sourceImageSetContentControllers == null)
					_sourceImageSetContentControllers = new List<IImageSetContentController>();

				return _sourceImageSetContentControllers;
			}
		}

		private IList<IImageSetContentController> InternalStudyImageSetContentControllers {
			get {
				if (_studyImageSetContentControllers == null)
					_studyImageSetContentControllers = new List<IImageSetContentController>();

				return _studyImageSetContentControllers;
			}
		}

		/// <summary>
		/// Thread-safe observable collection, so consumers can watch controllers being added and
		/// removed.
		/// </summary>
		private IObservableList<IDisplaySetContentController> InternalDisplaySetContentControllers {
			get {
				if (_displaySetContentControllers == null)
					_displaySetContentControllers = new ThreadSafeObservableCollection<IDisplaySetContentController>();

				return _displaySetContentControllers;
			}
		}
		#endregion

		#region Public helpers
		public void AddImageSetContentController(IImageSetContentController controller) {
			SourceImageSetContentControllerAdded(controller);
		}

		public void RemoveImageSetContentController(IImageSetContentController controller) {
			SourceImageSetContentControllerRemoved(controller);
		}

		public void ClearImageSetContentControllers() {
			AllSourceImageSetContentControllersRemoved();
		}
		#endregion

		#region Collection Listeners
		private void OnSourceImageSetContentControllerStudiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Matches the sender by reference against each source controller's Studies; Single
			// throws if no source controller or more than one owns that collection.
			var controller = InternalSourceImageSetContentControllers.Single(o => o.Studies == sender);
			if (e.OldItems != null) {
				foreach (ViewStudy study in e.OldItems) {
					StudyRemovedFromImageSetContentController(controller, study);
				}
			}
			if (e.NewItems != null) {
				foreach (ViewStudy study in e.NewItems) {
					StudyAddedToImageSetContentController(controller, study);
				}
			}

			// A Reset carries no item lists, so everything tied to this source controller's
			// image-set number is torn down in one step.
			if (e.Action == NotifyCollectionChangedAction.Reset) {
				AllStudiesRemovedFromImageSetContentController(controller);
			}
		}

		private void OnStudySeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// The sender is the study itself, because InitializeStudyForImageSetContentController
			// subscribes to the study's own CollectionChanged.
			var study = (sender as ViewStudy);
			if (e.OldItems != null) {
				foreach (ViewDisplaySet series in e.OldItems) {
					SeriesRemovedFromStudy(study, series);
				}
			}
			if (e.NewItems != null) {
				foreach (ViewDisplaySet series in e.NewItems) {
					SeriesAddedToStudy(study, series);
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Reset) {
				AllSeriesRemovedFromStudy(study);
			}
		}

		private void OnSeriesPropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch (e.PropertyName) {
				case "ExcludeFromLayout":
					SeriesExcludeFromLayoutPropertyChanged(sender as ViewDisplaySet);
					break;
			}
		}
		#endregion

		#region Initializers
		private void InitializeStudyForImageSetContentController(IImageSetContentController sourceController, ViewStudy study) {
			// True when no study controller holds this study yet, so series and study handlers are
			// attached only once even when several image sets share the study.
			var initial = InternalStudyImageSetContentControllers.FirstOrDefault(o => o.Studies.Contains(study)) == null;

			var controller = CreateImageSetContentControllerForStudy(sourceController, study);
			InternalStudyImageSetContentControllers.Add(controller);

			if (initial) {
				foreach (var series in study.Series) {
					series.PropertyChanged += OnSeriesPropertyChanged;
				}

				study.CollectionChanged += OnStudySeriesCollectionChanged;
			}
		}

		private void DeinitializeStudyForImageSetContentController(IImageSetContentController sourceController, ViewStudy study) {
			// Handlers are detached only when no source controller still lists the study; callers
			// remove the source controller from the list first so that it is not counted here.
			var final = InternalSourceImageSetContentControllers.FirstOrDefault(o => o.Studies.Contains(study)) == null;
			if (final) {
				study.CollectionChanged -= OnStudySeriesCollectionChanged;

				foreach (var series in study.Series) {
					series.PropertyChanged -= OnSeriesPropertyChanged;
				}
			}

			// Finds the study controller that belongs to this image set; the per-study controller
			// is disposed and dropped once its last study is removed.
			var controller = InternalStudyImageSetContentControllers.Single(o => o.Studies.Contains(study) && o.TimeBasedImageSet.ImageSetNumber == sourceController.TimeBasedImageSet.ImageSetNumber);
			controller.RemoveStudy(study);
			if (controller.Studies.Count() == 0) {
				InternalStudyImageSetContentControllers.Remove(controller);
				controller.Dispose();
			}
		}

		private void InitializeSeries(ViewStudy study, ViewDisplaySet series) {
			// One display-set controller is added per image set that includes the study, so a
			// study shared by image sets 1 and 3 gives the series two controllers.
			var controllers = InternalStudyImageSetContentControllers.Where(o => o.Studies.Contains(study));
			foreach (var controller in controllers) {
				var content = CreateDisplaySetContentControllerForSeries(controller, series);
				InternalDisplaySetContentControllers.Add(content);
			}
		}

		private void DeinitializeSeries(ViewStudy study, ViewDisplaySet series) {
			// Controllers are matched by the UID stored in the first filter's first selector
			// value, so a series is removed from every image set at once.
			var content = InternalDisplaySetContentControllers.Where(o => o.DisplaySet.Model.FilterOperationsSequence[0].SelectorAttribute.AttributeValues[0].ToString() == series.DocumentData.SeriesInstanceUID).ToList();
			foreach (var controller in content) {
				InternalDisplaySetContentControllers.Remove(controller);
				controller.Dispose();
			}
		}
		#endregion

		#region Collection Helpers
		private void SourceImageSetContentControllerAdded(IImageSetContentController controller) {
			InternalSourceImageSetContentControllers.Add(controller);

			// Existing studies are processed before subscribing, so each is handled once rather
			// than again through a change event.
			foreach (var study in controller.Studies) {
				StudyAddedToImageSetContentController(controller, study);
			}

			controller.Studies.CollectionChanged += OnSourceImageSetContentControllerStudiesCollectionChanged;
		}

		private void SourceImageSetContentControllerRemoved(IImageSetContentController controller) {
			InternalSourceImageSetContentControllers.Remove(controller);
			controller.Studies.CollectionChanged -= OnSourceImageSetContentControllerStudiesCollectionChanged;

			AllStudiesRemovedFromImageSetContentController(controller);
		}

		private void AllSourceImageSetContentControllersRemoved() {
			// Copies the list before Clear so the removed controllers can still be disposed after
			// the collection raises its change.
			var contents = InternalDisplaySetContentControllers.ToList();
			InternalDisplaySetContentControllers.Clear();
			foreach (var controller in contents) {
				controller.Dispose();
			}

			// Iterates a copy because the source list is changed inside the loop.
			var sources = InternalSourceImageSetContentControllers.ToList();
			foreach (var controller in sources) {
				controller.Studies.CollectionChanged -= OnSourceImageSetContentControllerStudiesCollectionChanged;

				// Removing the source controller before deinitializing its studies lets the final
				// check in DeinitializeStudyForImageSetContentController see it as gone.
				InternalSourceImageSetContentControllers.Remove(controller);
				foreach (var study in controller.Studies) {
					DeinitializeStudyForImageSetContentController(controller, study);
				}
			}
		}
		#endregion

		#region Custom Collection Helpers
		private void StudyAddedToImageSetContentController(IImageSetContentController sourceController, ViewStudy study) {
			InitializeStudyForImageSetContentController(sourceController, study);
			CreateSeriesDisplaySetContentControllersForStudy(sourceController, study);
		}

		private void StudyRemovedFromImageSetContentController(IImageSetContentController sourceController, ViewStudy study) {
			var studyImageSetContentController = InternalStudyImageSetContentControllers.Single(o => o.Studies.Contains(study) && o.TimeBasedImageSet.ImageSetNumber == sourceController.TimeBasedImageSet.ImageSetNumber);
			
			// Display-set controllers are found by reference to the study controller, so only this
			// study's entries within this image set are removed.
			var contents = InternalDisplaySetContentControllers.Where(o => o.ImageSetContentController == studyImageSetContentController).ToList();
			foreach (var content in contents) {
				InternalDisplaySetContentControllers.Remove(content);
				content.Dispose();
			}

			DeinitializeStudyForImageSetContentController(sourceController, study);
		}
		private void AllStudiesRemovedFromImageSetContentController(IImageSetContentController sourceController) {
			var contents = InternalDisplaySetContentControllers.Where(o => o.ImageSetContentController.TimeBasedImageSet.ImageSetNumber == sourceController.TimeBasedImageSet.ImageSetNumber).ToList();
			// When every controller belongs to this image set, a single Clear replaces one removal
			// notification per item.
			if (contents.Count() == InternalDisplaySetContentControllers.Count()) {
				InternalDisplaySetContentControllers.Clear();
				foreach (var content in contents) {
					content.Dispose();
				}
			}
			else {
				foreach (var content in contents) {
					InternalDisplaySetContentControllers.Remove(content);
					content.Dispose();
				}
			}

			// ToList copies are needed because deinitializing removes studies and may remove and
			// dispose the study controller being enumerated.
			var studiess = InternalStudyImageSetContentControllers.Where(o => o.TimeBasedImageSet.ImageSetNumber == sourceController.TimeBasedImageSet.ImageSetNumber).ToList();
			foreach (var studies in studiess) {
				foreach (var study in studies.Studies.ToList()) {
					DeinitializeStudyForImageSetContentController(sourceController, study);
				}
			}
		}

		private void SeriesAddedToStudy(ViewStudy study, ViewDisplaySet series) {
			// Every series is subscribed, excluded or not, so that a later change to
			// ExcludeFromLayout can bring it into the layout.
			series.PropertyChanged += OnSeriesPropertyChanged;
			if (!series.ExcludeFromLayout) {
				InitializeSeries(study, series);
			}
		}

		private void SeriesRemovedFromStudy(ViewStudy study, ViewDisplaySet series) {
			series.PropertyChanged -= OnSeriesPropertyChanged;
			// Excluded series have no display-set controller, so only included ones need one torn
			// down.
			if (!series.ExcludeFromLayout) {
				DeinitializeSeries(study, series);
			}
		}

		private void AllSeriesRemovedFromStudy(ViewStudy study) {
			// Collects the display-set controllers of every study controller holding this study;
			// the study controllers themselves and the handlers stay in place.
			var contents = InternalStudyImageSetContentControllers.Where(o => o.Studies.Contains(study))
				.SelectMany(o => InternalDisplaySetContentControllers.Where(x => x.ImageSetContentController == o)).ToList();
			foreach (var content in contents) {
				InternalDisplaySetContentControllers.Remove(content);
				content.Dispose();
			}
		}
		#endregion

		#region Controller Creation
		private IImageSetContentController CreateImageSetContentControllerForStudy(IImageSetContentController controller, ViewStudy study) {
			// The new image set copies only the number and label; the study is added to the
			// controller the factory returns.
			var timeBasedImageSetDefinition = new TimeBasedImageSetDefinition() {
				ImageSetNumber = controller.TimeBasedImageSet.ImageSetNumber,
				ImageSetLabel = controller.TimeBasedImageSet.ImageSetLabel
			};

			var timeBasedImageSet = new TimeBasedImageSetDefinitionViewModel(timeBasedImageSetDefinition);
			var content = _contentControllerFactory.CreateImageSetContentController(timeBasedImageSet);
			content.AddStudy(study);

			return content;
		}

		private IDisplaySetContentController CreateDisplaySetContentControllerForSeries(IImageSetContentController controller, ViewDisplaySet series) {
			// 0x0020000E is the DICOM Series Instance UID tag, with value representation UI.
			var attribute = new SelectorAttribute() {
				Attribute = 0x0020000E,
				AttributeVR = VR.UI
			};
			attribute.AddUIValue(series.DocumentData.SeriesInstanceUID);

			var filter = new FilterOperation() {
				Operator = FilterByOperator.MemberOf,
				SelectorAttribute = attribute
			};

			// With AllowNonFilteredContent false and a MemberOf filter on the series UID, the
			// display set is limited to that single series; the label reads, for example, "4 :
			// Axial T1".
			var displaySetDefinition = new DisplaySetDefinition() {
				AllowNonFilteredContent = false,
				ImageSetNumber = controller.TimeBasedImageSet.ImageSetNumber,
				Label = string.Format("{0} : {1}", series.DocumentData.SeriesNumber, series.DocumentData.SeriesDescription),
				FilterOperationsSequence =
				{
					filter
				}
			};

			var displaySet = new DisplaySetDefinitionViewModel(displaySetDefinition);
			var content = _contentControllerFactory.CreateDisplaySetContentController(displaySet);
			// This link is what the removal helpers compare by reference or by image-set number.
			content.ImageSetContentController = controller;

			return content;
		}

		private void CreateSeriesDisplaySetContentControllersForStudy(IImageSetContentController sourceController, ViewStudy study) {
			// Runs after InitializeStudyForImageSetContentController has added the matching study
			// controller; without it Single would throw.
			var controller = InternalStudyImageSetContentControllers.Single(o => o.Studies.Contains(study) && o.TimeBasedImageSet.ImageSetNumber == sourceController.TimeBasedImageSet.ImageSetNumber);
			foreach (var series in study.Series) {
				if (!series.ExcludeFromLayout) {
					var content = CreateDisplaySetContentControllerForSeries(controller, series);
					InternalDisplaySetContentControllers.Add(content);
				}
			}
		}

		private void SeriesExcludeFromLayoutPropertyChanged(ViewDisplaySet series) {
			// Takes the study from the first study controller that contains the series;
			// InitializeSeries and DeinitializeSeries then act on every image set.
			var study = InternalStudyImageSetContentControllers
				.First(o => o.Studies.FirstOrDefault(x => x.Series.Contains(series)) != null)
				.Studies.Single(o => o.Series.Contains(series));
			// Turning exclusion on removes the series' display sets; turning it off creates them
			// again through the normal path.
			if (series.ExcludeFromLayout) {
				DeinitializeSeries(study, series);
			}
			else {
				InitializeSeries(study, series);
			}
		}
		#endregion
	}
}
