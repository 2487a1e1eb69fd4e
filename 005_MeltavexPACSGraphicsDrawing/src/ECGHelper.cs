/*
 * A layout counts as a strip view when its integer value is 8 or less; any larger value does not.
 */
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing
{
    public static class ECGHelper
    {
        private const int LastStripLayout = 8;

        public static bool IsStripView(layoutECG layout)
        {

            if ((int)layout > LastStripLayout)
            {
                return false;
            }
            return true;
        }
    }
}
