/*
 * Builds a fixed, in-code catalogue of six fMRI tests. Each test pairs a name and description with
 * a priority-ordered list of functional groups and a list of (group, region name) pairs. The two
 * providers given to the constructor are stored and passed to every test, so all tests share one
 * activation source and one statistic source. Callers construct the provider, call LoadTests to
 * initialize both providers and fill the list, and then read Tests. fMriTestViewModel later finds
 * the first region whose name equals an activation's structure name, and then the FunctionalGroups
 * entry for that region's group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
  /// <summary>
  /// This is currently a hard coded model used to create a mock visual activation.
  /// </summary>
  internal class fMriTestProvider : IfMriTestProvider
  {
    /// <summary>
    /// The underlying list for all tests.
    /// </summary>
    private IList<fMriTest> _tests;

    /// <summary>
    /// The activation provider used for all tests.
    /// </summary>
    private IActivationProvider _activationProvider;

    /// <summary>
    /// The data provider used for all activation statistics.
    /// </summary>
    private IActivationStatisticProvider _statisticsProvider;

    /// <summary>
    /// Takes both providers as required dependencies. It only stores them and calls neither one, so
    /// Tests stays empty until LoadTests runs.
    /// </summary>
    public fMriTestProvider(IActivationStatisticProvider statisticProvider,
                            IActivationProvider activationProvider)
    {
      // Both arguments are checked before either field is assigned. A null in either position
      // throws ArgumentNullException naming that parameter, and the object is never handed back.
      if (statisticProvider == null)
      {
        throw new ArgumentNullException("statisticProvider");
      }

      if (activationProvider == null)
      {
        throw new ArgumentNullException("activationProvider");
      }

      // These two references are the only dependency state. Every Create method passes them into
      // its fMriTest, so all six tests share the same provider instances.
      _statisticsProvider = statisticProvider;
      _activationProvider = activationProvider;
    }

    /// <summary>
    /// The series of tests associated with this model.
    /// </summary>
    public IEnumerable<fMriTest> Tests
    {
      get
      {
        // Returns the live backing list rather than a copy. Before LoadTests it yields nothing,
        // and enumerating it while LoadTests is still adding makes List<T> throw
        // InvalidOperationException.
        return InternalTests;
      }
    }

    private IList<fMriTest> InternalTests
    {
      get
      {
        // The list is created on first access, so neither Tests nor LoadTests ever sees a null
        // collection.
        if (_tests == null)
        {
          _tests = new List<fMriTest>();
        }

        return _tests;
      }
    }

    /// <summary>
    /// Initializes both providers, then appends the six tests in a fixed order, and that order
    /// becomes the order of Tests. Each call initializes the providers again and appends six more
    /// tests. A second call therefore leaves twelve entries, with every name appearing twice.
    /// </summary>
    public void LoadTests()
    {
      // The activation provider is initialized first, then the statistic provider. If either
      // Initialize throws, no test is added, because every Add comes after these calls.
      _activationProvider.Initialize();
      _statisticsProvider.Initialize();

      // Manually loading the tests isn't ideal, but the existing infrastructure requires too much work for the hours allocated.
      InternalTests.Add(CreateMatrixReasoningTest());
      // The order of these Add calls matters to fMriViewModel. It picks the test name with the
      // smallest Levenshtein distance to the series description, using a strict less-than, so on a
      // tie the earlier test wins. If no test is picked, it falls back to the first test, Matrix
      // Reasoning.
      InternalTests.Add(CreateTrailMakingTest());
      InternalTests.Add(CreatePictureNamingTest());
      InternalTests.Add(CreateFaceMemoryTest());
      InternalTests.Add(CreateVerbalMemoryTest());
      InternalTests.Add(CreateVerbalFluencyTest());
    }

    /// <summary>
    /// Six functional groups with priorities 1 to 6, and nine region pairs. Only the first four
    /// groups have regions. Because groups are assigned only through the region lookup, Subcortical
    /// sensory processing and Motor control never end up on an activation.
    /// </summary>
    private fMriTest CreateMatrixReasoningTest()
    {
      // FunctionalGroups and Regions are filled with collection initializers that have no new. C#
      // turns these into Add calls on the collections returned by fMriTest's getters, so those
      // collections must already exist. The first string is the name fMriViewModel compares
      // against the series description.
      return new fMriTest("Matrix Reasoning",
                          "Description of Matrix Reasoning",
                          _activationProvider,
                          _statisticsProvider)
      {
        FunctionalGroups =
                 {
                   new fMriFunctionalGroup
                   { Priority = 1, Group = FunctionalGroup.ExecutiveFunctioning, Name = "Executive Functioning", Description = "Planning, reasoning, decision making, cognitive flexibility" },
                   new fMriFunctionalGroup
                   { Priority = 2, Group = FunctionalGroup.AttentionImpulseControl, Name = "Attention/Impulse control", Description = "Cognitive effort, attention focus, impulse control, inhibitory control" },
                   new fMriFunctionalGroup
                   { Priority = 3, Group = FunctionalGroup.SpatialProcessing, Name = "Spatial processing", Description = "Visual-spatial relations, mental imagery, mental object manipulation" },
                   new fMriFunctionalGroup
                   { Priority = 4, Group = FunctionalGroup.VisualProcessing, Name = "Visual processing", Description = "Visual feature processing and complex object recognition" },
                   new fMriFunctionalGroup
                   { Priority = 5, Group = FunctionalGroup.SubcorticalSensoryProcessing, Name = "Subcortical sensory processing", Description = "Rudimentary cognitive and motor operations" },
                   new fMriFunctionalGroup
                   { Priority = 6, Group = FunctionalGroup.MotorControl, Name = "Motor control", Description = "Hand/finger control for manual responses" }

                 },
        Regions =
                 {
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Superior Frontal Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Middle Frontal Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Frontal Pole"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Inferior Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.AttentionImpulseControl, "Medial Frontal Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.AttentionImpulseControl, "Insula"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.SpatialProcessing, "Superior Parietal Lobule"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.VisualProcessing, "Fusiform Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.VisualProcessing, "Visual Association Cortex")
                 }
      };
    }

    /// <summary>
    /// Uses the same six-level layout as Matrix Reasoning, but the last two groups are Visual
    /// search abilities and Motor response, and neither has a region pair. Its six regions are
    /// Matrix Reasoning's nine without Frontal Pole, Inferior Frontal Gyrus and Insula.
    /// </summary>
    private fMriTest CreateTrailMakingTest()
    {
      // Medial Frontal Gyrus is placed under AttentionImpulseControl here. An activation for that
      // structure therefore gets priority 2 and sorts ahead of Fusiform Gyrus and Visual
      // Association Cortex, which get priority 4.
      return new fMriTest("Trail Making",
                          "Description of trail making test",
                          _activationProvider,
                          _statisticsProvider)
             {
               FunctionalGroups =
                 {
                   new fMriFunctionalGroup
                   { Priority = 1, Group = FunctionalGroup.ExecutiveFunctioning, Name = "Executive functioning", Description = "Planning, reasoning, decision making, cognitive flexibility" },
                   new fMriFunctionalGroup
                   { Priority = 2, Group = FunctionalGroup.AttentionImpulseControl, Name = "Attention/Impulse control", Description = "Cognitive effort, attention focus, impulse control, inhibitory control" },
                   new fMriFunctionalGroup
                   { Priority = 3, Group = FunctionalGroup.SpatialProcessing, Name = "Spatial processing", Description = "Visual-spatial relations, mental imagery, mental object manipulation" },
                   new fMriFunctionalGroup
                   { Priority = 4, Group = FunctionalGroup.VisualProcessing, Name = "Visual processing", Description = "Visual feature processing and complex object recognition" },
                   new fMriFunctionalGroup
                   { Priority = 5, Group = FunctionalGroup.VisualSearchAbilities, Name = "Visual search abilities", Description = "Control of eye movements for visual search" },
                   new fMriFunctionalGroup
                   { Priority = 6, Group = FunctionalGroup.MotorResponse, Name = "Motor response", Description = "Hand/finger control for manual responses" }

                 },
               Regions =
                 {
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Superior Frontal Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Middle Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.AttentionImpulseControl, "Medial Frontal Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.SpatialProcessing, "Superior Parietal Lobule"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.VisualProcessing, "Fusiform Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.VisualProcessing, "Visual Association Cortex")
                 }
             };
    }

    /// <summary>
    /// Four groups with priorities 1 to 4, and each group has at least one region. Fusiform Gyrus
    /// maps to PrimaryVisualProcessing here, at priority 1, while the two reasoning tests map it to
    /// VisualProcessing at priority 4. The same structure therefore sorts differently depending on
    /// the selected test.
    /// </summary>
    private fMriTest CreatePictureNamingTest()
    {
      // Premotor and Inferior Frontal Gyrus both map to LeftFrontalLanguageAreas. Both activations
      // receive priority 4 and the group name Left frontal language areas.
      return new fMriTest("Picture Naming",
                          "Description of Picture Naming test",
                          _activationProvider,
                          _statisticsProvider)
             {
               FunctionalGroups =
                 {
                   new fMriFunctionalGroup
                   { Priority = 1, Group = FunctionalGroup.PrimaryVisualProcessing, Name = "Primary visual processing", Description = "Basic visual feature processing" },
                   new fMriFunctionalGroup
                   { Priority = 2, Group = FunctionalGroup.ComplexObjectRecognition, Name = "Complex object recognition", Description = "Processing complex shapes, forms and objects" },
                   new fMriFunctionalGroup
                   { Priority = 3, Group = FunctionalGroup.AttentionControl, Name = "Attention control", Description = "Cognitive effort, attention focus, performance monitoring, inhibitory control" },
                   new fMriFunctionalGroup
                   { Priority = 4, Group = FunctionalGroup.LeftFrontalLanguageAreas, Name = "Left frontal language areas", Description = "Only elevated activation is abnormal for this region" }
                 },
               Regions =
                 {
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.PrimaryVisualProcessing, "Fusiform Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.PrimaryVisualProcessing, "Primary Visual Cortex"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ComplexObjectRecognition, "Visual Association Cortex"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.AttentionControl, "Medial Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LeftFrontalLanguageAreas, "Premotor"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LeftFrontalLanguageAreas, "Inferior Frontal Gyrus")
                 }
             };
    }

    /// <summary>
    /// Five groups, each backed by one or two regions. Hippocampus appears only in this test, under
    /// MemoryEncoding at priority 1.
    /// </summary>
    private fMriTest CreateFaceMemoryTest()
    {
      // Fusiform Gyrus and Primary Visual Cortex both map to PrimaryVisualProcessing at priority
      // 4. Visual Association Cortex maps to ComplexObjectRecognition at priority 5, so it sorts
      // after them.
      return new fMriTest("Face Memory",
                          "Description of Face Memory test",
                          _activationProvider,
                          _statisticsProvider)
             {
               FunctionalGroups =
                 {
                   new fMriFunctionalGroup { Priority = 1, Group = FunctionalGroup.MemoryEncoding, Name = "Memory encoding", Description = "Primary mechanism for encoding information into long term memory" },
                   new fMriFunctionalGroup { Priority = 2, Group = FunctionalGroup.ExecutiveFunctioning, Name = "Executive functioning", Description = "Executive functions supporting strategic memory encoding" },
                   new fMriFunctionalGroup { Priority = 3, Group = FunctionalGroup.AttentionControl, Name = "Attention control", Description = "Cognitive effort, attention focus, performance monitoring, inhibitory control" },
                   new fMriFunctionalGroup { Priority = 4, Group = FunctionalGroup.PrimaryVisualProcessing, Name = "Primary visual processing", Description = "Basic visual feature processing" },
                   new fMriFunctionalGroup { Priority = 5, Group = FunctionalGroup.ComplexObjectRecognition, Name = "Complex object recognition", Description = "Processing complex shapes, forms and objects" }
                 },
               Regions =
                 {
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.MemoryEncoding, "Hippocampus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Middle Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.AttentionControl, "Medial Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.PrimaryVisualProcessing, "Fusiform Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.PrimaryVisualProcessing, "Primary Visual Cortex"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ComplexObjectRecognition, "Visual Association Cortex")
                 }
             };
    }

    /// <summary>
    /// Nine region pairs for five groups. Inferior Frontal Gyrus is listed twice, first under
    /// LanguageAndSpeechMotorSystems and later under WorkingMemory. fMriTestViewModel takes the
    /// first matching region, so the winner depends on how Regions enumerates. With insertion
    /// order, such an activation gets priority 1 and the name Language and speech motor systems.
    /// </summary>
    private fMriTest CreateVerbalMemoryTest()
    {
      // C# allows the trailing comma after the last Regions entry, and it adds no element.
      return new fMriTest("Verbal Memory",
                          "Description of Verbal Memory test",
                          _activationProvider,
                          _statisticsProvider)
             {

               FunctionalGroups =
                 {
                   new fMriFunctionalGroup
                   { Priority = 1, Group = FunctionalGroup.LanguageAndSpeechMotorSystems, Name = "Language and speech motor systems", Description = "Verbal memory rehearsal, internal speech articulation" },
                   new fMriFunctionalGroup
                   { Priority = 2, Group = FunctionalGroup.ExecutiveFunctioning, Name = "Executive functioning", Description = "Executive functions supporting strategic verbal rehearsal" },
                   new fMriFunctionalGroup
                   { Priority = 3, Group = FunctionalGroup.AttentionControl, Name = "Attention control", Description = "Cognitive effort, attention focus, performance monitoring, inhibitory control" },
                   new fMriFunctionalGroup
                   { Priority = 4, Group = FunctionalGroup.WorkingMemory, Name = "Working memory", Description = "Working memory supporting short term verbal retention" },
                   new fMriFunctionalGroup
                   { Priority = 5, Group = FunctionalGroup.WordRetrieval, Name = "Word retrieval", Description = "Transferring words from long term memory into short term memory" }

                 },
               Regions =
                 {
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LanguageAndSpeechMotorSystems, "Precentral Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LanguageAndSpeechMotorSystems, "Premotor"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LanguageAndSpeechMotorSystems, "Inferior Frontal Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LanguageAndSpeechMotorSystems, "Operculum"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Superior Frontal Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveFunctioning, "Middle Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.AttentionControl, "Medial Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.WorkingMemory, "Inferior Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.WordRetrieval, "Superior Temporal Gyrus"),
                 }
             };
    }

    /// <summary>
    /// Four groups and six regions. This is the only test that uses ExecutiveAttention, and here it
    /// takes Medial Frontal Gyrus, which every other test places under an attention-control group.
    /// </summary>
    private fMriTest CreateVerbalFluencyTest()
    {
      // Inferior Parietal Lobule and Superior Temporal Gyrus both map to WordRetrieval at priority
      // 4. They therefore sort after the other grouped activations of this test.
      return new fMriTest("Verbal Fluency",
                          "Description of Verbal Fluency test",
                          _activationProvider,
                          _statisticsProvider)
             {

               FunctionalGroups =
                 {
                   new fMriFunctionalGroup
                   { Priority = 1, Group = FunctionalGroup.LanguageAndSpeechMotorSystems, Name = "Language and speech motor systems", Description = "Internal speech articulation" },
                   new fMriFunctionalGroup
                   { Priority = 2, Group = FunctionalGroup.WorkingMemory, Name = "Working memory", Description = "Working memory supporting verbal retrieval" },
                   new fMriFunctionalGroup
                   { Priority = 3, Group = FunctionalGroup.ExecutiveAttention, Name = "Executive attention", Description = "Cognitive effort/flexibility, attention focus, performance monitoring" },
                   new fMriFunctionalGroup
                   { Priority = 4, Group = FunctionalGroup.WordRetrieval, Name = "Word retrieval", Description = "Retrieving words from long term memory" }
                   
                 },
               Regions =
                 {
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LanguageAndSpeechMotorSystems, "Precentral Gyrus"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.LanguageAndSpeechMotorSystems, "Operculum"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.WorkingMemory, "Inferior Frontal Gyrus"),

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.ExecutiveAttention, "Medial Frontal Gyrus"),                  

                   new Tuple<FunctionalGroup, string>(FunctionalGroup.WordRetrieval, "Inferior Parietal Lobule"),
                   new Tuple<FunctionalGroup, string>(FunctionalGroup.WordRetrieval, "Superior Temporal Gyrus")
                 }
             };
    }
  }
}
