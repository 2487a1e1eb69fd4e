namespace Meltavex.Common.ComponentModel
{
	/// <summary>
	/// How important a message that a model asks to have logged is, from least to most.
	/// </summary>
	public enum LogLevel
	{
		Verbose,
		Debug,
		Info,
		Warning,
		Error
	}
}
