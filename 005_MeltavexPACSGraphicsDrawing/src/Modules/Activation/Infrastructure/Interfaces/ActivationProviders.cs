/*
 * Declares internal contracts for activation data. Two provider interfaces initialize, expose an
 * atlas, return activations or statistics for a named test, and generate statistics from a value
 * array through a toMNI matrix over a pixel region while reporting progress. They also transform
 * their atlas with a coordinate transformer. A third interface exposes and loads the available
 * tests.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces
{
	internal interface IActivationProvider
	{
		void Initialize();
		ActivationAtlas Atlas { get; }
		IEnumerable<TestActivation> GetActivations( string testName );
		void GenerateStats( string testName, Matrix toMNI, double[] stats, PixelRegion region, IProgressTracker progressTracker );
		void TransformAtlas( ICoordinateTransformer transformer );
	}

	internal interface IActivationStatisticProvider
	{
		void Initialize();
		ActivationAtlas Atlas { get; }
		IEnumerable<TestActivationStatistic> GetActivationStatistics( string testName );
		void GenerateStats( string testName, Matrix toMNI, double[] history, PixelRegion region, IProgressTracker progressTracker );
		void TransformAtlas( ICoordinateTransformer transformer );
	}

	internal interface IfMriTestProvider
	{
		IEnumerable<fMriTest> Tests { get; }
		void LoadTests();
	}
}
