namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// Text sizes of the dictation dialogs; AppSettings.TextSize falls back to Normal, the audio
	/// forms' own default.
	/// </summary>
	public enum DialogTextSize
	{
		Normal = 3
	}
}
