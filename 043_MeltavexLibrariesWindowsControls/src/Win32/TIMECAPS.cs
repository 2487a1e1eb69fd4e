/*
 * Filled by timeGetDevCaps with the smallest and largest timer periods.
 */
namespace Meltavex.Libraries.WindowsControls.Win32
{
    public struct TIMECAPS
    {
        public int wPeriodMin;
        public int wPeriodMax;
    }
}
