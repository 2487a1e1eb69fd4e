/*
 * Builds the control's layout and wires its buttons. It creates two tree views, two labels and six
 * buttons, applies their text and sizes from the resource file, and puts the source tree with the
 * add and remove buttons in the split container's left panel and the target tree with the move and
 * reset buttons in the right. The constructor calls this before disabling resetButton and
 * attaching the drag handlers, which need these fields to exist.
 */
namespace Meltavex.Applications.PacsViewer 
{
    partial class MenuCustomizationControl 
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
            // components starts as null and is not assigned during setup, so the check skips
            // disposal rather than dereference null.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(MenuCustomizationControl));
            this.availableItemsTree = new System.Windows.Forms.TreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this._itemsSplitContainer = new System.Windows.Forms.SplitContainer();
            this.currentItemsTree = new System.Windows.Forms.TreeView();
            this.moveOutButton = new System.Windows.Forms.Button();
            this.moveUpButton = new System.Windows.Forms.Button();
            this.moveInButton = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this.moveDownButton = new System.Windows.Forms.Button();
            this._itemsSplitContainer.Panel1.SuspendLayout();
            this._itemsSplitContainer.Panel2.SuspendLayout();
            this._itemsSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // availableItemsTree
            // 
            resources.ApplyResources(this.availableItemsTree, "availableItemsTree");
            this.availableItemsTree.HideSelection = false;
            this.availableItemsTree.Name = "availableItemsTree";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // _itemsSplitContainer
            // 
            resources.ApplyResources(this._itemsSplitContainer, "_itemsSplitContainer");
            this._itemsSplitContainer.Name = "_itemsSplitContainer";
            // 
            // _itemsSplitContainer.Panel1
            // 
            this._itemsSplitContainer.Panel1.Controls.Add(this.availableItemsTree);
            this._itemsSplitContainer.Panel1.Controls.Add(this.removeButton);
            this._itemsSplitContainer.Panel1.Controls.Add(this.addButton);
            this._itemsSplitContainer.Panel1.Controls.Add(this.label2);
            // 
            // _itemsSplitContainer.Panel2
            // 
            this._itemsSplitContainer.Panel2.Controls.Add(this.currentItemsTree);
            this._itemsSplitContainer.Panel2.Controls.Add(this.label3);
            this._itemsSplitContainer.Panel2.Controls.Add(this.moveDownButton);
            this._itemsSplitContainer.Panel2.Controls.Add(this.resetButton);
            this._itemsSplitContainer.Panel2.Controls.Add(this.moveInButton);
            this._itemsSplitContainer.Panel2.Controls.Add(this.moveUpButton);
            this._itemsSplitContainer.Panel2.Controls.Add(this.moveOutButton);
            // 
            // currentItemsTree
            // 
            this.currentItemsTree.AllowDrop = true;
            resources.ApplyResources(this.currentItemsTree, "currentItemsTree");
            this.currentItemsTree.HideSelection = false;
            this.currentItemsTree.Name = "currentItemsTree";
            // 
            // moveOutButton
            // 
            resources.ApplyResources(this.moveOutButton, "moveOutButton");
            this.moveOutButton.Name = "moveOutButton";
            this.moveOutButton.UseVisualStyleBackColor = true;
            this.moveOutButton.Click += new System.EventHandler(this.MoveOutButton_Click);
            // 
            // moveUpButton
            // 
            resources.ApplyResources(this.moveUpButton, "moveUpButton");
            this.moveUpButton.Name = "moveUpButton";
            this.moveUpButton.UseVisualStyleBackColor = true;
            this.moveUpButton.Click += new System.EventHandler(this.MoveUpButton_Click);
            // 
            // moveInButton
            // 
            resources.ApplyResources(this.moveInButton, "moveInButton");
            this.moveInButton.Name = "moveInButton";
            this.moveInButton.UseVisualStyleBackColor = true;
            this.moveInButton.Click += new System.EventHandler(this.MoveInButton_Click);
            // 
            // resetButton
            // 
            resources.ApplyResources(this.resetButton, "resetButton");
            this.resetButton.Name = "resetButton";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.ResetButton_Click);
            // 
            // moveDownButton
            // 
            resources.ApplyResources(this.moveDownButton, "moveDownButton");
            this.moveDownButton.Name = "moveDownButton";
            this.moveDownButton.UseVisualStyleBackColor = true;
            this.moveDownButton.Click += new System.EventHandler(this.MoveDownButton_Click);
            // 
            // MenuCustomizationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._itemsSplitContainer);
            this.Name = "MenuCustomizationControl";
            this._itemsSplitContainer.Panel1.ResumeLayout(false);
            this._itemsSplitContainer.Panel1.PerformLayout();
            this._itemsSplitContainer.Panel2.ResumeLayout(false);
            this._itemsSplitContainer.Panel2.PerformLayout();
            this._itemsSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView availableItemsTree;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.SplitContainer _itemsSplitContainer;
        /// <summary>
        /// The only tree with AllowDrop set, so it alone receives DragOver and DragDrop.
        /// </summary>
        private System.Windows.Forms.TreeView currentItemsTree;
        private System.Windows.Forms.Button moveDownButton;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.Button moveInButton;
        private System.Windows.Forms.Button moveUpButton;
        private System.Windows.Forms.Button moveOutButton;

    }
}
