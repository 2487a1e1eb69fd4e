/*
 * Backs a window that compares a current fMRI result with a history image. Its slider is bound to
 * the T-value properties, and each new threshold becomes a normalized mask. That mask is written
 * into both images' textures and into every colour bar, and then both scenes are told to redraw.
 * The image models, colour bars, scenes and container are public fields that this class never
 * assigns, so whoever creates it must set them first. It also builds a command that opens an
 * activation atlas view, whose providers live in the current-result scene's named resources and
 * hold copies of the activation data from the original scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    internal class ComparisonOptionsViewModel : ViewModelBase
    {
         #region Private variables
        /// <summary>
        /// Threshold range and current value in T units. _tValueReset holds the value that
        /// ResetThreshold returns to, and it stays 0 until InitSliderRange accepts a threshold.
        /// </summary>
        private double _tValueMin;
        private double _tValueMax;
        private double _tValueCur;
        private double _tValueReset;

        /// <summary>
        /// If either image is unset, ApplyNewThreshold stops at that point inside its try, and
        /// nothing after it runs, including the redraw.
        /// </summary>
        public Image3DModel CurrentResultIM;
        public Image3DModel HistoryIM;
        public List<ColorBar> ColorBars;

        /// <summary>
        /// Scene_CurrentResult receives the atlas providers and, together with Scene_History, the
        /// atlas model; Scene_Original is only read, as the source of the activation maps to copy.
        /// </summary>
        public SceneModel Scene_CurrentResult;
        public SceneModel Scene_History;
        public SceneModel Scene_Original;
        public IDrawingContainer DrawingContainer;
        #endregion
        #region Public properties

        /// <summary>
        /// Each setter also raises the change for its _SliderConverted twin, so an integer slider
        /// binding follows the double value.
        /// </summary>
        public double TValueMin
        {
            get { return _tValueMin; }
            set { _tValueMin = value; OnPropertyChanged("TValueMin"); OnPropertyChanged("TValueMin_SliderConverted"); }
        }
        public double TValueMax
        {
            get { return _tValueMax; }
            set { _tValueMax = value; OnPropertyChanged("TValueMax"); OnPropertyChanged("TValueMax_SliderConverted"); }
        }
        public double TValueCur
        {
            get { return _tValueCur; }
            set { _tValueCur = value; OnPropertyChanged("TValueCur"); OnPropertyChanged("TValueCur_SliderConverted"); }
        }
        /// <summary>
        /// The slider works in tenths: the getter multiplies by 10 and truncates toward zero, so
        /// 7.25 reads as 72, and the setter divides back, so 72 becomes 7.2. Precision finer than a
        /// tenth is lost on a round trip.
        /// </summary>
        public int TValueCur_SliderConverted
        {
            get { return (int)(TValueCur * 10); }
            set { TValueCur = value / 10.0; }
        }
        /// <summary>
        /// The private setter does nothing, so this value only changes through TValueMin, whose
        /// setter raises the notification for it.
        /// </summary>
        public int TValueMin_SliderConverted
        {
            get { return (int)(TValueMin * 10); }
            private set { }
        }
        public int TValueMax_SliderConverted
        {
            get { return (int)(TValueMax * 10); }
            private set { }
        }
        public int SliderTickFrequency { get; private set; }
        #endregion

        /// <summary>
        /// The range starts at 0 to 15 with 4.6 selected until InitSliderRange supplies real
        /// statistics; these assignments leave the reset value at 0.
        /// </summary>
        public ComparisonOptionsViewModel()
        {
            // default values
            TValueMin = 0.0;
            TValueMax = 15.0;
            TValueCur = 4.6;
        }

        /// <summary>
        /// Make sure the thrshVal value is within the range of [min, max]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="thrshVal"></param>
        public void InitSliderRange(double min, double max, double thrshVal)
        {
            // A threshold outside [min, max] is ignored without error: range, current value, reset
            // value and tick frequency keep their old values. For example, min 0, max 10 and
            // threshold 12 changes nothing.
            if (thrshVal >= min && thrshVal <= max)
            {
                TValueMin = min;
                TValueMax = max;
                TValueCur = thrshVal;

                // save the default value
                _tValueReset = thrshVal;

                SliderTickFrequency = 10;
            }
        }

        public void ResetThreshold()
        {
            TValueCur = _tValueReset;
        }

        /// <summary>
        /// Maps a T value to the texture scale as (threshold × Slope + Intercept) / 65535. With
        /// Slope 100, Intercept 0 and threshold 4.6, the mask is 460 / 65535 ≈ 0.00702. Both
        /// textures' padding maximum and each colour bar get this mask, the bars also keep the raw
        /// threshold, and the redraw fires only after all of them are updated.
        /// </summary>
        public void ApplyNewThreshold(double newThreshold)
        {
            // Any exception ends the method quietly, so a failure partway keeps the writes made
            // before it and skips the redraw.
            try
            {
                // apply texture mask
                float mask = (float)((newThreshold * FmriHelper.DefaultInstance.FmriResult.Slope + FmriHelper.DefaultInstance.FmriResult.Intercept) / 65535);
                CurrentResultIM.Texture.PixelRegion.PixelInfo.PixelPaddingMax = PixelValue.FromFloat(mask);
                HistoryIM.Texture.PixelRegion.PixelInfo.PixelPaddingMax = PixelValue.FromFloat(mask);

                // update ColorBar
                if (ColorBars != null)
                {
                    foreach (ColorBar colorBar in ColorBars)
                    {
                        colorBar.PixelPaddingValue = mask;
                        colorBar.ThresholdValue = (float)newThreshold;
                    }
                }

                // update visualization
                Scene_CurrentResult.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image, null);
                Scene_History.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads range and threshold from the shared fMRI result; if that threshold lies outside
        /// the result's own min and max, nothing changes.
        /// </summary>
        public void InitSliderRange()
        {
            double max = FmriHelper.DefaultInstance.FmriResult.Max;
            double min = FmriHelper.DefaultInstance.FmriResult.Min;
            double thres = FmriHelper.DefaultInstance.FmriResult.ThresholdStats;
            InitSliderRange(min, max, thres);
        }

        public IMeltavexCommand CreateDisplayStatisticsCommand()
        {
            // The command's id is fMriActivation. The delegate runs only when the command
            // executes, and it uses the container it is handed rather than the DrawingContainer
            // field.
            return new DrawingContainerCommand("fMriActivation", Strings.MenuItemDebugging, Strings.FMRIActivation) { Execute = drawingContainer =>
            {
                // Create the activation atlas.
                var activationAtlasModel = CreateActivationAtlasDrawingModel(Scene_CurrentResult);
                // A null model means provider setup or copying failed; the command then returns
                // without opening a view.
                if (null == activationAtlasModel)
                    return;
                // The same model instance is added to both scenes' children.
                Scene_History.Children.Add(activationAtlasModel);
                Scene_CurrentResult.Children.Add(activationAtlasModel);

                var view = new ActivationAtlasView { DataContext = activationAtlasModel };

                // Initialize runs before the view is shown, and the model is disposed when the
                // view closes.
                activationAtlasModel.Initialize();
                view.Closed += (o, e) => { activationAtlasModel.Dispose(); };
                drawingContainer.TrackDialog(view);
                view.Show();
            }
            };
        }

        /// <summary>
        /// Reuses the providers stored in the scene's named resources; when reading or casting an
        /// entry throws, a new provider is created and stored under that key. The test provider is
        /// built from the other two only when it has to be created. Each call then gives both
        /// providers new MNI atlases, loads the tests, runs the transforms, and replaces their
        /// activation and statistic maps with copies from Scene_Original. Any exception in that
        /// phase returns null, including a provider missing from Scene_Original, where the as-cast
        /// yields null.
        /// </summary>
        private ActivationAtlasDrawingModel CreateActivationAtlasDrawingModel(SceneModel scene)
        {
            ActivationProvider fMriActivationProvider = null;
            ActivationStatisticProvider fMriStatisticProvider = null;
            fMriTestProvider fMriTestProvider = null;

            try
            {
                fMriActivationProvider = (ActivationProvider)scene.NamedResources["fMriActivationProvider"];
            }
            catch
            {
                fMriActivationProvider = new ActivationProvider();
                scene.NamedResources["fMriActivationProvider"] = fMriActivationProvider;
            }
            try
            {
                fMriStatisticProvider = (ActivationStatisticProvider)scene.NamedResources["fMriStatisticProvider"];
            }
            catch
            {
                fMriStatisticProvider = new ActivationStatisticProvider();
                scene.NamedResources["fMriStatisticProvider"] = fMriStatisticProvider;
            }
            try
            {
                fMriTestProvider = (fMriTestProvider)scene.NamedResources["fMriTestProvider"];
            }
            catch
            {
                fMriTestProvider = new fMriTestProvider(fMriStatisticProvider, fMriActivationProvider);
                scene.NamedResources["fMriTestProvider"] = fMriTestProvider;
            }

            try
            {
                // Each provider gets its own atlas instance, and both are initialized before the
                // tests load and the transforms run.
                fMriActivationProvider.Atlas = new ActivationAtlasMNI();
                fMriActivationProvider.Atlas.Initialize();
                fMriStatisticProvider.Atlas = new ActivationAtlasMNI();
                fMriStatisticProvider.Atlas.Initialize();

                fMriTestProvider.LoadTests();

                fMriStatisticProvider.TransformAtlas(null);
                fMriActivationProvider.TransformAtlas(null);

                // CLONE the two structures to avoid sharing. Otherwise the atlas in the other workflow
                // gets tampered with during its 2nd level analysis.
                IDictionary<string, IList<TestActivation>> testActivations = (Scene_Original.NamedResources["fMriActivationProvider"] as ActivationProvider).TestActivations;
                IDictionary<string, IList<TestActivation>> newTestActivations = CloneTestActivationMap(testActivations);
                fMriActivationProvider.TestActivations = newTestActivations;
                IDictionary<string, IList<TestActivationStatistic>> activationStatistics = (Scene_Original.NamedResources["fMriStatisticProvider"] as ActivationStatisticProvider).TestStatistics;
                IDictionary<string, IList<TestActivationStatistic>> newActivationStatistics = CloneTestActivationMap(activationStatistics);
                fMriStatisticProvider.TestStatistics = newActivationStatistics;
            }
            catch (Exception)
            {
                return null;
            }
            return new ActivationAtlasDrawingModel(fMriTestProvider);
        }

        /// <summary>
        /// Builds a new dictionary with a new list per key, rebuilding each statistic around a new
        /// VoiMap. That VoiMap takes the source's name and Points, and its TransformedPoints are
        /// set to those Points rather than to the source's transformed points. Average activation
        /// and standard deviation carry over. An empty map yields an empty map; a null map or list
        /// throws, which the caller turns into a null model.
        /// </summary>
        private IDictionary<string, IList<TestActivationStatistic>> 
            CloneTestActivationMap(IDictionary<string, IList<TestActivationStatistic>> activationStatistics)
        {
            IDictionary<string, IList<TestActivationStatistic>> newTestActivationStatistics = new Dictionary<string, IList<TestActivationStatistic>>();
            foreach (string key in activationStatistics.Keys)
            {
                List<TestActivationStatistic> newActivationStatisitcs = new List<TestActivationStatistic>();
                foreach (TestActivationStatistic testActivation in activationStatistics[key])
                {
                    VoiMap voiMap = testActivation.Structure;
                    VoiMap newVoiMap = new VoiMap(voiMap.Name, voiMap.Points);
                    newVoiMap.TransformedPoints = newVoiMap.Points;
                    var newTestActivation = new TestActivationStatistic(newVoiMap, testActivation.AverageActivation, testActivation.ActivationStandardDeviation);
                    newActivationStatisitcs.Add(newTestActivation);
                }
                if (!(newTestActivationStatistics.Keys.Contains(key)))
                {
                    newTestActivationStatistics.Add(key, newActivationStatisitcs);
                }
            }
            return newTestActivationStatistics;
        }

        /// <summary>
        /// Copies the same way as the statistics overload, carrying over ActivationValue instead of
        /// the averages.
        /// </summary>
        private IDictionary<string, IList<TestActivation>> CloneTestActivationMap(IDictionary<string, IList<TestActivation>> testActivations)
        {
            IDictionary<string, IList<TestActivation>> newTestActivations = new Dictionary<string, IList<TestActivation>>();
            foreach(string key in testActivations.Keys)
            {
                List<TestActivation> newActivations = new List<TestActivation>();
                foreach(TestActivation testActivation in testActivations[key])
                {
                    VoiMap voiMap = testActivation.Structure;
                    VoiMap newVoiMap = new VoiMap(voiMap.Name, voiMap.Points);
                    newVoiMap.TransformedPoints = newVoiMap.Points;
                    TestActivation newTestActivation = new TestActivation(newVoiMap, testActivation.ActivationValue);
                    newActivations.Add(newTestActivation);
                }
                if (!(newTestActivations.Keys.Contains(key)))
                {
                    newTestActivations.Add(key, newActivations);
                }
            }
            return newTestActivations;
        }
    }
}
