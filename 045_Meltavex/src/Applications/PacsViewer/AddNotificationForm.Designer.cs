using System.Windows.Forms;
using System.Drawing;

namespace Meltavex.Applications.PacsViewer
{
    partial class AddNotificationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbEmailAddress = new System.Windows.Forms.TextBox();
            this.cbEmail = new System.Windows.Forms.CheckBox();
            this.tbVoiceMessageNumber = new System.Windows.Forms.TextBox();
            this.cbVoiceMessage = new System.Windows.Forms.CheckBox();
            this.cbTextMessage = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbFaxNumber = new System.Windows.Forms.TextBox();
            this.tbOfficeNumber = new System.Windows.Forms.TextBox();
            this.cbPersonalContact = new System.Windows.Forms.CheckBox();
            this.cbFax = new System.Windows.Forms.CheckBox();
            this.cbOfficePhone = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.tbComment = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbMobilePhone = new System.Windows.Forms.CheckBox();
            this.tbMobileNumber = new System.Windows.Forms.TextBox();
            this._comboPhysicians = new System.Windows.Forms.ComboBox();
            this.tbOther = new System.Windows.Forms.TextBox();
            this.cbOther = new System.Windows.Forms.CheckBox();
            this.cbUnableToContact = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pbSearch = new System.Windows.Forms.PictureBox();
            this.cbHomePhone = new System.Windows.Forms.CheckBox();
            this.tbHomeNumber = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearch)).BeginInit();
            this.SuspendLayout();
            // 
            // tbEmailAddress
            // 
            this.tbEmailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbEmailAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbEmailAddress.Enabled = false;
            this.tbEmailAddress.Location = new System.Drawing.Point(156, 154);
            this.tbEmailAddress.Name = "tbEmailAddress";
            this.tbEmailAddress.Size = new System.Drawing.Size(122, 20);
            this.tbEmailAddress.TabIndex = 10;
            this.tbEmailAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cbEmail
            // 
            this.cbEmail.AutoSize = true;
            this.cbEmail.Enabled = false;
            this.cbEmail.Location = new System.Drawing.Point(15, 157);
            this.cbEmail.Name = "cbEmail";
            this.cbEmail.Size = new System.Drawing.Size(51, 17);
            this.cbEmail.TabIndex = 9;
            this.cbEmail.Text = "Email";
            this.cbEmail.UseVisualStyleBackColor = true;
            this.cbEmail.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // tbVoiceMessageNumber
            // 
            this.tbVoiceMessageNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbVoiceMessageNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbVoiceMessageNumber.Enabled = false;
            this.tbVoiceMessageNumber.Location = new System.Drawing.Point(156, 176);
            this.tbVoiceMessageNumber.Name = "tbVoiceMessageNumber";
            this.tbVoiceMessageNumber.Size = new System.Drawing.Size(122, 20);
            this.tbVoiceMessageNumber.TabIndex = 12;
            this.tbVoiceMessageNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cbVoiceMessage
            // 
            this.cbVoiceMessage.AutoSize = true;
            this.cbVoiceMessage.Enabled = false;
            this.cbVoiceMessage.Location = new System.Drawing.Point(15, 179);
            this.cbVoiceMessage.Name = "cbVoiceMessage";
            this.cbVoiceMessage.Size = new System.Drawing.Size(98, 17);
            this.cbVoiceMessage.TabIndex = 11;
            this.cbVoiceMessage.Text = "Voice message";
            this.cbVoiceMessage.UseVisualStyleBackColor = true;
            this.cbVoiceMessage.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // cbTextMessage
            // 
            this.cbTextMessage.AutoSize = true;
            this.cbTextMessage.Enabled = false;
            this.cbTextMessage.Location = new System.Drawing.Point(15, 222);
            this.cbTextMessage.Name = "cbTextMessage";
            this.cbTextMessage.Size = new System.Drawing.Size(92, 17);
            this.cbTextMessage.TabIndex = 15;
            this.cbTextMessage.Text = "Text message";
            this.cbTextMessage.UseVisualStyleBackColor = true;
            this.cbTextMessage.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Physician: ";
            // 
            // tbFaxNumber
            // 
            this.tbFaxNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFaxNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFaxNumber.Enabled = false;
            this.tbFaxNumber.Location = new System.Drawing.Point(156, 132);
            this.tbFaxNumber.Name = "tbFaxNumber";
            this.tbFaxNumber.Size = new System.Drawing.Size(122, 20);
            this.tbFaxNumber.TabIndex = 8;
            this.tbFaxNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbOfficeNumber
            // 
            this.tbOfficeNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbOfficeNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbOfficeNumber.Enabled = false;
            this.tbOfficeNumber.Location = new System.Drawing.Point(156, 66);
            this.tbOfficeNumber.Name = "tbOfficeNumber";
            this.tbOfficeNumber.Size = new System.Drawing.Size(122, 20);
            this.tbOfficeNumber.TabIndex = 2;
            this.tbOfficeNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cbPersonalContact
            // 
            this.cbPersonalContact.AutoSize = true;
            this.cbPersonalContact.Enabled = false;
            this.cbPersonalContact.Location = new System.Drawing.Point(15, 244);
            this.cbPersonalContact.Name = "cbPersonalContact";
            this.cbPersonalContact.Size = new System.Drawing.Size(145, 17);
            this.cbPersonalContact.TabIndex = 16;
            this.cbPersonalContact.Text = "Person to person contact";
            this.cbPersonalContact.UseVisualStyleBackColor = true;
            this.cbPersonalContact.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // cbFax
            // 
            this.cbFax.AutoSize = true;
            this.cbFax.Enabled = false;
            this.cbFax.Location = new System.Drawing.Point(15, 134);
            this.cbFax.Name = "cbFax";
            this.cbFax.Size = new System.Drawing.Size(43, 17);
            this.cbFax.TabIndex = 7;
            this.cbFax.Text = "Fax";
            this.cbFax.UseVisualStyleBackColor = true;
            this.cbFax.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // cbOfficePhone
            // 
            this.cbOfficePhone.AutoSize = true;
            this.cbOfficePhone.Enabled = false;
            this.cbOfficePhone.Location = new System.Drawing.Point(15, 68);
            this.cbOfficePhone.Name = "cbOfficePhone";
            this.cbOfficePhone.Size = new System.Drawing.Size(87, 17);
            this.cbOfficePhone.TabIndex = 1;
            this.cbOfficePhone.Text = "Office phone";
            this.cbOfficePhone.UseVisualStyleBackColor = true;
            this.cbOfficePhone.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(201, 376);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 20;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAdd.Enabled = false;
            this.btnAdd.Location = new System.Drawing.Point(120, 376);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 19;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.OnAdd);
            // 
            // tbComment
            // 
            this.tbComment.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.tbComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbComment.Location = new System.Drawing.Point(16, 323);
            this.tbComment.Multiline = true;
            this.tbComment.Name = "tbComment";
            this.tbComment.Size = new System.Drawing.Size(262, 43);
            this.tbComment.TabIndex = 18;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 306);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Comment:";
            // 
            // cbMobilePhone
            // 
            this.cbMobilePhone.AutoSize = true;
            this.cbMobilePhone.Enabled = false;
            this.cbMobilePhone.Location = new System.Drawing.Point(15, 90);
            this.cbMobilePhone.Name = "cbMobilePhone";
            this.cbMobilePhone.Size = new System.Drawing.Size(90, 17);
            this.cbMobilePhone.TabIndex = 3;
            this.cbMobilePhone.Text = "Mobile phone";
            this.cbMobilePhone.UseVisualStyleBackColor = true;
            this.cbMobilePhone.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // tbMobileNumber
            // 
            this.tbMobileNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMobileNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbMobileNumber.Enabled = false;
            this.tbMobileNumber.Location = new System.Drawing.Point(156, 88);
            this.tbMobileNumber.Name = "tbMobileNumber";
            this.tbMobileNumber.Size = new System.Drawing.Size(122, 20);
            this.tbMobileNumber.TabIndex = 4;
            this.tbMobileNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _comboPhysicians
            // 
            this._comboPhysicians.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._comboPhysicians.DisplayMember = "NotificationAttempt.Recipient";
            this._comboPhysicians.FormatString = "(NotificationAttempt).Recipient";
            this._comboPhysicians.FormattingEnabled = true;
            this._comboPhysicians.Location = new System.Drawing.Point(93, 11);
            this._comboPhysicians.Name = "_comboPhysicians";
            this._comboPhysicians.Size = new System.Drawing.Size(145, 21);
            this._comboPhysicians.TabIndex = 0;
            this._comboPhysicians.SelectedIndexChanged += new System.EventHandler(this.OnPhysicianSelection_changed);
            this._comboPhysicians.TextChanged += new System.EventHandler(this.OnPhysicianTextChanged);
            // 
            // tbOther
            // 
            this.tbOther.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbOther.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbOther.Enabled = false;
            this.tbOther.Location = new System.Drawing.Point(156, 198);
            this.tbOther.Name = "tbOther";
            this.tbOther.Size = new System.Drawing.Size(122, 20);
            this.tbOther.TabIndex = 14;
            this.tbOther.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cbOther
            // 
            this.cbOther.AutoSize = true;
            this.cbOther.Enabled = false;
            this.cbOther.Location = new System.Drawing.Point(15, 200);
            this.cbOther.Name = "cbOther";
            this.cbOther.Size = new System.Drawing.Size(52, 17);
            this.cbOther.TabIndex = 13;
            this.cbOther.Text = "Other";
            this.cbOther.UseVisualStyleBackColor = true;
            this.cbOther.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // cbUnableToContact
            // 
            this.cbUnableToContact.AutoSize = true;
            this.cbUnableToContact.Enabled = false;
            this.cbUnableToContact.ForeColor = System.Drawing.Color.Red;
            this.cbUnableToContact.Location = new System.Drawing.Point(15, 277);
            this.cbUnableToContact.Name = "cbUnableToContact";
            this.cbUnableToContact.Size = new System.Drawing.Size(111, 17);
            this.cbUnableToContact.TabIndex = 17;
            this.cbUnableToContact.Text = "Unable to contact";
            this.cbUnableToContact.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(236, 13);
            this.label4.TabIndex = 21;
            this.label4.Text = "I attempted to notify physician by these methods:";
            // 
            // pbSearch
            // 
            this.pbSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbSearch.Location = new System.Drawing.Point(254, 12);
            this.pbSearch.Name = "pbSearch";
            this.pbSearch.Size = new System.Drawing.Size(24, 19);
            this.pbSearch.TabIndex = 22;
            this.pbSearch.TabStop = false;
            this.pbSearch.Click += new System.EventHandler(this.OnSearch_Clicked);
            // 
            // cbHomePhone
            // 
            this.cbHomePhone.AutoSize = true;
            this.cbHomePhone.Enabled = false;
            this.cbHomePhone.Location = new System.Drawing.Point(15, 112);
            this.cbHomePhone.Name = "cbHomePhone";
            this.cbHomePhone.Size = new System.Drawing.Size(88, 17);
            this.cbHomePhone.TabIndex = 5;
            this.cbHomePhone.Text = "Home Phone";
            this.cbHomePhone.UseVisualStyleBackColor = true;
            this.cbHomePhone.CheckedChanged += new System.EventHandler(this.OnItemCheckChanged);
            // 
            // tbHomeNumber
            // 
            this.tbHomeNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbHomeNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbHomeNumber.Enabled = false;
            this.tbHomeNumber.Location = new System.Drawing.Point(156, 110);
            this.tbHomeNumber.Name = "tbHomeNumber";
            this.tbHomeNumber.Size = new System.Drawing.Size(122, 20);
            this.tbHomeNumber.TabIndex = 6;
            this.tbHomeNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // AddNotificationForm
            // 
            this.AcceptButton = this.btnAdd;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(291, 411);
            this.ControlBox = false;
            this.Controls.Add(this.tbHomeNumber);
            this.Controls.Add(this.cbHomePhone);
            this.Controls.Add(this.pbSearch);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbUnableToContact);
            this.Controls.Add(this.tbOther);
            this.Controls.Add(this.cbOther);
            this.Controls.Add(this._comboPhysicians);
            this.Controls.Add(this.tbMobileNumber);
            this.Controls.Add(this.cbMobilePhone);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbComment);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tbVoiceMessageNumber);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbVoiceMessage);
            this.Controls.Add(this.cbOfficePhone);
            this.Controls.Add(this.tbEmailAddress);
            this.Controls.Add(this.cbFax);
            this.Controls.Add(this.cbEmail);
            this.Controls.Add(this.cbPersonalContact);
            this.Controls.Add(this.tbOfficeNumber);
            this.Controls.Add(this.cbTextMessage);
            this.Controls.Add(this.tbFaxNumber);
            this.MinimumSize = new System.Drawing.Size(214, 427);
            this.Name = "AddNotificationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Physician Notification Editor";
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.pbSearch)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private TextBox tbEmailAddress;
        private CheckBox cbEmail;
        private TextBox tbVoiceMessageNumber;
        private CheckBox cbVoiceMessage;
        private CheckBox cbTextMessage;
        private Label label3;
        private TextBox tbFaxNumber;
        private TextBox tbOfficeNumber;
        private CheckBox cbPersonalContact;
        private CheckBox cbFax;
        private CheckBox cbOfficePhone;
        private Button btnCancel;
        private Button btnAdd;
        private TextBox tbComment;
        private Label label1;
        private CheckBox cbMobilePhone;
        private TextBox tbMobileNumber;
        private ComboBox _comboPhysicians;
        private TextBox tbOther;
        private CheckBox cbOther;
        private CheckBox cbUnableToContact;
        private Label label4;
        private PictureBox pbSearch;
        private System.Windows.Forms.CheckBox cbHomePhone;
        private System.Windows.Forms.TextBox tbHomeNumber;
    }
}
