namespace Meltavex.PACS.ClientData.Messages
{
	/// <summary>
	/// Signals sent when authentication finishes, for one source or for the initial set.
	/// </summary>
	public enum AuthenticationMessages
	{
		SingleAuthenticationComplete,
		InitialAuthenticationComplete,
		// Sent when the filter options are left with no current filter set.
		DoCleanup
	}
}
