namespace Meltavex.Libraries.WindowsControls.Win32
{
    /// <summary>
    /// Return values of the WM_MOUSEACTIVATE message.
    /// </summary>
    public class MouseActivate
    {
        /// <summary>
        /// These values are returned from WM_MOUSEACTIVATE. The AndEat variants discard the click
        /// that caused activation.
        /// </summary>
        public static readonly int Activate         = 1;
        public static readonly int ActivateAndEat   = 2;
        public static readonly int NoActivate       = 3;
        public static readonly int NoActivateAndEat = 4;
    }
}
