using Meltavex.Applications.PacsViewer.Resources;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    ///     Designer Code for the Customize Toolbars Window
    /// </summary>
    partial class CustomizeToolbarsForm
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox toolbarComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button newToolbarButton;
        private System.Windows.Forms.Button removeToolbarBtn;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ComboBox btnLayoutDropDown;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox imageTextRelationDropDown;
        private System.Windows.Forms.ComboBox textOrientationDropDown;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox autoOptions;
        private System.Windows.Forms.GroupBox toolbarLayout;
        private System.Windows.Forms.Button editToolbarBtn;
        private System.Windows.Forms.GroupBox _gbImageTextSize;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox _textSize;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox _imageSize;
        private System.Windows.Forms.CheckBox _autoSize;
        private MenuCustomizationControl _menuCustomizationControl;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name = "disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizeToolbarsForm));
            label1 = new Label();
            toolbarComboBox = new ComboBox();
            okButton = new Button();
            cancelButton = new Button();
            newToolbarButton = new Button();
            removeToolbarBtn = new Button();
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            tabPage2 = new TabPage();
            _autoSize = new CheckBox();
            _gbImageTextSize = new GroupBox();
            label7 = new Label();
            _textSize = new ComboBox();
            label8 = new Label();
            _imageSize = new ComboBox();
            label5 = new Label();
            autoOptions = new CheckBox();
            toolbarLayout = new GroupBox();
            label4 = new Label();
            textOrientationDropDown = new ComboBox();
            label6 = new Label();
            imageTextRelationDropDown = new ComboBox();
            btnLayoutDropDown = new ComboBox();
            editToolbarBtn = new Button();
            _menuCustomizationControl = new MenuCustomizationControl();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            _gbImageTextSize.SuspendLayout();
            toolbarLayout.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // toolbarComboBox
            // 
            toolbarComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            toolbarComboBox.FormattingEnabled = true;
            resources.ApplyResources(toolbarComboBox, "toolbarComboBox");
            toolbarComboBox.Name = "toolbarComboBox";
            toolbarComboBox.SelectedIndexChanged += ToolbarComboBox_SelectedIndexChanged;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Click += OkButton_Click;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += CancelButton_Click;
            // 
            // newToolbarButton
            // 
            resources.ApplyResources(newToolbarButton, "newToolbarButton");
            newToolbarButton.Name = "newToolbarButton";
            newToolbarButton.UseVisualStyleBackColor = true;
            newToolbarButton.Click += NewToolbarButton_Click;
            // 
            // removeToolbarBtn
            // 
            resources.ApplyResources(removeToolbarBtn, "removeToolbarBtn");
            removeToolbarBtn.Name = "removeToolbarBtn";
            removeToolbarBtn.UseVisualStyleBackColor = true;
            removeToolbarBtn.Click += RemoveToolbarBtn_Click;
            // 
            // tabControl1
            // 
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(_menuCustomizationControl);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(_autoSize);
            tabPage2.Controls.Add(_gbImageTextSize);
            tabPage2.Controls.Add(label5);
            tabPage2.Controls.Add(autoOptions);
            tabPage2.Controls.Add(toolbarLayout);
            tabPage2.Controls.Add(btnLayoutDropDown);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // _autoSize
            // 
            resources.ApplyResources(_autoSize, "_autoSize");
            _autoSize.Name = "_autoSize";
            _autoSize.UseVisualStyleBackColor = true;
            _autoSize.CheckedChanged += _autoSize_CheckedChanged;
            // 
            // _gbImageTextSize
            // 
            _gbImageTextSize.Controls.Add(label7);
            _gbImageTextSize.Controls.Add(_textSize);
            _gbImageTextSize.Controls.Add(label8);
            _gbImageTextSize.Controls.Add(_imageSize);
            resources.ApplyResources(_gbImageTextSize, "_gbImageTextSize");
            _gbImageTextSize.Name = "_gbImageTextSize";
            _gbImageTextSize.TabStop = false;
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // _textSize
            // 
            _textSize.DropDownStyle = ComboBoxStyle.DropDownList;
            _textSize.FormattingEnabled = true;
            _textSize.Items.AddRange(new object[] { resources.GetString("_textSize.Items"), resources.GetString("_textSize.Items1"), resources.GetString("_textSize.Items2") });
            resources.ApplyResources(_textSize, "_textSize");
            _textSize.Name = "_textSize";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // _imageSize
            // 
            _imageSize.DropDownStyle = ComboBoxStyle.DropDownList;
            _imageSize.FormattingEnabled = true;
            _imageSize.Items.AddRange(new object[] { resources.GetString("_imageSize.Items"), resources.GetString("_imageSize.Items1") });
            resources.ApplyResources(_imageSize, "_imageSize");
            _imageSize.Name = "_imageSize";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // autoOptions
            // 
            resources.ApplyResources(autoOptions, "autoOptions");
            autoOptions.Name = "autoOptions";
            autoOptions.UseVisualStyleBackColor = true;
            autoOptions.CheckedChanged += autoOptions_CheckedChanged;
            // 
            // toolbarLayout
            // 
            toolbarLayout.Controls.Add(label4);
            toolbarLayout.Controls.Add(textOrientationDropDown);
            toolbarLayout.Controls.Add(label6);
            toolbarLayout.Controls.Add(imageTextRelationDropDown);
            resources.ApplyResources(toolbarLayout, "toolbarLayout");
            toolbarLayout.Name = "toolbarLayout";
            toolbarLayout.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // textOrientationDropDown
            // 
            textOrientationDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
            textOrientationDropDown.FormattingEnabled = true;
            textOrientationDropDown.Items.AddRange(new object[] { resources.GetString("textOrientationDropDown.Items"), resources.GetString("textOrientationDropDown.Items1"), resources.GetString("textOrientationDropDown.Items2") });
            resources.ApplyResources(textOrientationDropDown, "textOrientationDropDown");
            textOrientationDropDown.Name = "textOrientationDropDown";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // imageTextRelationDropDown
            // 
            imageTextRelationDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
            imageTextRelationDropDown.FormattingEnabled = true;
            imageTextRelationDropDown.Items.AddRange(new object[] { resources.GetString("imageTextRelationDropDown.Items"), resources.GetString("imageTextRelationDropDown.Items1"), resources.GetString("imageTextRelationDropDown.Items2"), resources.GetString("imageTextRelationDropDown.Items3"), resources.GetString("imageTextRelationDropDown.Items4") });
            resources.ApplyResources(imageTextRelationDropDown, "imageTextRelationDropDown");
            imageTextRelationDropDown.Name = "imageTextRelationDropDown";
            // 
            // btnLayoutDropDown
            // 
            btnLayoutDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
            btnLayoutDropDown.FormattingEnabled = true;
            btnLayoutDropDown.Items.AddRange(new object[] { resources.GetString("btnLayoutDropDown.Items"), resources.GetString("btnLayoutDropDown.Items1"), resources.GetString("btnLayoutDropDown.Items2") });
            resources.ApplyResources(btnLayoutDropDown, "btnLayoutDropDown");
            btnLayoutDropDown.Name = "btnLayoutDropDown";
            // 
            // editToolbarBtn
            // 
            resources.ApplyResources(editToolbarBtn, "editToolbarBtn");
            editToolbarBtn.Name = "editToolbarBtn";
            editToolbarBtn.Click += editToolbarBtn_Click;
            // 
            // _menuCustomizationControl
            // 
            resources.ApplyResources(_menuCustomizationControl, "_menuCustomizationControl");
            _menuCustomizationControl.Name = "_menuCustomizationControl";
            // 
            // CustomizeToolbarsForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ControlBox = false;
            Controls.Add(editToolbarBtn);
            Controls.Add(tabControl1);
            Controls.Add(removeToolbarBtn);
            Controls.Add(newToolbarButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(toolbarComboBox);
            Controls.Add(label1);
            Name = "CustomizeToolbarsForm";
            ShowInTaskbar = false;
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            _gbImageTextSize.ResumeLayout(false);
            _gbImageTextSize.PerformLayout();
            toolbarLayout.ResumeLayout(false);
            toolbarLayout.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion 
    }
}
