// ReSharper disable once CheckNamespace
namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// Steps a value up or down and reports it as a percent, each from the current value passed in.
	/// </summary>
	interface IRangeAttribute
	{
		double GoUp( double current );
		double GoDown( double current );
		double GetPercent( double current );
	}
}
