namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Extended list view styles.
    /// </summary>
    public enum ListViewStyleEx : int
    {
        /// <summary>
        /// This is set through ListViewMessage.SetExtendedListViewStyle, with the wParam giving the
        /// mask.
        /// </summary>
        DoubleBuffer = 0x00010000
    }
}
