/*
 * A dialog that pairs a CroppingPictureBox with a live preview of the cropped thumbnail and a
 * description box. Each change to the crop rectangle raises _updateDrag, and the handler replaces
 * the preview with a thumbnail at the configured height. Callers read the final thumbnail with
 * GetThumbnail. OK and Cancel both close the dialog and differ only in the DialogResult their
 * buttons set.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class ThumbnailDialog : Form
    {
        private int _thumbnailHeight = 48;
        public int ThumbnailHeight { get { return _thumbnailHeight; } }

        private System.ComponentModel.IContainer components;
        public TextBox description_textBox;
        public PictureBox preview_pictureBox;
        private Button ok_button;
        private Button cancel_button;
        private CroppingPictureBox croppingPictureBox;
        private Label nameDesc_label;
        private Label preview_label;
        private TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel button_panel;
        private System.Windows.Forms.Panel descrPrev_panel;

        public ThumbnailDialog()
        {
            init(48, false);
        }

        public ThumbnailDialog(int thumbnailHeight)
        {
            init(thumbnailHeight, false);
        }

        public ThumbnailDialog(int thumbnailHeight, bool square)
        {
            init(thumbnailHeight, square);
        }

        private void init(int thumbnailHeight, bool square)
        {
            _thumbnailHeight = thumbnailHeight;
            InitializeComponent();            
            this.croppingPictureBox._updateDrag += new System.EventHandler(this.updateThumb);
            // Setting SquareOnly also resets the crop corners, which SetCroppableImage fills in
            // later.
            croppingPictureBox.SquareOnly = square;
            description_textBox.Select();
        }

        private void updateThumb(object sender, System.EventArgs e)
        {
            // Sizes the preview box to the new thumbnail so the whole thumbnail shows at its own
            // size.
            preview_pictureBox.Image = croppingPictureBox.GetCroppedThumbnail(_thumbnailHeight);
            preview_pictureBox.Size = preview_pictureBox.Image.Size;
            preview_pictureBox.Invalidate();
        }

        public void SetCroppableImage(Image image)
        {
            // height holds the image width scaled to the crop box's height. A 400x300 image in a
            // box 200 high gives 266, so the form becomes 286 wide; the minimum width is lowered
            // when it would exceed that.
            int height = (int)((float) image.Width * ((float)croppingPictureBox.Height / (float)image.Height));
            if (this.MinimumSize.Width > height + 20)
                this.MinimumSize = new Size(height + 20, this.MinimumSize.Height);
            this.Width = height + 20;
            croppingPictureBox.SetImageToCrop(image);
        }

        public Bitmap GetThumbnail()
        {
            return croppingPictureBox.GetCroppedThumbnail(ThumbnailHeight);
        }

        public Bitmap GetThumbnail(int height)
        {
            return croppingPictureBox.GetCroppedThumbnail(height);
        }

        private void ok_button_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void cancel_button_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailDialog));
            this.description_textBox = new System.Windows.Forms.TextBox();
            this.ok_button = new System.Windows.Forms.Button();
            this.cancel_button = new System.Windows.Forms.Button();
            this.croppingPictureBox = new Meltavex.PACS.Graphics.Drawing.Controls.CroppingPictureBox();
            this.preview_pictureBox = new System.Windows.Forms.PictureBox();
            this.nameDesc_label = new System.Windows.Forms.Label();
            this.preview_label = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.button_panel = new System.Windows.Forms.Panel();
            this.descrPrev_panel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.croppingPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.preview_pictureBox)).BeginInit();
            this.tableLayoutPanel.SuspendLayout();
            this.button_panel.SuspendLayout();
            this.descrPrev_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // description_textBox
            // 
            this.description_textBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            resources.ApplyResources(this.description_textBox, "description_textBox");
            this.description_textBox.Name = "description_textBox";
            // 
            // ok_button
            // 
            resources.ApplyResources(this.ok_button, "ok_button");
            this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ok_button.Name = "ok_button";
            this.ok_button.UseVisualStyleBackColor = true;
            this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
            // 
            // cancel_button
            // 
            resources.ApplyResources(this.cancel_button, "cancel_button");
            this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.UseVisualStyleBackColor = true;
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // croppingPictureBox
            // 
            this.croppingPictureBox.Cursor = System.Windows.Forms.Cursors.Cross;
            resources.ApplyResources(this.croppingPictureBox, "croppingPictureBox");
            this.croppingPictureBox.Name = "croppingPictureBox";
            this.croppingPictureBox.SquareOnly = false;
            this.croppingPictureBox.TabStop = false;
            // 
            // preview_pictureBox
            // 
            this.preview_pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.preview_pictureBox, "preview_pictureBox");
            this.preview_pictureBox.Name = "preview_pictureBox";
            this.preview_pictureBox.TabStop = false;
            // 
            // nameDesc_label
            // 
            resources.ApplyResources(this.nameDesc_label, "nameDesc_label");
            this.nameDesc_label.Name = "nameDesc_label";
            // 
            // preview_label
            // 
            resources.ApplyResources(this.preview_label, "preview_label");
            this.preview_label.Name = "preview_label";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.button_panel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.croppingPictureBox, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.descrPrev_panel, 0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // button_panel
            // 
            this.button_panel.Controls.Add(this.cancel_button);
            this.button_panel.Controls.Add(this.ok_button);
            resources.ApplyResources(this.button_panel, "button_panel");
            this.button_panel.Name = "button_panel";
            // 
            // descrPrev_panel
            // 
            this.descrPrev_panel.Controls.Add(this.nameDesc_label);
            this.descrPrev_panel.Controls.Add(this.preview_label);
            this.descrPrev_panel.Controls.Add(this.description_textBox);
            this.descrPrev_panel.Controls.Add(this.preview_pictureBox);
            resources.ApplyResources(this.descrPrev_panel, "descrPrev_panel");
            this.descrPrev_panel.Name = "descrPrev_panel";
            // 
            // ThumbnailDialog
            // 
            this.AcceptButton = this.ok_button;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel_button;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "ThumbnailDialog";
            ((System.ComponentModel.ISupportInitialize)(this.croppingPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.preview_pictureBox)).EndInit();
            this.tableLayoutPanel.ResumeLayout(false);
            this.button_panel.ResumeLayout(false);
            this.descrPrev_panel.ResumeLayout(false);
            this.descrPrev_panel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
