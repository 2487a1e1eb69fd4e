/*
 * Resolves, creates and caches one cardio provider named by the CardioProvider application
 * setting, and hands studies to it without blocking the caller. CardioProviderType maps the
 * upper-cased, trimmed setting to a type. Initialize creates an instance of that type, sets its
 * reports folder and initializes it. Current runs Initialize lazily on first use. LaunchCardio
 * finds the study's structured-report series, retrieves its datasets, adds a file path and user
 * name to the parameter dictionary and calls the provider's Launch. The nested notifier forwards
 * active-study changes and study closes to the same Current provider, also asynchronously, and
 * logs failures instead of throwing them.
 */
using Meltavex.Libraries.Viewer.Extensions.Cardio;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;

using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Libraries;
using static Meltavex.Instrumentation.Logging;
namespace Meltavex.Applications.PacsViewer
{
    internal static class CardioProviders
    {
        public static bool IsAvailable
        {
            get
            {
                // The setting must be non-blank after trimming, and the user must hold either the
                // reporting-module or the dynamic-image-processing permission.
                return !string.IsNullOrEmpty(App.Instance.AppSettings.CardioProvider.ToUpper().Trim()) && (App.Instance.IsAuthorized(NovaPacsPermission.UseReportingModule) || App.Instance.IsAuthorized(NovaPacsPermission.UseDynamicImageProcessing));
            }
        }
        public static void Initialize()
        {
            // A blank setting yields a null type and leaves the provider null. An unresolvable
            // name throws from CardioProviderType before anything is created.
            Type cardioProviderType = CardioProviders.CardioProviderType;
            ICardioProvider cardioProvider = null;
            if (cardioProviderType != null)
            {
                // The as cast yields null when the created type does not implement
                // ICardioProvider, so such a type is treated the same as no provider.
                cardioProvider = (Activator.CreateInstance(cardioProviderType) as ICardioProvider);
            }
            if (cardioProvider != null)
            {
                // The reports path is assigned before Initialize runs, so it is already set during
                // the provider's own initialization.
                cardioProvider.ReportsPath = ClientSettings.ReportsFolder;
                cardioProvider.Initialize();
            }
            // Assigned only after initialization completes. A null result is stored as well, which
            // makes the next Current read try again.
            CardioProviders._provider = cardioProvider;
        }

        public static Dictionary<string, ControlItem> Aliases
        {
            get
            {
                // Seeds the single FILE entry on the first read. Nothing here clears the
                // dictionary, so later reads return the same seeded instance.
                if (CardioProviders._aliases.Count == 0)
                {
                    CardioProviders._aliases.Add("FILE", new ControlItem("File", "FILE"));
                }
                return CardioProviders._aliases;
            }
        }

        public static ICardioProvider Current
        {
            get
            {
                // When no provider is configured, every read repeats Initialize and returns null,
                // so callers must check for null, as the notifier does.
                if (CardioProviders._provider == null)
                {
                    CardioProviders.Initialize();
                }

                return CardioProviders._provider;
            }
        }

        public static IActiveStudyNotification StudyNotification//通报类
        {
            get
            {
                return CardioProviders._cardioProviderNotifier;
            }
        }

        internal static Type CardioProviderType
        {
            get
            {
                Type type;
                // Same normalization as IsAvailable. The upper-casing also reaches the default
                // branch, where the name is then looked up case-insensitively.
                string text = App.Instance.AppSettings.CardioProvider.ToUpper().Trim();
                if (text.Length == 0)
                {
                    return null;
                }
                switch (text)
                {
                    // DIGISONICS and FILE both select the file-based provider.
                    case "DIGISONICS":
                    case "FILE":
                        type = typeof(FileBasedCardioProvider);
                        break;
                    case "MIRALIO":
                        type = typeof(Meltavex.Libraries.Viewer.Extensions.Cardio.MiralioProvider);
                        break;
                    default:
                        // Any other value is treated as a type name. Because throwOnError is true,
                        // a missing type throws instead of returning null.
                        type = Type.GetType(text, true, true);
                        break;
                }
                if (type == null)
                {
                    throw new ApplicationException(string.Format(Strings.CardioProviders0001, text));
                }
                return type;
            }
        }

        public static void LaunchCardio(DataSource source, Dictionary<string, string> studyParamsDict, IFindingsProvider provider)
        {
            // Runs LoadCardio through the delegate's BeginInvoke, so this call returns at once,
            // and failures can only surface through LoadCardio's own catch.
            new LoadCardioDelegate(CardioProviders.LoadCardio).BeginInvoke(source, studyParamsDict, provider, null, null);
        }

        private static void LoadCardio(DataSource source, Dictionary<string, string> studyParamsDict, IFindingsProvider provider)
        {
            // Returns silently when the dictionary has no STUDYUID or the study cannot be read.
            // These two checks run before the try block.
            if (!studyParamsDict.ContainsKey("STUDYUID"))
                return;
            StudyInfo studyInfo = source.PatientData.ReadStudy(studyParamsDict["STUDYUID"]);
            if (studyInfo == null)
                return;
            try
            {
                // Only the first series whose type is StructuredReport is used. Without one, no
                // FILEPATH is added, but the provider is still launched.
                SeriesStudyInfo seriesStudyInfo = source.PatientData.ReadSeriesForStudy(studyInfo.StudyUID).FirstOrDefault((SeriesStudyInfo series) => series.Type == (byte)Meltavex.Libraries.Dicom.DicomDataset.DatasetType.StructuredReport);
                if (seriesStudyInfo != null)
                {
                    List<DatasetsSeriesInfo> list = source.PatientData.ReadDatasets(seriesStudyInfo.SeriesUID);
                    int num = 0;
                    if (list != null && list.Count > 0)
                    {
                        foreach (DatasetsSeriesInfo current in list)
                        {
                            // Every dataset is retrieved into the local cache, but num keeps only
                            // the last dataset's instance number, so only that file's path is
                            // passed on.
                            num = current.InstanceNumber;
                            source.PatientData.RetrieveDicomFile(new DicomDatasetIdentifier
                            {
                                PatientGroup = studyInfo.PatientGroup,
                                PatientID = studyInfo.PatientID,
                                StudyUID = studyInfo.StudyUID,
                                SeriesModality = seriesStudyInfo.Modality,
                                SeriesUID = seriesStudyInfo.SeriesUID,
                                ImageNum = current.InstanceNumber,
                                InstanceUID = current.InstanceUID
                            }, current.Version);
                        }
                        // Rebuilds the cache path of the last retrieved dataset from the same
                        // patient group, patient, study, modality, series and instance number used
                        // to retrieve it.
                        string fileName = Path.Combine(Meltavex.Libraries.DicomFileSystem.Instance.CreateCacheFolderName(studyInfo.PatientGroup, studyInfo.PatientID, studyInfo.StudyUID), Meltavex.Libraries.DicomFileSystem.Instance.CreateFileName(seriesStudyInfo.Modality, seriesStudyInfo.SeriesUID, num));
                        // Dictionary.Add throws if the caller already supplied FILEPATH or
                        // Username, and that exception lands in the catch below.
                        studyParamsDict.Add("FILEPATH", fileName);
                    }
                }
                studyParamsDict.Add("Username", App.Instance.DataSources.PrimaryArchive.UserName);
                CardioProviders.Current.Launch(studyParamsDict, provider);
            }
            catch (Exception ex)
            {
                App.Instance.ShowError(source, Strings.R_CardioProviders0003, new PatientContext
                {
                    PatientGroup = studyParamsDict[Strings.R_CardioProviders0004],
                    PatientID = studyParamsDict[Strings.R_CardioProviders0005]
                }, ex);
            }
        }
        /// <summary>
        /// Adapts viewer study events to the current provider. Each handler does its work through a
        /// delegate's BeginInvoke, so the raising thread does not wait on the provider.
        /// </summary>
        public class CardioProviderNotifier : IActiveStudyNotification
        {
            /// <summary>
            /// Opening a study sends nothing to the provider.
            /// </summary>
            public void OnStudyOpened(object sender, EventArgs e)
            {
            }

            public void OnActiveStudyChanged(object sender, EventArgs e)
            {
                // A sender that is not a StudyDocumentViewModel becomes null, and the null check
                // in the delegate then makes the call a no-op.
                StudyDocumentViewModel studyViewModel = sender as StudyDocumentViewModel;
                CardioProviders.CardioProviderNotifier.StudyChangeNotifier studyChangeNotifier = delegate (StudyDocumentViewModel doc)
                {
                    try
                    {
                        // Skips the notice when the provider says this study instance UID is
                        // already its last active study, so repeated activations of the same study
                        // are not re-sent.
                        if (CardioProviders.Current != null && doc != null && !CardioProviders.Current.MatchesLastActiveStudy(doc.Model.InstanceUID))
                        {
                            CardioProviders.Current.NotifyActiveStudyChanged(DicomViewer.DicomViewer.CreateStudyParameterDict(doc, false));
                        }
                    }
                    catch (Exception exception)
                    {
                        Default.Warning("Failed to notify 3rd Party Cardio tool that active study changed.", exception);
                    }
                };
                studyChangeNotifier.BeginInvoke(studyViewModel, null, null);
            }

            public void OnStudyClosed(object sender, EventArgs e)
            {
                StudyDocumentViewModel studyViewModel = sender as StudyDocumentViewModel;
                CardioProviders.CardioProviderNotifier.StudyChangeNotifier studyChangeNotifier = delegate (StudyDocumentViewModel doc)
                {
                    try
                    {
                        // Unlike the active-study check, this one also guards doc.Model. It
                        // notifies only when the closing study is the one the provider matches as
                        // its cardio study.
                        if (CardioProviders.Current != null && doc != null && doc.Model != null && CardioProviders.Current.MatchesCardioStudy(doc.Model.InstanceUID))
                        {
                            CardioProviders.Current.NotifyCloseStudy(DicomViewer.DicomViewer.CreateStudyParameterDict(doc, false));
                        }
                    }
                    catch (Exception exception)
                    {
                        Default.Warning("Failed to notify 3rd Party Cardio tool that study closed.", exception);
                    }
                };
                studyChangeNotifier.BeginInvoke(studyViewModel, null, null);
            }
            private delegate void StudyChangeNotifier(StudyDocumentViewModel doc);
        }
        private delegate void LoadCardioDelegate(DataSource source, Dictionary<string, string> studyParamsDict, IFindingsProvider provider);

        /// <summary>
        /// Null until Initialize produces a provider, and it stays null when no provider is
        /// configured.
        /// </summary>
        private static ICardioProvider _provider = null;

        private static Dictionary<string, ControlItem> _aliases = new Dictionary<string, ControlItem>();

        private static CardioProviders.CardioProviderNotifier _cardioProviderNotifier = new CardioProviders.CardioProviderNotifier();
    }
}
