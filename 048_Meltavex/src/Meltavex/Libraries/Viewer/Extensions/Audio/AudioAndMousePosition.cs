using System.Drawing;

namespace Meltavex.Libraries.Viewer.Extensions.Audio
{
    /// <summary>
    /// Utility class to store an recorded mouse position and the associated audio position
    /// </summary>
    public class AudioAndMousePosition
    {
        /// <summary>
        /// Audio time of the point; positions are compared and shifted in the audio's own units.
        /// </summary>
        public int audioPosition;
        public PointF mousePosition;
    }

}
