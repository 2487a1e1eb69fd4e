/*
 * Cross-localizer for a curved-MPR camera: exposes the camera with its curved type, and its empty
 * DoMove leaves dragging the line without effect.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class CrossLocalize_CurvedMPR
        : CrossLocalize
    {
        public new CameraCurvedMPR Camera
        {
            get { return base.Camera as CameraCurvedMPR; }
            set { base.Camera = value; }
        }

        public CrossLocalize_CurvedMPR(CameraCurvedMPR camera)
            : base(camera)
        {
        }

        protected override void DoMove(MouseDrawingArgs mouseArgs)
        {
        }
    }
}
