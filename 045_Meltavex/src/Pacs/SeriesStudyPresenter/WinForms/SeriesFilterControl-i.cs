/*
 * Designer half of the series filter control. InitializeComponent builds and lays out the
 * filter-by combo, the checkable filter-value list with Add, Edit and Remove buttons, and the
 * allow-non-filtered checkbox, and wires their events to handlers in the other half.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    public partial class SeriesFilterControl
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes designer-owned components before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this._cboFilterBy = new System.Windows.Forms.ComboBox();
            this._lvFilterValues = new System.Windows.Forms.ListView();
            this._btnAdd = new System.Windows.Forms.Button();
            this._btnEdit = new System.Windows.Forms.Button();
            this._btnRemove = new System.Windows.Forms.Button();
            this._chkAllowNonFilteredContent = new System.Windows.Forms.CheckBox();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Filter By";
            // 
            // _cboFilterBy
            // 
            this._cboFilterBy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboFilterBy.FormattingEnabled = true;
            this._cboFilterBy.Location = new System.Drawing.Point(9, 21);
            this._cboFilterBy.Name = "_cboFilterBy";
            this._cboFilterBy.Size = new System.Drawing.Size(121, 21);
            this._cboFilterBy.TabIndex = 1;
            this._cboFilterBy.SelectedIndexChanged += new System.EventHandler(this.OnFilterBySelectionChanged);
            // 
            // _lvFilterValues
            // 
            this._lvFilterValues.CheckBoxes = true;
            this._lvFilterValues.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this._lvFilterValues.FullRowSelect = true;
            this._lvFilterValues.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._lvFilterValues.LabelEdit = true;
            this._lvFilterValues.Location = new System.Drawing.Point(9, 50);
            this._lvFilterValues.MultiSelect = false;
            this._lvFilterValues.Name = "_lvFilterValues";
            this._lvFilterValues.Size = new System.Drawing.Size(271, 95);
            this._lvFilterValues.TabIndex = 2;
            this._lvFilterValues.UseCompatibleStateImageBehavior = false;
            this._lvFilterValues.View = System.Windows.Forms.View.Details;
            this._lvFilterValues.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.OnFilterValuesItemChecked);
            this._lvFilterValues.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.OnFilterValuesItemSelectionChanged);
            this._lvFilterValues.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.OnFilterValuesAfterLabelEdit);
            // 
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(291, 53);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(75, 23);
            this._btnAdd.TabIndex = 3;
            this._btnAdd.Text = "Add";
            this._btnAdd.UseVisualStyleBackColor = true;
            this._btnAdd.Click += new System.EventHandler(this.OnAddButtonClicked);
            // 
            // _btnEdit
            // 
            this._btnEdit.Location = new System.Drawing.Point(291, 85);
            this._btnEdit.Name = "_btnEdit";
            this._btnEdit.Size = new System.Drawing.Size(75, 23);
            this._btnEdit.TabIndex = 4;
            this._btnEdit.Text = "Edit";
            this._btnEdit.UseVisualStyleBackColor = true;
            this._btnEdit.Click += new System.EventHandler(this.OnEditButtonClicked);
            // 
            // _btnRemove
            // 
            this._btnRemove.Location = new System.Drawing.Point(291, 117);
            this._btnRemove.Name = "_btnRemove";
            this._btnRemove.Size = new System.Drawing.Size(75, 23);
            this._btnRemove.TabIndex = 5;
            this._btnRemove.Text = "Remove";
            this._btnRemove.UseVisualStyleBackColor = true;
            this._btnRemove.Click += new System.EventHandler(this.OnRemoveButtonClicked);
            // 
            // _chkAllowNonFilteredContent
            // 
            this._chkAllowNonFilteredContent.AutoSize = true;
            this._chkAllowNonFilteredContent.Location = new System.Drawing.Point(12, 153);
            this._chkAllowNonFilteredContent.Name = "_chkAllowNonFilteredContent";
            this._chkAllowNonFilteredContent.Size = new System.Drawing.Size(145, 17);
            this._chkAllowNonFilteredContent.TabIndex = 6;
            this._chkAllowNonFilteredContent.Text = "Allow non-filtered content";
            this._chkAllowNonFilteredContent.UseVisualStyleBackColor = true;
            this._chkAllowNonFilteredContent.CheckedChanged += new System.EventHandler(this.OnAllowNonFilteredContentCheckedChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Series Filter Value";
            this.columnHeader1.Width = 260;
            // 
            // SeriesFilterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._chkAllowNonFilteredContent);
            this.Controls.Add(this._btnRemove);
            this.Controls.Add(this._btnEdit);
            this.Controls.Add(this._btnAdd);
            this.Controls.Add(this._lvFilterValues);
            this.Controls.Add(this._cboFilterBy);
            this.Controls.Add(this.label1);
            this.Name = "SeriesFilterControl";
            this.Size = new System.Drawing.Size(372, 173);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _cboFilterBy;
        private System.Windows.Forms.ListView _lvFilterValues;
        private System.Windows.Forms.Button _btnAdd;
        private System.Windows.Forms.Button _btnEdit;
        private System.Windows.Forms.Button _btnRemove;
        private System.Windows.Forms.CheckBox _chkAllowNonFilteredContent;
        private System.Windows.Forms.ColumnHeader columnHeader1;
    }
}
