using Meltavex.Console.Data;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// Holds Dictation Launcher Prefernces.
	/// </summary>
	public class Preferences
	{
		/// <summary>
		/// The three window preferences are independent, and no setter checks or changes the
		/// others.
		/// </summary>
		private Window startupWindow;
		private Window voiceRecWindow;
		private Window basicDictationWindow;

		/// <summary>
		/// Contructs Prefernces class.
		/// </summary>
		public Preferences()
		{
		}

		/// <summary>
		/// Constructs Preferences.
		/// </summary>
		/// <param name="startupWindowState">Startup window state.</param>
		/// <param name="voiceRecWindowState">Voice Rec window state.</param>
		/// <param name="basicDictationWindowState">Basic Dictation window state.</param>
		public Preferences(Window startupWindowState, Window voiceRecWindowState, Window basicDictationWindowState)
		{
			// The arguments are stored exactly as given, with no checks.
			startupWindow = startupWindowState;
			voiceRecWindow = voiceRecWindowState;
			basicDictationWindow = basicDictationWindowState;
		}

		/// <summary>
		/// Startup window.
		/// </summary>
		public Window StartupWindow 
		{
			get { return startupWindow; }
			set { startupWindow = value; }
		}

		/// <summary>
		/// Voice Rec Window
		/// </summary>
		public Window VoiceRecWindow
		{
			get { return voiceRecWindow; }
			set { voiceRecWindow = value; }
		}

		/// <summary>
		/// Basic Dictation Window.
		/// </summary>
		public Window BasicDictationWindow
		{
			get { return basicDictationWindow; }
			set { basicDictationWindow = value; }
		}
	}
}
