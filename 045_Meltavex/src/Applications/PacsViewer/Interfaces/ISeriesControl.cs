/*
 * Series view commands: layout, flips, rotation, inversion, paging, reload, window and level,
 * subtraction, cine toggle and context menu.
 */
namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface ISeriesControl
    {
        void AutosizeImages();
        void ChooseItemLayout();
        void FlipImagesHorizontal();
        void FlipImagesVertical();
        void InvertImages();
        void NextImage();
        void NextPage();
        void PreviousImage();
        void PreviousPage();
        void ReloadSelectedImages();
        void RotateImagesLeft();
        void RotateImagesRight();
        /// <summary>
        /// The two overloads differ only in whether window and level values are passed; both take
        /// the forceAll and userDidIt flags.
        /// </summary>
        void SetImageWindowLevel(bool forceAll, bool userDidIt);
        void SetImageWindowLevel(int window, int level, bool forceAll, bool userDidIt);
        void SubtractImage(Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel imageDoc); 
        void ToggleCine();
        void ShowContextMenu();
    }

}
