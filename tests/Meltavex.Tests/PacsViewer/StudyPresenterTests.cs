using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData;
using Meltavex.Libraries;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Lightbox;
using Meltavex.Common.DicomData.Iod;
using Meltavex.PACS.Data;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.MammographyStudyPresenter;
using Meltavex.Pacs.SeriesStudyPresenter;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Meltavex.Pacs.StudyPresenter.ViewModels;
using Meltavex.Pacs.StudyPresenter.WinForms;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Strings = Meltavex.Applications.PacsViewer.Strings;
using Unity;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The study presenters (issue 21) as the viewer joins them: the two presenter modules
    /// registered in the start's container, the modality map filled through its view model and the
    /// edit dialog, and the studies opened in the light box, whose study tab picks the presenter.
    /// </summary>
    [Collection("WinForms")]
    public class StudyPresenterTests
    {
        private static readonly Guid SeriesPresenterUid = new Guid("{CE741E2E-5E96-431D-8CC6-9C41735B7CA5}");
        private static readonly Guid MammographyPresenterUid = new Guid("{53EED73C-A892-4EEB-BCF1-A870CE3D15FB}");

        [Fact]
        public void TheMapPicksMammographyForMGAndSeriesForCTAndTheSeriesPresenterStepsToTheNextGroup()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                ViewerBehindTheCheck.Start();
                var service = StudyTab.StudyPresenterFactoryService;
                using (var manage = new ManageStudyPresentersViewModel(service))
                {
                    MapStudyPresentersViewModel map = manage.MapStudyPresentersDataContext;
                    Map(map, "MG", MammographyPresenterUid);
                    Map(map, "CT", SeriesPresenterUid);
                    Assert.Equal(MammographyPresenterUid, service.Settings.ModalityStudyPresenterMap["MG"]);
                    Assert.Contains(map.StudyPresenterMappings, row => row.Modality == "CT" && row.StudyPresenterFactory.UID == SeriesPresenterUid);
                }

                Assert.IsType<MammographyStudyPresenterAdapter>(Open(WriteStudy("MG", 4)));

                // A CT protocol of two presentation groups, stored as the hanging protocol settings
                // store one: the generated group (one tiled box for the study), then the two series
                // side by side. The lookup gives it to the CT study of its description (and, while
                // stored, to any CT study: it is taken out again at the end).
                var hpManager = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService>();
                var hp = (Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol)SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<IHangingProtocolGeneratorService>().Generate("CT");
                hp.DefinitionSequence[0].StudyDescription = "SP two groups";
                var sideBySide = new DisplaySetPresentationGroupDefinition();
                foreach (float left in new[] { 0f, 0.5f })
                {
                    var displaySet = new DisplaySetDefinition { Number = (uint)sideBySide.DisplaySetsSequence.Count + 1, ImageSetNumber = 1 };
                    displaySet.ImageBoxesSequence.Add(new ImageBoxDefinition { LayoutType = ImageBoxLayoutType.Tiled, SpatialPosition = new RectangleF(left, 0, 0.5f, 1) });
                    sideBySide.DisplaySetsSequence.Add(displaySet);
                }
                hp.LayoutsSequence.Add(new DisplaySetPresentationGroupPair { Number = 2, SingleStudyLayout = sideBySide });
                hpManager.AddHangingProtocol(hp);
                try
                {
                    var series = Assert.IsType<SeriesStudyPresenterAdapter>(Open(WriteStudy("CT", 2, description: "SP two groups")));
                    Assert.Equal(new uint[] { 1, 2 }, series.HangingProtocol.Layouts.Select(group => group.Number).ToArray());
                    Assert.Equal(1u, series.HangingProtocol.SelectedPresentationGroup.Number);
                    Assert.Single(series.DisplaySurface.Controls.OfType<ImageBoxControl>());

                    // The series presenter's "next layout" command shows the second group: the
                    // light box holds its two image boxes side by side, each showing one series.
                    ICommand next = Command("StudyForm_ApplyNextLayout", series);
                    Assert.True(next.CanExecute(null));
                    next.Execute(null);
                    Assert.Equal(2u, series.HangingProtocol.SelectedPresentationGroup.Number);
                    LightBox lightBox = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
                    Func<List<ImageBoxControl>> boxes = () => ViewerBehindTheCheck.Descendants(lightBox).OfType<ImageBoxControl>().Where(box => box.Visible).OrderBy(box => box.SpatialPosition.X).ToList();
                    ViewerBehindTheCheck.PumpUntil(() => boxes().Count == 2 && boxes().All(box => box.DisplaySetDocument != null && box.DisplaySetDocument.HasVisibleImage));
                    Assert.Equal(new[] { new RectangleF(0, 0, 0.5f, 1), new RectangleF(0.5f, 0, 0.5f, 1) }, boxes().Select(box => box.SpatialPosition));
                    Assert.Equal(series.DisplaySetDocumentViewModels.Select(document => (string)document.InstanceUID).OrderBy(uid => uid),
                                 boxes().Select(box => (string)box.DisplaySetDocument.InstanceUID).OrderBy(uid => uid));
                    // The last group has no next one.
                    Assert.False(next.CanExecute(null));
                }
                finally
                {
                    hpManager.RemoveHangingProtocol(hp);
                }
            });
        }

        [Fact]
        public void TheMammographyPresenterStepsThroughItsWorkflowInOrderAndZoomsOneQuadrantAtFullSize()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                ViewerBehindTheCheck.Start();
                var service = StudyTab.StudyPresenterFactoryService;
                using (var manage = new ManageStudyPresentersViewModel(service))
                    Map(manage.MapStudyPresentersDataContext, "MG", MammographyPresenterUid);
                // The full-size step is off in the default workflow: turned on as in the workflow settings.
                service.Settings.MammoPresenterSettings.HangingProtocolSequence.Single(hp => hp.Name == Strings.MammographyFullSizeHangingProtocolName).Enabled = true;
                var mammo = Assert.IsType<MammographyStudyPresenterAdapter>(Open(WriteStudy("MG", 4, 1500)));

                // The next-step command walks the workflow's presentation groups in order up to
                // the full-size step, where the quadrant zoom takes over.
                var steps = new List<Tuple<uint, uint>>();
                for (int i = 0; i < 20 && mammo.HangingProtocol.Name != Strings.MammographyFullSizeHangingProtocolName; i++)
                {
                    steps.Add(Tuple.Create(mammo.HangingProtocol.Number, mammo.HangingProtocol.SelectedPresentationGroup.Number));
                    mammo.MammoNavigationtionNext.Execute(null);
                }
                Assert.Equal(Strings.MammographyFullSizeHangingProtocolName, mammo.HangingProtocol.Name);
                Assert.True(steps.Count > 1);
                Assert.Equal(steps.OrderBy(s => s.Item1).ThenBy(s => s.Item2), steps);

                // At full size each image is shown at its own resolution, one quadrant at a time.
                var image = (ImageDocumentViewModel)mammo.SelectedImageBoxControl.DataContext.Document.Model.DicomFiles.First();
                System.Drawing.Point before = image.ImageView.ZoomCenter;
                Assert.True(mammo.ZoomCommands.MoveNextQuadrantCommand.CanExecute(null));
                mammo.ZoomCommands.MoveNextQuadrantCommand.Execute(null);
                Assert.Equal(1.0f, image.ImageView.ZoomLevel);
                Assert.NotEqual(before, image.ImageView.ZoomCenter);
                Assert.NotNull(mammo.IncompleteWorkflowDescription);

                // The next step zooms on and switches to the other image box, activated as by a click.
                var first = mammo.SelectedImageBoxControl;
                mammo.MammoNavigationtionNext.Execute(null);
                Assert.NotNull(mammo.SelectedImageBoxControl);
                Assert.NotSame(first, mammo.SelectedImageBoxControl);
            });
        }

        [Fact]
        public void AStudyOfAnUnmappedModalityOpensInTheDefaultPresenter()
        {
            ViewerBehindTheCheck.Run(() =>
            {
                ViewerBehindTheCheck.Start();
                var service = StudyTab.StudyPresenterFactoryService;
                Assert.False(service.Settings.ModalityStudyPresenterMap.ContainsKey("US"));
                Assert.Equal(SeriesPresenterUid, service.Settings.DefaultStudyPresenter);
                Assert.IsType<SeriesStudyPresenterAdapter>(Open(WriteStudy("US", 1)));
            });
        }

        /// <summary>
        /// The map's add command, its dialog answered as a user picks the modality and the presenter.
        /// </summary>
        private static void Map(MapStudyPresentersViewModel map, string modality, Guid presenter)
        {
            if (map.StudyPresenterMappings.Any(row => row.Modality == modality))
                return;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<EditStudyPresenterMapForm>().FirstOrDefault();
                if (form == null)
                    return;
                timer.Stop();
                Pick(ViewerBehindTheCheck.Field<ComboBox>(form, "_cboModality"), modality);
                Pick(ViewerBehindTheCheck.Field<ComboBox>(form, "_cboStudyPresenter"), form.DataContext.AvailableStudyPresenters.Single(p => p.UID == presenter));
                ViewerBehindTheCheck.Field<Button>(form, "_btnOk").PerformClick();
            };
            timer.Start();
            map.AddStudyPresenterMappingCommand.Execute(null);
            timer.Dispose();
        }

        private static void Pick(ComboBox box, object item)
        {
            box.SelectedItem = item;
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
        }

        private static ICommand Command(string name, object presenter)
        {
            ICommandAggregator aggregator = App.Instance.ServiceProvider.Resolve<ICommandAggregator>();
            return aggregator.Commands.Where(c => c.CommandName == name).Select(c => c.Command).Single();
        }

        private static IStudyPresenterAdapter Open(string studyUid)
        {
            var dialogs = new List<Form>();
            ViewerBehindTheCheck.OpenInitialStudy(studyUid, dialogs);
            // Opening a study closes the one shown, behind its progress dialog; a mammography study
            // whose workflow is not read through asks first (LightBox.CloseStudy), and is answered
            // as going ahead; the progress dialog closes itself.
            Assert.All(dialogs, dialog => Assert.Equal(Strings.DicomViewer_CloseAllStudiesIncompleteMammoSequence, dialog.Text));
            Func<LightBox> active = () => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
            ViewerBehindTheCheck.PumpUntil(() => active() != null && active().StudyPresenterAdapter != null
                && active().StudyPresenterAdapter.Study != null && (string)active().StudyPresenterAdapter.Study.Model.DocumentData.StudyInstanceUID == studyUid);
            // Its images are in before the study is used (or closed by the next one opened).
            IStudyPresenterAdapter adapter = active().StudyPresenterAdapter;
            ViewerBehindTheCheck.PumpUntil(() => adapter.DisplaySetDocumentViewModels.All(document => document.Model.DicomFiles.Any()));
            return adapter;
        }

        private static int _patients;

        /// <summary>
        /// A study of one 8x8 image per series; MG series are the four screening views. Each study
        /// is of its own patient: a patient with an older study is shown the patient history when
        /// a study opens (MainForm.PromptForRelatedStudies), the WPF study browser that Mono cannot load.
        /// </summary>
        private static string WriteStudy(string modality, int seriesCount, int size = 8, string description = null)
        {
            string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
            string[] views = { "R MLO", "L MLO", "R CC", "L CC" };
            string[] seriesUids = Enumerable.Range(0, seriesCount).Select(n => Meltavex.Common.DicomData.DicomData.GenerateUid().ToString()).ToArray();
            ViewerBehindTheCheck.WriteOfflineStudy("SP-" + modality + "-" + ++_patients, studyUid, seriesUids, 1, modality, (series, file) =>
            {
                if (description != null)
                    file.DataSet.Add(new Element(Tags.StudyDescription, VR.LO, description));
                if (modality == "MG")
                {
                    file.DataSet.Add(new Element(Tags.ImageLaterality, VR.CS, views[series].Split(' ')[0]));
                    file.DataSet.Add(new Element(Tags.ViewPosition, VR.CS, views[series].Split(' ')[1]));
                    if (size > 8)
                    {
                        // A detector-sized image, larger than its image box, so that it has quadrants.
                        var pixels = new ImagePixelModuleIOD(file.DataSet);
                        pixels.Rows = size;
                        pixels.Columns = size;
                        file.DataSet.Remove(Tags.PixelData);
                        file.DataSet.Add(new Element(Tags.PixelData, VR.OW, new MemoryStream(new byte[size * size * 2])));
                    }
                }
            });
            return studyUid;
        }
    }
}
