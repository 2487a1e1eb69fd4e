namespace Meltavex.Common.ComponentModel
{
	/// <summary>
	/// An item that a list view can mark as selected.
	/// </summary>
	public interface ISelectable
	{
		bool IsSelected { get; set; }
	}
}
