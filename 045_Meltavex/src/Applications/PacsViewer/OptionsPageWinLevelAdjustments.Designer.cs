namespace Meltavex.Applications.PacsViewer
{
    partial class OptionsPageWinLevelAdjustments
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageWinLevelAdjustments));
            this.adjustmentsListView = new Meltavex.Libraries.WindowsControls.ListViewEx();
            this.modalityCH = new System.Windows.Forms.ColumnHeader();
            this.windowMinCH = new System.Windows.Forms.ColumnHeader();
            this.windowMaxCH = new System.Windows.Forms.ColumnHeader();
            this.levelMinCH = new System.Windows.Forms.ColumnHeader();
            this.levelMaxCH = new System.Windows.Forms.ColumnHeader();
            this.windowToUseCH = new System.Windows.Forms.ColumnHeader();
            this.levelToUseCH = new System.Windows.Forms.ColumnHeader();
            this.minPixelCH = new System.Windows.Forms.ColumnHeader();
            this.maxPixelCH = new System.Windows.Forms.ColumnHeader();
            this.removeButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.filtersListView = new Meltavex.Libraries.WindowsControls.ListViewEx();
            this.filterModalityCH = new System.Windows.Forms.ColumnHeader();
            this.filterMinValueCH = new System.Windows.Forms.ColumnHeader();
            this.filterMaxValueCH = new System.Windows.Forms.ColumnHeader();
            this.useDicomValueCH = new System.Windows.Forms.ColumnHeader();
            this.alwaysUseCalculatedValues = new System.Windows.Forms.ColumnHeader();
            this.calculateEachImage = new System.Windows.Forms.ColumnHeader();
            this.useLocationTestHeader = new System.Windows.Forms.ColumnHeader();
            this.columnLocationTolerance = new System.Windows.Forms.ColumnHeader();
            this.columnPreferClosest = new System.Windows.Forms.ColumnHeader();
            this.columnInnerTolerance = new System.Windows.Forms.ColumnHeader();
            this.columnMaxWidthTest = new System.Windows.Forms.ColumnHeader();
            this.columnMaxTolerance = new System.Windows.Forms.ColumnHeader();
            this.columnMinWidthTest = new System.Windows.Forms.ColumnHeader();
            this.columnMinTolerance = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.filterLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // adjustmentsListView
            // 
            resources.ApplyResources(this.adjustmentsListView, "adjustmentsListView");
            this.adjustmentsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.modalityCH,
            this.windowMinCH,
            this.windowMaxCH,
            this.levelMinCH,
            this.levelMaxCH,
            this.windowToUseCH,
            this.levelToUseCH});
            this.adjustmentsListView.ContextMenuGrouping = null;
            this.adjustmentsListView.FullRowSelect = true;
            this.adjustmentsListView.GridLines = true;
            this.adjustmentsListView.GroupByAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.adjustmentsListView.GroupByColumn = -1;
            this.adjustmentsListView.GroupByColumnsExcludeList = ((System.Collections.Generic.IEnumerable<int>)(resources.GetObject("adjustmentsListView.GroupByColumnsExcludeList")));
            this.adjustmentsListView.HideSelection = false;
            this.adjustmentsListView.Name = "adjustmentsListView";
            this.adjustmentsListView.ShowGroupByItem = true;
            this.adjustmentsListView.ShowGroups = false;
            this.adjustmentsListView.Sortable = true;
            this.adjustmentsListView.UseCompatibleStateImageBehavior = false;
            this.adjustmentsListView.View = System.Windows.Forms.View.Details;
            this.adjustmentsListView.ItemActivate += new System.EventHandler(this.OnAdjustmentItemActivated);
            this.adjustmentsListView.Click += new System.EventHandler(this.OnAdjustmentsListViewClicked);
            // 
            // modalityCH
            // 
            resources.ApplyResources(this.modalityCH, "modalityCH");
            // 
            // windowMinCH
            // 
            resources.ApplyResources(this.windowMinCH, "windowMinCH");
            // 
            // windowMaxCH
            // 
            resources.ApplyResources(this.windowMaxCH, "windowMaxCH");
            // 
            // levelMinCH
            // 
            resources.ApplyResources(this.levelMinCH, "levelMinCH");
            // 
            // levelMaxCH
            // 
            resources.ApplyResources(this.levelMaxCH, "levelMaxCH");
            // 
            // windowToUseCH
            // 
            resources.ApplyResources(this.windowToUseCH, "windowToUseCH");
            // 
            // levelToUseCH
            // 
            resources.ApplyResources(this.levelToUseCH, "levelToUseCH");
            // 
            // minPixelCH
            // 
            resources.ApplyResources(this.minPixelCH, "minPixelCH");
            // 
            // maxPixelCH
            // 
            resources.ApplyResources(this.maxPixelCH, "maxPixelCH");
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.Click += new System.EventHandler(this.OnRemoveClicked);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.Click += new System.EventHandler(this.OnAddClicked);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.Click += new System.EventHandler(this.OnEditItem);
            // 
            // filtersListView
            // 
            resources.ApplyResources(this.filtersListView, "filtersListView");
            this.filtersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.filterModalityCH,
            this.filterMinValueCH,
            this.filterMaxValueCH,
            this.useDicomValueCH,
            this.alwaysUseCalculatedValues,
            this.calculateEachImage,
            this.useLocationTestHeader,
            this.columnLocationTolerance,
            this.columnPreferClosest,
            this.columnInnerTolerance,
            this.columnMaxWidthTest,
            this.columnMaxTolerance,
            this.columnMinWidthTest,
            this.columnMinTolerance});
            this.filtersListView.ContextMenuGrouping = null;
            this.filtersListView.FullRowSelect = true;
            this.filtersListView.GridLines = true;
            this.filtersListView.GroupByAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.filtersListView.GroupByColumn = -1;
            this.filtersListView.GroupByColumnsExcludeList = ((System.Collections.Generic.IEnumerable<int>)(resources.GetObject("filtersListView.GroupByColumnsExcludeList")));
            this.filtersListView.HideSelection = false;
            this.filtersListView.Name = "filtersListView";
            this.filtersListView.ShowGroupByItem = true;
            this.filtersListView.ShowGroups = false;
            this.filtersListView.Sortable = true;
            this.filtersListView.UseCompatibleStateImageBehavior = false;
            this.filtersListView.View = System.Windows.Forms.View.Details;
            this.filtersListView.ItemActivate += new System.EventHandler(this.OnFilterItemActivated);
            this.filtersListView.Click += new System.EventHandler(this.OnFiltersListViewClicked);
            // 
            // filterModalityCH
            // 
            resources.ApplyResources(this.filterModalityCH, "filterModalityCH");
            // 
            // filterMinValueCH
            // 
            resources.ApplyResources(this.filterMinValueCH, "filterMinValueCH");
            // 
            // filterMaxValueCH
            // 
            resources.ApplyResources(this.filterMaxValueCH, "filterMaxValueCH");
            // 
            // useDicomValueCH
            // 
            resources.ApplyResources(this.useDicomValueCH, "useDicomValueCH");
            // 
            // alwaysUseCalculatedValues
            // 
            resources.ApplyResources(this.alwaysUseCalculatedValues, "alwaysUseCalculatedValues");
            // 
            // calculateEachImage
            // 
            resources.ApplyResources(this.calculateEachImage, "calculateEachImage");
            // 
            // useLocationTestHeader
            // 
            resources.ApplyResources(this.useLocationTestHeader, "useLocationTestHeader");
            // 
            // columnLocationTolerance
            // 
            resources.ApplyResources(this.columnLocationTolerance, "columnLocationTolerance");
            // 
            // columnPreferClosest
            // 
            resources.ApplyResources(this.columnPreferClosest, "columnPreferClosest");
            // 
            // columnInnerTolerance
            // 
            resources.ApplyResources(this.columnInnerTolerance, "columnInnerTolerance");
            // 
            // columnMaxWidthTest
            // 
            resources.ApplyResources(this.columnMaxWidthTest, "columnMaxWidthTest");
            // 
            // columnMaxTolerance
            // 
            resources.ApplyResources(this.columnMaxTolerance, "columnMaxTolerance");
            // 
            // columnMinWidthTest
            // 
            resources.ApplyResources(this.columnMinWidthTest, "columnMinWidthTest");
            // 
            // columnMinTolerance
            // 
            resources.ApplyResources(this.columnMinTolerance, "columnMinTolerance");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // filterLabel
            // 
            resources.ApplyResources(this.filterLabel, "filterLabel");
            this.filterLabel.Name = "filterLabel";
            // 
            // OptionsPageWinLevelAdjustments
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.filterLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.filtersListView);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.adjustmentsListView);
            this.Name = "OptionsPageWinLevelAdjustments";
            this.Title = Meltavex.Applications.PacsViewer.Strings.R_OptionsPageAutoWinLevelParams0003;
            this.Load += new System.EventHandler(this.OnLoad);
            this.SizeChanged += new System.EventHandler(this.OptionsPageWinLevelAdjustmentsSizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Meltavex.Libraries.WindowsControls.ListViewEx adjustmentsListView;
        private System.Windows.Forms.ColumnHeader modalityCH;
        private System.Windows.Forms.ColumnHeader windowMinCH;
        private System.Windows.Forms.ColumnHeader windowMaxCH;
        private System.Windows.Forms.ColumnHeader levelMinCH;
        private System.Windows.Forms.ColumnHeader levelMaxCH;
        private System.Windows.Forms.ColumnHeader windowToUseCH;
        private System.Windows.Forms.ColumnHeader levelToUseCH;
        private System.Windows.Forms.ColumnHeader minPixelCH;
        private System.Windows.Forms.ColumnHeader maxPixelCH;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Label label1;
        private Meltavex.Libraries.WindowsControls.ListViewEx filtersListView;
        private System.Windows.Forms.ColumnHeader filterModalityCH;
        private System.Windows.Forms.ColumnHeader filterMinValueCH;
        private System.Windows.Forms.ColumnHeader filterMaxValueCH;
        private System.Windows.Forms.ColumnHeader useDicomValueCH;
        private System.Windows.Forms.Label filterLabel;
    }
}
