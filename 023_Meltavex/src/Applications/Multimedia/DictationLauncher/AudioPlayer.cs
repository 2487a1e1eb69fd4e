using System.IO;
using Meltavex.Common.Configuration;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// Where the launcher keeps dictation recordings: the "Dictations" folder of the local user
	/// folder, the folder the audio forms record into.
	/// </summary>
	public static class AudioPlayer
	{
		public static string AudioPath { get; private set; }

		/// <summary>
		/// Sets AudioPath and creates the folder if it is missing. Called once at start-up.
		/// </summary>
		public static void InitializeAudioPath()
		{
			AudioPath = Path.Combine(Settings.LocalUserFolder, "Dictations");
			Directory.CreateDirectory(AudioPath);
		}

		/// <summary>
		/// A bare file name is taken from AudioPath; a path is kept as given.
		/// </summary>
		public static string GetAudioFile(string fileName)
		{
			if (string.IsNullOrEmpty(Path.GetDirectoryName(fileName)) && AudioPath != null)
			{
				return Path.Combine(AudioPath, fileName);
			}
			return fileName;
		}
	}
}
