/*
 * Four orientation commands: horizontal and vertical flips, and clockwise or counterclockwise
 * rotation.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    public interface IImageOrientation
    {
        void FlipImageHorizontal();

        void FlipImageVertical();
        
        void RotateImageClockwise();
        
        void RotateImageCounterClockwise();
    }
}
