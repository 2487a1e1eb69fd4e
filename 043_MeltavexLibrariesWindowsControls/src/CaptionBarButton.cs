/*
 * Button that swaps its Image between two stored images as its Enabled state changes. Both image
 * setters and OnEnabledChanged go through UpdateImage, so the shown image is recomputed after each
 * such change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Flat image button for a caption bar: it shows EnabledImage while enabled and DisabledImage
    /// (or EnabledImage when there is none) while disabled.
    /// </summary>
    public class CaptionBarButton : Button
    {
        private Image enabledImage;
        private Image disabledImage;


        public CaptionBarButton()
        {
            // Flat with no border and out of the tab order, so only the image shows and keyboard
            // focus skips caption buttons.
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
            this.TabStop = false;
        }


        public Image EnabledImage
        {
            get
            {
                return this.enabledImage;
            }
            set
            {
                this.enabledImage = value;
                this.UpdateImage();
            }
        }


        public Image DisabledImage
        {
            get
            {
                return this.disabledImage;
            }
            set
            {
                this.disabledImage = value;
                this.UpdateImage();
            }
        }


        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.UpdateImage();
        }


        private void UpdateImage()
        {
            // With both images null the button shows no image.
            this.Image = (!this.Enabled && this.disabledImage != null) ? this.disabledImage : this.enabledImage;
        }
    }
}
