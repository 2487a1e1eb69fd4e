namespace Meltavex.Interfaces
{
	/// <summary>
	/// Provides a mechanism for telling the response dispatcher which studies we have open.
	/// </summary>
	public interface IViewerNotifier
	{
		/// <summary>
		/// Indicates that the viewer has a study open.
		/// </summary>
		void AddOpenStudyUID(string studyUID);
		/// <summary>
		/// Indicates that the viewer closed a study.
		/// </summary>
		void RemoveOpenStudyUID(string studyUID);
		/// <summary>
		/// Indicates that the viewer closed all open studies.
		/// </summary>
		void ClearOpenStudyUIDs();

		/// <summary>
		/// This event is raised when a new image is available that matches one of the study UIDs sent to ClientDataSource.AddOpenStudyUID()
		/// </summary>
		event NewImageReceivedHandler NewImageReceived;
	}

	/// <summary>
	/// Event handler for when a new image is available that matches one of the study UIDs sent to ClientDataSource.AddOpenStudyUID()
	/// </summary>
	/// <param name="studyUID">The study UID of the new image received.</param>
	/// <param name="filename">The file name of the new image received.</param>
	public delegate void NewImageReceivedHandler(string studyUID, string filename);
}
