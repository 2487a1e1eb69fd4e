/*
 * Lists seventeen functional groups as an internal enum; members take default values 0 through 16
 * in listed order, so reordering changes each member's numeric value.
 */
namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
	internal enum FunctionalGroup
	{
		AttentionControl,
		AttentionImpulseControl,
		ComplexObjectRecognition,
		ExecutiveAttention,
		ExecutiveFunctioning,
		LanguageAndSpeechMotorSystems,
		LeftFrontalLanguageAreas,
		MemoryEncoding,
		MotorControl,
		MotorResponse,
		PrimaryVisualProcessing,
		SpatialProcessing,
		SubcorticalSensoryProcessing,
		VisualProcessing,
		VisualSearchAbilities,
		WordRetrieval,
		WorkingMemory
	}
}
