namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// The SW_ values ShowWindow takes.
    /// </summary>
    public enum ShowWindowCommand : int
    {
        Hide = 0,
        ShowNormal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
        ShowNoActivate = 4,
        Show = 5,
        Minimize = 6,
        ShowMinNoActive = 7,
        ShowNA = 8,
        Restore = 9,
        ShowDefault = 10
    }
}
