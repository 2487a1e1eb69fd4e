using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Properties;
namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing
{
  public partial class VesselTools
  {
    System.ComponentModel.IContainer components;

    System.Windows.Forms.Button buttonUndo;
    System.Windows.Forms.Button buttonRedo;
    System.Windows.Forms.Button buttonSave;
    System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.CheckBox checkBoxClickToFind;
    private System.Windows.Forms.CheckBox checkBoxDrawToExtend;
    System.Windows.Forms.TrackBar trackBarTolerance;
    System.Windows.Forms.Button buttonGear;
    private System.Windows.Forms.Button buttonHeart;
    private System.Windows.Forms.CheckBox checkBoxSculpt;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripLabels;
    private System.Windows.Forms.ToolStripMenuItem abdominalToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem celiacToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem superiorMesentericToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem inferiorMesentericToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem renalToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem iliacToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem coronaryToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lMToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem cranialToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem legToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem neckToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem pelvisToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lCXToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lADToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lDiagToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lPDAToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rCAToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rPDAToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rDiagToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem carotidToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem externalCarotidToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem hepaticToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem leftGastricToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem rightRenalToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
    private System.Windows.Forms.ToolStripMenuItem internalCarotidToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem externalCarotidToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem rIliacToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lCommonIliacToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem splenicToolStripMenuItem1;
    private SplitItem internalCarotidToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lMiddleCerebralToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem middleCerebralToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem anteriorCerebralToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rAnteriorCerebralToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem anteriorCommunicatingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem posteriorCommunicatingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rPosteriorCommunicatingToolStripMenuItem;
    private SplitItem vertebralToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem posteriorInferiorCerebellarToolStripMenuItem;
    private SplitItem basilarToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem antInferiorCerebellarToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem pontinePerforatorsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem superiorCerebellarToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lPosteriorCerebralToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rPosteriorCerebralToolStripMenuItem;
    private SplitItem commonToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem carotidToolStripMenuItem1;
    private SplitItem rCommonIliacToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rInternalIliacToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem lInternalIlliacToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rExternalIliacToolStripMenuItem;
    private System.Windows.Forms.CheckBox checkBoxEndpoints;
    private System.Windows.Forms.ListView listBoxVessels;
    private System.Windows.Forms.CheckBox checkBoxJoin;
    private System.Windows.Forms.CheckBox checkBoxErase;
    private System.Windows.Forms.ToolTip toolTip1;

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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VesselTools));
      this.buttonSave = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.trackBarTolerance = new System.Windows.Forms.TrackBar();
      this.buttonHeart = new System.Windows.Forms.Button();
      this.checkBoxSculpt = new System.Windows.Forms.CheckBox();
      this.contextMenuStripLabels = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.coronaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lCXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lADToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lDiagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lPDAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rCAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rPDAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rDiagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.cranialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.carotidToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.internalCarotidToolStripMenuItem = new Meltavex.PACS.Graphics.Drawing.RegionGrowing.SplitItem();
      this.lMiddleCerebralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.middleCerebralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.anteriorCerebralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rAnteriorCerebralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.anteriorCommunicatingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.posteriorCommunicatingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rPosteriorCommunicatingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.externalCarotidToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.vertebralToolStripMenuItem = new Meltavex.PACS.Graphics.Drawing.RegionGrowing.SplitItem();
      this.posteriorInferiorCerebellarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.basilarToolStripMenuItem = new Meltavex.PACS.Graphics.Drawing.RegionGrowing.SplitItem();
      this.antInferiorCerebellarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pontinePerforatorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.superiorCerebellarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lPosteriorCerebralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rPosteriorCerebralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.neckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
      this.commonToolStripMenuItem = new Meltavex.PACS.Graphics.Drawing.RegionGrowing.SplitItem();
      this.carotidToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.internalCarotidToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.externalCarotidToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.abdominalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.celiacToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.hepaticToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.splenicToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.leftGastricToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.superiorMesentericToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.inferiorMesentericToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.renalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rightRenalToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.iliacToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rIliacToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pelvisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rCommonIliacToolStripMenuItem = new Meltavex.PACS.Graphics.Drawing.RegionGrowing.SplitItem();
      this.rInternalIliacToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lInternalIlliacToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rExternalIliacToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lCommonIliacToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.legToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.listBoxVessels = new System.Windows.Forms.ListView();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.buttonUndo = new System.Windows.Forms.Button();
      this.buttonRedo = new System.Windows.Forms.Button();
      this.checkBoxErase = new System.Windows.Forms.CheckBox();
      this.checkBoxJoin = new System.Windows.Forms.CheckBox();
      this.checkBoxEndpoints = new System.Windows.Forms.CheckBox();
      this.checkBoxDrawToExtend = new System.Windows.Forms.CheckBox();
      this.checkBoxClickToFind = new System.Windows.Forms.CheckBox();
      this.buttonGear = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.trackBarTolerance)).BeginInit();
      this.contextMenuStripLabels.SuspendLayout();
      this.SuspendLayout();

      resources.ApplyResources(this.buttonSave, "buttonSave");
      this.buttonSave.Name = "buttonSave";
      this.buttonSave.UseVisualStyleBackColor = true;
      this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);

      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);

      resources.ApplyResources(this.trackBarTolerance, "trackBarTolerance");
      this.trackBarTolerance.BackColor = System.Drawing.SystemColors.Control;
      this.trackBarTolerance.Name = "trackBarTolerance";
      this.trackBarTolerance.TickStyle = System.Windows.Forms.TickStyle.None;
      this.toolTip1.SetToolTip(this.trackBarTolerance, resources.GetString("trackBarTolerance.ToolTip"));
      this.trackBarTolerance.Value = 7;
      this.trackBarTolerance.Scroll += new System.EventHandler(this.trackBar1_Scroll);

      this.buttonHeart.FlatAppearance.BorderSize = 0;
      resources.ApplyResources(this.buttonHeart, "buttonHeart");
      this.buttonHeart.Name = "buttonHeart";
      this.buttonHeart.UseVisualStyleBackColor = true;
      this.buttonHeart.Click += new System.EventHandler(this.buttonHeart_Click);

      resources.ApplyResources(this.checkBoxSculpt, "checkBoxSculpt");
      this.checkBoxSculpt.Name = "checkBoxSculpt";
      this.checkBoxSculpt.UseVisualStyleBackColor = true;
      this.checkBoxSculpt.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);

      this.contextMenuStripLabels.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.coronaryToolStripMenuItem, this.cranialToolStripMenuItem, this.neckToolStripMenuItem,
        this.abdominalToolStripMenuItem, this.pelvisToolStripMenuItem, this.legToolStripMenuItem});
      this.contextMenuStripLabels.Name = "contextMenuStripLabels";
      resources.ApplyResources(this.contextMenuStripLabels, "contextMenuStripLabels");
      this.contextMenuStripLabels.Opened += new System.EventHandler(this.contextMenuStripLabels_Opened);

      this.coronaryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.lMToolStripMenuItem, this.lCXToolStripMenuItem, this.lADToolStripMenuItem, this.lDiagToolStripMenuItem,
        this.lPDAToolStripMenuItem, this.rCAToolStripMenuItem, this.rPDAToolStripMenuItem, this.rDiagToolStripMenuItem});
      this.coronaryToolStripMenuItem.Name = "coronaryToolStripMenuItem";
      resources.ApplyResources(this.coronaryToolStripMenuItem, "coronaryToolStripMenuItem");

      this.lMToolStripMenuItem.Name = "lMToolStripMenuItem";
      resources.ApplyResources(this.lMToolStripMenuItem, "lMToolStripMenuItem");

      this.lCXToolStripMenuItem.Name = "lCXToolStripMenuItem";
      resources.ApplyResources(this.lCXToolStripMenuItem, "lCXToolStripMenuItem");

      this.lADToolStripMenuItem.Name = "lADToolStripMenuItem";
      resources.ApplyResources(this.lADToolStripMenuItem, "lADToolStripMenuItem");

      this.lDiagToolStripMenuItem.Name = "lDiagToolStripMenuItem";
      resources.ApplyResources(this.lDiagToolStripMenuItem, "lDiagToolStripMenuItem");

      this.lPDAToolStripMenuItem.Name = "lPDAToolStripMenuItem";
      resources.ApplyResources(this.lPDAToolStripMenuItem, "lPDAToolStripMenuItem");

      this.rCAToolStripMenuItem.Name = "rCAToolStripMenuItem";
      resources.ApplyResources(this.rCAToolStripMenuItem, "rCAToolStripMenuItem");

      this.rPDAToolStripMenuItem.Name = "rPDAToolStripMenuItem";
      resources.ApplyResources(this.rPDAToolStripMenuItem, "rPDAToolStripMenuItem");

      this.rDiagToolStripMenuItem.Name = "rDiagToolStripMenuItem";
      resources.ApplyResources(this.rDiagToolStripMenuItem, "rDiagToolStripMenuItem");

      this.cranialToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.carotidToolStripMenuItem, this.internalCarotidToolStripMenuItem, this.externalCarotidToolStripMenuItem,
        this.vertebralToolStripMenuItem, this.basilarToolStripMenuItem});
      this.cranialToolStripMenuItem.Name = "cranialToolStripMenuItem";
      resources.ApplyResources(this.cranialToolStripMenuItem, "cranialToolStripMenuItem");

      this.carotidToolStripMenuItem.Name = "carotidToolStripMenuItem";
      resources.ApplyResources(this.carotidToolStripMenuItem, "carotidToolStripMenuItem");

      this.internalCarotidToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.lMiddleCerebralToolStripMenuItem, this.middleCerebralToolStripMenuItem, this.anteriorCerebralToolStripMenuItem,
        this.rAnteriorCerebralToolStripMenuItem, this.anteriorCommunicatingToolStripMenuItem, this.posteriorCommunicatingToolStripMenuItem,
        this.rPosteriorCommunicatingToolStripMenuItem});
      this.internalCarotidToolStripMenuItem.Name = "internalCarotidToolStripMenuItem";
      resources.ApplyResources(this.internalCarotidToolStripMenuItem, "internalCarotidToolStripMenuItem");

      this.lMiddleCerebralToolStripMenuItem.Name = "lMiddleCerebralToolStripMenuItem";
      resources.ApplyResources(this.lMiddleCerebralToolStripMenuItem, "lMiddleCerebralToolStripMenuItem");

      this.middleCerebralToolStripMenuItem.Name = "middleCerebralToolStripMenuItem";
      resources.ApplyResources(this.middleCerebralToolStripMenuItem, "middleCerebralToolStripMenuItem");

      this.anteriorCerebralToolStripMenuItem.Name = "anteriorCerebralToolStripMenuItem";
      resources.ApplyResources(this.anteriorCerebralToolStripMenuItem, "anteriorCerebralToolStripMenuItem");

      this.rAnteriorCerebralToolStripMenuItem.Name = "rAnteriorCerebralToolStripMenuItem";
      resources.ApplyResources(this.rAnteriorCerebralToolStripMenuItem, "rAnteriorCerebralToolStripMenuItem");

      this.anteriorCommunicatingToolStripMenuItem.Name = "anteriorCommunicatingToolStripMenuItem";
      resources.ApplyResources(this.anteriorCommunicatingToolStripMenuItem, "anteriorCommunicatingToolStripMenuItem");

      this.posteriorCommunicatingToolStripMenuItem.Name = "posteriorCommunicatingToolStripMenuItem";
      resources.ApplyResources(this.posteriorCommunicatingToolStripMenuItem, "posteriorCommunicatingToolStripMenuItem");

      this.rPosteriorCommunicatingToolStripMenuItem.Name = "rPosteriorCommunicatingToolStripMenuItem";
      resources.ApplyResources(this.rPosteriorCommunicatingToolStripMenuItem, "rPosteriorCommunicatingToolStripMenuItem");

      this.externalCarotidToolStripMenuItem.Name = "externalCarotidToolStripMenuItem";
      resources.ApplyResources(this.externalCarotidToolStripMenuItem, "externalCarotidToolStripMenuItem");

      this.vertebralToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.posteriorInferiorCerebellarToolStripMenuItem});
      this.vertebralToolStripMenuItem.Name = "vertebralToolStripMenuItem";
      resources.ApplyResources(this.vertebralToolStripMenuItem, "vertebralToolStripMenuItem");

      this.posteriorInferiorCerebellarToolStripMenuItem.Name = "posteriorInferiorCerebellarToolStripMenuItem";
      resources.ApplyResources(this.posteriorInferiorCerebellarToolStripMenuItem, "posteriorInferiorCerebellarToolStripMenuItem");

      this.basilarToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.antInferiorCerebellarToolStripMenuItem, this.pontinePerforatorsToolStripMenuItem, this.superiorCerebellarToolStripMenuItem,
        this.lPosteriorCerebralToolStripMenuItem, this.rPosteriorCerebralToolStripMenuItem});
      this.basilarToolStripMenuItem.Name = "basilarToolStripMenuItem";
      resources.ApplyResources(this.basilarToolStripMenuItem, "basilarToolStripMenuItem");

      this.antInferiorCerebellarToolStripMenuItem.Name = "antInferiorCerebellarToolStripMenuItem";
      resources.ApplyResources(this.antInferiorCerebellarToolStripMenuItem, "antInferiorCerebellarToolStripMenuItem");

      this.pontinePerforatorsToolStripMenuItem.Name = "pontinePerforatorsToolStripMenuItem";
      resources.ApplyResources(this.pontinePerforatorsToolStripMenuItem, "pontinePerforatorsToolStripMenuItem");

      this.superiorCerebellarToolStripMenuItem.Name = "superiorCerebellarToolStripMenuItem";
      resources.ApplyResources(this.superiorCerebellarToolStripMenuItem, "superiorCerebellarToolStripMenuItem");

      this.lPosteriorCerebralToolStripMenuItem.Name = "lPosteriorCerebralToolStripMenuItem";
      resources.ApplyResources(this.lPosteriorCerebralToolStripMenuItem, "lPosteriorCerebralToolStripMenuItem");

      this.rPosteriorCerebralToolStripMenuItem.Name = "rPosteriorCerebralToolStripMenuItem";
      resources.ApplyResources(this.rPosteriorCerebralToolStripMenuItem, "rPosteriorCerebralToolStripMenuItem");

      this.neckToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripMenuItem1, this.toolStripMenuItem2, this.toolStripMenuItem3, this.toolStripMenuItem4,
        this.toolStripMenuItem5, this.toolStripMenuItem6, this.toolStripMenuItem7, this.toolStripMenuItem8,
        this.commonToolStripMenuItem, this.internalCarotidToolStripMenuItem1, this.externalCarotidToolStripMenuItem1});
      this.neckToolStripMenuItem.Name = "neckToolStripMenuItem";
      resources.ApplyResources(this.neckToolStripMenuItem, "neckToolStripMenuItem");

      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");

      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");

      this.toolStripMenuItem3.Name = "toolStripMenuItem3";
      resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");

      this.toolStripMenuItem4.Name = "toolStripMenuItem4";
      resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");

      this.toolStripMenuItem5.Name = "toolStripMenuItem5";
      resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");

      this.toolStripMenuItem6.Name = "toolStripMenuItem6";
      resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");

      this.toolStripMenuItem7.Name = "toolStripMenuItem7";
      resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");

      this.toolStripMenuItem8.Name = "toolStripMenuItem8";
      resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");

      this.commonToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.carotidToolStripMenuItem1});
      this.commonToolStripMenuItem.Name = "commonToolStripMenuItem";
      resources.ApplyResources(this.commonToolStripMenuItem, "commonToolStripMenuItem");

      this.carotidToolStripMenuItem1.Name = "carotidToolStripMenuItem1";
      resources.ApplyResources(this.carotidToolStripMenuItem1, "carotidToolStripMenuItem1");

      this.internalCarotidToolStripMenuItem1.Name = "internalCarotidToolStripMenuItem1";
      resources.ApplyResources(this.internalCarotidToolStripMenuItem1, "internalCarotidToolStripMenuItem1");

      this.externalCarotidToolStripMenuItem1.Name = "externalCarotidToolStripMenuItem1";
      resources.ApplyResources(this.externalCarotidToolStripMenuItem1, "externalCarotidToolStripMenuItem1");

      this.abdominalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.celiacToolStripMenuItem, this.hepaticToolStripMenuItem1, this.splenicToolStripMenuItem1,
        this.leftGastricToolStripMenuItem1, this.superiorMesentericToolStripMenuItem, this.inferiorMesentericToolStripMenuItem,
        this.renalToolStripMenuItem, this.rightRenalToolStripMenuItem1, this.iliacToolStripMenuItem, this.rIliacToolStripMenuItem});
      this.abdominalToolStripMenuItem.Name = "abdominalToolStripMenuItem";
      resources.ApplyResources(this.abdominalToolStripMenuItem, "abdominalToolStripMenuItem");

      this.celiacToolStripMenuItem.Name = "celiacToolStripMenuItem";
      resources.ApplyResources(this.celiacToolStripMenuItem, "celiacToolStripMenuItem");

      this.hepaticToolStripMenuItem1.Name = "hepaticToolStripMenuItem1";
      resources.ApplyResources(this.hepaticToolStripMenuItem1, "hepaticToolStripMenuItem1");

      this.splenicToolStripMenuItem1.Name = "splenicToolStripMenuItem1";
      resources.ApplyResources(this.splenicToolStripMenuItem1, "splenicToolStripMenuItem1");

      this.leftGastricToolStripMenuItem1.Name = "leftGastricToolStripMenuItem1";
      resources.ApplyResources(this.leftGastricToolStripMenuItem1, "leftGastricToolStripMenuItem1");

      this.superiorMesentericToolStripMenuItem.Name = "superiorMesentericToolStripMenuItem";
      resources.ApplyResources(this.superiorMesentericToolStripMenuItem, "superiorMesentericToolStripMenuItem");

      this.inferiorMesentericToolStripMenuItem.Name = "inferiorMesentericToolStripMenuItem";
      resources.ApplyResources(this.inferiorMesentericToolStripMenuItem, "inferiorMesentericToolStripMenuItem");

      this.renalToolStripMenuItem.Name = "renalToolStripMenuItem";
      resources.ApplyResources(this.renalToolStripMenuItem, "renalToolStripMenuItem");

      this.rightRenalToolStripMenuItem1.Name = "rightRenalToolStripMenuItem1";
      resources.ApplyResources(this.rightRenalToolStripMenuItem1, "rightRenalToolStripMenuItem1");

      this.iliacToolStripMenuItem.Name = "iliacToolStripMenuItem";
      resources.ApplyResources(this.iliacToolStripMenuItem, "iliacToolStripMenuItem");

      this.rIliacToolStripMenuItem.Name = "rIliacToolStripMenuItem";
      resources.ApplyResources(this.rIliacToolStripMenuItem, "rIliacToolStripMenuItem");

      this.pelvisToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.rCommonIliacToolStripMenuItem, this.lCommonIliacToolStripMenuItem});
      this.pelvisToolStripMenuItem.Name = "pelvisToolStripMenuItem";
      resources.ApplyResources(this.pelvisToolStripMenuItem, "pelvisToolStripMenuItem");

      this.rCommonIliacToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.rInternalIliacToolStripMenuItem, this.lInternalIlliacToolStripMenuItem, this.rExternalIliacToolStripMenuItem});
      this.rCommonIliacToolStripMenuItem.Name = "rCommonIliacToolStripMenuItem";
      resources.ApplyResources(this.rCommonIliacToolStripMenuItem, "rCommonIliacToolStripMenuItem");

      this.rInternalIliacToolStripMenuItem.Name = "rInternalIliacToolStripMenuItem";
      resources.ApplyResources(this.rInternalIliacToolStripMenuItem, "rInternalIliacToolStripMenuItem");

      this.lInternalIlliacToolStripMenuItem.Name = "lInternalIlliacToolStripMenuItem";
      resources.ApplyResources(this.lInternalIlliacToolStripMenuItem, "lInternalIlliacToolStripMenuItem");

      this.rExternalIliacToolStripMenuItem.Name = "rExternalIliacToolStripMenuItem";
      resources.ApplyResources(this.rExternalIliacToolStripMenuItem, "rExternalIliacToolStripMenuItem");

      this.lCommonIliacToolStripMenuItem.Name = "lCommonIliacToolStripMenuItem";
      resources.ApplyResources(this.lCommonIliacToolStripMenuItem, "lCommonIliacToolStripMenuItem");

      this.legToolStripMenuItem.Name = "legToolStripMenuItem";
      resources.ApplyResources(this.legToolStripMenuItem, "legToolStripMenuItem");

      this.listBoxVessels.HideSelection = false;
      this.listBoxVessels.LabelEdit = true;
      resources.ApplyResources(this.listBoxVessels, "listBoxVessels");
      this.listBoxVessels.MultiSelect = false;
      this.listBoxVessels.Name = "listBoxVessels";
      this.listBoxVessels.UseCompatibleStateImageBehavior = false;
      this.listBoxVessels.View = System.Windows.Forms.View.List;
      this.listBoxVessels.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listBoxVessels_AfterLabelEdit);
      this.listBoxVessels.SelectedIndexChanged += new System.EventHandler(this.listBoxVessels_SelectedIndexChanged);

      resources.ApplyResources(this.buttonUndo, "buttonUndo");
      this.buttonUndo.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Arrow_UndoRevertRestore_16xLG_color;
      this.buttonUndo.Name = "buttonUndo";
      this.toolTip1.SetToolTip(this.buttonUndo, resources.GetString("buttonUndo.ToolTip"));
      this.buttonUndo.UseVisualStyleBackColor = true;
      this.buttonUndo.Click += new System.EventHandler(this.buttonUndo_Click);

      resources.ApplyResources(this.buttonRedo, "buttonRedo");
      this.buttonRedo.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Arrow_RedoRetry_16xLG_color;
      this.buttonRedo.Name = "buttonRedo";
      this.toolTip1.SetToolTip(this.buttonRedo, resources.GetString("buttonRedo.ToolTip"));
      this.buttonRedo.UseVisualStyleBackColor = true;
      this.buttonRedo.Click += new System.EventHandler(this.buttonRedo_Click);

      resources.ApplyResources(this.checkBoxErase, "checkBoxErase");
      this.checkBoxErase.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Erase;
      this.checkBoxErase.Name = "checkBoxErase";
      this.toolTip1.SetToolTip(this.checkBoxErase, resources.GetString("checkBoxErase.ToolTip"));
      this.checkBoxErase.UseVisualStyleBackColor = true;
      this.checkBoxErase.CheckedChanged += new System.EventHandler(this.checkBox_FinderMode_CheckedChanged);

      resources.ApplyResources(this.checkBoxJoin, "checkBoxJoin");
      this.checkBoxJoin.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.JoinPoint;
      this.checkBoxJoin.Name = "checkBoxJoin";
      this.toolTip1.SetToolTip(this.checkBoxJoin, resources.GetString("checkBoxJoin.ToolTip"));
      this.checkBoxJoin.UseVisualStyleBackColor = true;
      this.checkBoxJoin.CheckedChanged += new System.EventHandler(this.checkBox_FinderMode_CheckedChanged);

      resources.ApplyResources(this.checkBoxEndpoints, "checkBoxEndpoints");
      this.checkBoxEndpoints.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Endpoints;
      this.checkBoxEndpoints.Name = "checkBoxEndpoints";
      this.toolTip1.SetToolTip(this.checkBoxEndpoints, resources.GetString("checkBoxEndpoints.ToolTip"));
      this.checkBoxEndpoints.UseVisualStyleBackColor = true;
      this.checkBoxEndpoints.CheckedChanged += new System.EventHandler(this.checkBox_FinderMode_CheckedChanged);

      resources.ApplyResources(this.checkBoxDrawToExtend, "checkBoxDrawToExtend");
      this.checkBoxDrawToExtend.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.pencil_32;
      this.checkBoxDrawToExtend.Name = "checkBoxDrawToExtend";
      this.toolTip1.SetToolTip(this.checkBoxDrawToExtend, resources.GetString("checkBoxDrawToExtend.ToolTip"));
      this.checkBoxDrawToExtend.UseVisualStyleBackColor = true;
      this.checkBoxDrawToExtend.CheckedChanged += new System.EventHandler(this.checkBoxDrawToExtend_CheckedChanged);

      resources.ApplyResources(this.checkBoxClickToFind, "checkBoxClickToFind");
      this.checkBoxClickToFind.Checked = true;
      this.checkBoxClickToFind.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxClickToFind.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
      this.checkBoxClickToFind.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.Pointer_6127_ds_exp;
      this.checkBoxClickToFind.Name = "checkBoxClickToFind";
      this.toolTip1.SetToolTip(this.checkBoxClickToFind, resources.GetString("checkBoxClickToFind.ToolTip"));
      this.checkBoxClickToFind.UseVisualStyleBackColor = true;
      this.checkBoxClickToFind.CheckedChanged += new System.EventHandler(this.checkBox_FinderMode_CheckedChanged);

      this.buttonGear.FlatAppearance.BorderSize = 0;
      resources.ApplyResources(this.buttonGear, "buttonGear");
      this.buttonGear.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources.gear_16xLG;
      this.buttonGear.Name = "buttonGear";
      this.buttonGear.UseVisualStyleBackColor = true;
      this.buttonGear.Click += new System.EventHandler(this.buttonGear_Click);

      this.AcceptButton = this.buttonSave;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.listBoxVessels);
      this.Controls.Add(this.checkBoxSculpt);
      this.Controls.Add(this.buttonGear);
      this.Controls.Add(this.trackBarTolerance);
      this.Controls.Add(this.buttonHeart);
      this.Controls.Add(this.buttonUndo);
      this.Controls.Add(this.buttonRedo);
      this.Controls.Add(this.checkBoxErase);
      this.Controls.Add(this.checkBoxJoin);
      this.Controls.Add(this.checkBoxEndpoints);
      this.Controls.Add(this.checkBoxDrawToExtend);
      this.Controls.Add(this.checkBoxClickToFind);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonSave);
      this.Name = "VesselTools";
      ((System.ComponentModel.ISupportInitialize)(this.trackBarTolerance)).EndInit();
      this.contextMenuStripLabels.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
