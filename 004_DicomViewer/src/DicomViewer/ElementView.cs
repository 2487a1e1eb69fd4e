/*
 * Shows one Element in a modal dialog as rows of a details list. For a sequence (VR SQ), the
 * element's nested items are added below it, recursively. MainForm opens this dialog on a
 * double-click and passes the row's Element through DataContext, which clears and refills the
 * list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.WindowsControls;

namespace DicomViewer {

    public class ElementView : System.Windows.Forms.Form {
        
        public ElementView() {
            InitializeComponent();
        }

        /// <summary>
        /// The setter only acts when a different element is assigned: it clears the list, then
        /// fills it from the new element. Assigning null leaves the list empty.
        /// </summary>
        public Element DataContext {
            get { return this.m_element; }
            set {
                if (value != this.m_element) {
                    // Clean actual element
                    if (this.m_element != null) {
                        RemoveElement(this.m_element);
                    }
                    // Replace with new one
                    if ((this.m_element = value) != null) {
                        AddElement(this.m_element);
                    }
                }
            }
        }

        private void AddElement(Element element) {
            AddElement(element, 0);
        }

        private void RemoveElement(Element element) {
            this._lvElements.Clear();
        }

        /// <summary>
        /// Rows are added depth-first, so nested elements sit directly under their sequence. For
        /// example, an SQ holding 2 items of 3 plain elements each gives 1 row at depth 0 followed
        /// by 6 rows at depth 1.
        /// </summary>
        private void AddElement(Element element, uint depth) {
            _lvElements.Items.Add(new ElementListItem(element, depth));

            if (element.VR == VR.SQ) {
                for (int iIndex = 0; iIndex < element.SequenceItemCount; iIndex++) {
                    foreach (Element subElement in element.GetSequenceItem(iIndex)) {
                        AddElement(subElement, depth + 1);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElementView));
            this._lvElements = new Meltavex.Libraries.WindowsControls.ListViewEx();
            this._colName = new System.Windows.Forms.ColumnHeader();
            this._colTag = new System.Windows.Forms.ColumnHeader();
            this._colType = new System.Windows.Forms.ColumnHeader();
            this._colValue = new System.Windows.Forms.ColumnHeader();
            
            this.SuspendLayout();

            // 
            // _lvElements
            // 
            this._lvElements.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._lvElements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this._colName,
                this._colTag,
                this._colType,
                this._colValue});
            this._lvElements.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lvElements.FullRowSelect = true;
            this._lvElements.GroupByAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this._lvElements.GroupByColumn = -1;
            this._lvElements.GroupByColumnsExcludeList = ((System.Collections.Generic.IEnumerable<int>)(resources.GetObject("_lvElements.GroupByColumnsExcludeList")));
            this._lvElements.Location = new System.Drawing.Point(0, 0);
            this._lvElements.MultiSelect = false;
            this._lvElements.Name = "_lvElements";
            this._lvElements.ShowGroups = false;
            this._lvElements.Size = new System.Drawing.Size(545, 290);
            this._lvElements.Sortable = false;
            this._lvElements.TabIndex = 0;
            this._lvElements.UseCompatibleStateImageBehavior = false;
            this._lvElements.View = System.Windows.Forms.View.Details;
            // 
            // _colName
            // 
            this._colName.Text = "Name";
            this._colName.Width = 226;
            // 
            // _colTag
            // 
            this._colTag.Text = "Tag";
            this._colTag.Width = 73;
            // 
            // _colType
            // 
            this._colType.Text = "Type";
            this._colType.Width = 40;
            // 
            // _colValue
            // 
            this._colValue.Text = "Value";
            this._colValue.Width = 205;
            // 
            // ElementView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(545, 290);
            this.Controls.Add(this._lvElements);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ElementView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Element Details";

            this.ResumeLayout(false);
        }

        // m_element
        private Element m_element;
        private IContainer components;
        private ListViewEx _lvElements;
        private ColumnHeader _colName;
        private ColumnHeader _colTag;
        private ColumnHeader _colType;
        private ColumnHeader _colValue;
    }
}
