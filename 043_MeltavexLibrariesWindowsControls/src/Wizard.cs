using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Libraries.WindowsControls
{
	/// <summary>
	/// This control creates a "Wizard" style form layout.
	/// It takes a list of WizardPage controls that it shows
	/// sequentially on request.
	/// 
	/// These wizard pages should be created at design time and
	/// their design view editor should be closed at run-time.
	/// The wizard provides navigation buttons to the page that
	/// should be positioned in the header of the page.
	/// </summary>
	public class Wizard : Form
	{
		/// <summary>
		/// This array holds the list of wizard pages to show
		/// when this wizard control is active. Each array item
		/// should be an instance of a class derived from the
		/// WizardPage class.
		/// </summary>
		protected WizardPage[] m_WizPages;
		
		/// <summary>
		/// Store image used for watermark.
		/// </summary>
		protected Image m_imgWatermark;
		
		/// <summary>
		/// Store image used for header.
		/// </summary>
		protected Image m_imgHeader;
		
		private int m_iCurrentPage;
		private readonly RequiredButtonsChangeHandler m_rbcHandler;
		private System.Windows.Forms.Panel m_panelHeader;
		private System.Windows.Forms.Panel m_panelButtons;
		private System.Windows.Forms.Label m_labelButtonsEdge;
		private System.Windows.Forms.Button m_btnBack;
		private System.Windows.Forms.Button m_btnNext;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.PictureBox m_pictureBoxWatermark;
		private System.Windows.Forms.PictureBox m_pictureBoxHeader;
		private System.Windows.Forms.Label m_labelHeaderTitle;
		private System.Windows.Forms.Label m_labelHeaderDescription;
		private System.Windows.Forms.Label m_labelHeaderEdge;
		private System.Windows.Forms.Button m_btnFinish;
		private System.Windows.Forms.Panel m_panelPage;
		private System.Windows.Forms.Button m_btnClose;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initialize the new Wizard instance.
		/// </summary>
		public Wizard()
		{
			InitializeComponent();
			m_btnBack.Text = m_strButtonBackText;
			m_btnNext.Text = m_strButtonNextText;
			m_btnFinish.Text = m_strButtonFinishText;
			m_btnCancel.Text = m_strButtonCancelText;
			m_btnClose.Text = m_strButtonCloseText;
			// The same delegate instance is added in ShowPage and removed in HidePage.
			m_rbcHandler = RequiredButtonsChangeCallback;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard));
			this.m_panelHeader = new System.Windows.Forms.Panel();
			this.m_labelHeaderDescription = new System.Windows.Forms.Label();
			this.m_labelHeaderTitle = new System.Windows.Forms.Label();
			this.m_pictureBoxHeader = new System.Windows.Forms.PictureBox();
			this.m_panelButtons = new System.Windows.Forms.Panel();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_btnNext = new System.Windows.Forms.Button();
			this.m_btnBack = new System.Windows.Forms.Button();
			this.m_btnClose = new System.Windows.Forms.Button();
			this.m_btnFinish = new System.Windows.Forms.Button();
			this.m_labelButtonsEdge = new System.Windows.Forms.Label();
			this.m_pictureBoxWatermark = new System.Windows.Forms.PictureBox();
			this.m_labelHeaderEdge = new System.Windows.Forms.Label();
			this.m_panelPage = new System.Windows.Forms.Panel();
			this.m_panelHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxHeader)).BeginInit();
			this.m_panelButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxWatermark)).BeginInit();
			this.SuspendLayout();
			// 
			// m_panelHeader
			// 
			this.m_panelHeader.BackColor = System.Drawing.SystemColors.Window;
			this.m_panelHeader.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                        this.m_labelHeaderDescription,
                                                                                        this.m_labelHeaderTitle,
                                                                                        this.m_pictureBoxHeader});
			resources.ApplyResources(this.m_panelHeader, "m_panelHeader");
			this.m_panelHeader.Name = "m_panelHeader";
			// 
			// m_labelHeaderDescription
			// 
			this.m_labelHeaderDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.m_labelHeaderDescription, "m_labelHeaderDescription");
			this.m_labelHeaderDescription.Name = "m_labelHeaderDescription";
			// 
			// m_labelHeaderTitle
			// 
			this.m_labelHeaderTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.m_labelHeaderTitle, "m_labelHeaderTitle");
			this.m_labelHeaderTitle.Name = "m_labelHeaderTitle";
			// 
			// m_pictureBoxHeader
			// 
			resources.ApplyResources(this.m_pictureBoxHeader, "m_pictureBoxHeader");
			this.m_pictureBoxHeader.Name = "m_pictureBoxHeader";
			this.m_pictureBoxHeader.TabStop = false;
			// 
			// m_panelButtons
			// 
			this.m_panelButtons.BackColor = System.Drawing.SystemColors.Control;
			this.m_panelButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.m_btnCancel,
                                                                                         this.m_btnNext,
                                                                                         this.m_btnBack,
                                                                                         this.m_btnClose,
                                                                                         this.m_btnFinish});
			resources.ApplyResources(this.m_panelButtons, "m_panelButtons");
			this.m_panelButtons.Name = "m_panelButtons";
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.HandleCancel);
			// 
			// m_btnNext
			// 
			resources.ApplyResources(this.m_btnNext, "m_btnNext");
			this.m_btnNext.Name = "m_btnNext";
			this.m_btnNext.Click += new System.EventHandler(this.HandleNext);
			// 
			// m_btnBack
			// 
			resources.ApplyResources(this.m_btnBack, "m_btnBack");
			this.m_btnBack.Name = "m_btnBack";
			this.m_btnBack.Click += new System.EventHandler(this.HandleBack);
			// 
			// m_btnClose
			// 
			resources.ApplyResources(this.m_btnClose, "m_btnClose");
			this.m_btnClose.Name = "m_btnClose";
			this.m_btnClose.Click += new System.EventHandler(this.HandleClose);
			// 
			// m_btnFinish
			// 
			resources.ApplyResources(this.m_btnFinish, "m_btnFinish");
			this.m_btnFinish.Name = "m_btnFinish";
			this.m_btnFinish.Click += new System.EventHandler(this.HandleFinish);
			// 
			// m_labelButtonsEdge
			// 
			this.m_labelButtonsEdge.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.m_labelButtonsEdge, "m_labelButtonsEdge");
			this.m_labelButtonsEdge.Name = "m_labelButtonsEdge";
			// 
			// m_pictureBoxWatermark
			// 
			resources.ApplyResources(this.m_pictureBoxWatermark, "m_pictureBoxWatermark");
			this.m_pictureBoxWatermark.Name = "m_pictureBoxWatermark";
			this.m_pictureBoxWatermark.TabStop = false;
			// 
			// m_labelHeaderEdge
			// 
			this.m_labelHeaderEdge.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.m_labelHeaderEdge, "m_labelHeaderEdge");
			this.m_labelHeaderEdge.Name = "m_labelHeaderEdge";
			// 
			// m_panelPage
			// 
			resources.ApplyResources(this.m_panelPage, "m_panelPage");
			this.m_panelPage.Name = "m_panelPage";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_btnCancel;
			this.ControlBox = false;
			this.Controls.Add(this.m_panelPage);
			this.Controls.Add(this.m_labelHeaderEdge);
			this.Controls.Add(this.m_pictureBoxWatermark);
			this.Controls.Add(this.m_panelHeader);
			this.Controls.Add(this.m_labelButtonsEdge);
			this.Controls.Add(this.m_panelButtons);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Wizard";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.HandleLoad);
			this.m_panelHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxHeader)).EndInit();
			this.m_panelButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxWatermark)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// Get/Set an array of pages to show in the wizard.
		/// </summary>
		[Description("The wizard pages to show.")]
		[Category("Wizard")]
		public virtual WizardPage[] WizardPages {
			get
			{
				// A null array is replaced by an empty one, which is stored, so this getter never
				// returns null.
				if( m_WizPages == null )
				{m_WizPages = new WizardPage[0];}
				return m_WizPages;
			}
			set
			{
				m_WizPages = value;
			}
		}

		/// <summary>
		/// Get/set the image to show in the wizard header.
		/// </summary>
		[Description("The image to show in the header.")]
		[Category("Wizard")]
		public Image HeaderImage{
			get
			{
				return m_pictureBoxHeader.Image;
			}
			set
			{
				m_pictureBoxHeader.Image = value;
			}
		}

		/// <summary>
		/// Get/set the image to show when the wizard header is not visible.
		/// </summary>
		[Description("The watermark to show when the header is not visible.")]
		[Category("Wizard")]
		public Image Watermark{
			get
			{
				return m_pictureBoxWatermark.Image;
			}
			set
			{
				m_pictureBoxWatermark.Image = value;
			}
		}

		/// <summary>
		/// Step backwards in the wizard page list.
		/// </summary>
		private void HandleBack(object sender,EventArgs e){
			if(m_WizPages[m_iCurrentPage].Back()){
				HidePage(m_iCurrentPage);
				// The index moves only after the page agrees. The old page is detached before the
				// next one is shown.
				ShowPage(--m_iCurrentPage);
			}
		}

		/// <summary>
		/// Step forwards in the wizard page list.
		/// </summary>
		private void HandleNext(object sender,EventArgs e){
			if(m_WizPages[m_iCurrentPage].Next()){
				HidePage(m_iCurrentPage);
				ShowPage(++m_iCurrentPage);
			}
		}

		/// <summary>
		/// Indicate the wizard is complete.
		/// </summary>
		private void HandleFinish(object sender,EventArgs e){
			if(m_WizPages[m_iCurrentPage].Finish()){
				DialogResult = DialogResult.OK;
				Close();
			}
		}
		
		/// <summary>
		/// Indicate the wizard is canceled.
		/// </summary>
		private void HandleCancel(object sender,EventArgs e){
			// The Cancel button carries DialogResult.Cancel, which would close the modal form on
			// its own. Resetting to None keeps the form open when the page's Cancel returns false.
			DialogResult = DialogResult.None;
			if(m_WizPages[m_iCurrentPage].Cancel()){
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		/// <summary>
		/// Allow the page to handle its close button.
		/// </summary>
		private void HandleClose(object sender,EventArgs e){
			if(m_WizPages[m_iCurrentPage].Close()){
				DialogResult = DialogResult.OK;
				Close();
			}
		}
		
		/// <summary>
		/// Add the wizard pages to the wizard layout.
		/// </summary>
		private void HandleLoad(object sender,EventArgs e){
			// The bold title font keeps the family and size that came from the resources.
			m_labelHeaderTitle.Font = new Font(m_labelHeaderTitle.Font.FontFamily.Name,m_labelHeaderTitle.Font.Size,FontStyle.Bold);
			// Every page starts hidden and fills the page panel. Only ShowPage makes one visible.
			foreach(WizardPage wpage in m_WizPages){
				wpage.Visible = false;
				wpage.Dock = DockStyle.Fill;
				m_panelPage.Controls.Add(wpage);
			}//next
			// With no pages nothing is shown and the buttons keep their initial state.
			if(m_WizPages.Length > 0){
				ShowPage(0);
			}
		}
		
		/// <summary>
		/// Update the buttons when a page changes its required buttons.
		/// </summary>
		private void RequiredButtonsChangeCallback(object page){
			// The buttons follow whichever page raised the event. Other senders are ignored.
			WizardPage wp = page as WizardPage;
			if(wp != null){
				SwitchPage(wp);
			}
		}
		
		/// <summary>
		/// Display a wizard page in the wizard layout.
		/// </summary>
		private void ShowPage(int pageno){
			WizardPage wpage = m_WizPages[pageno];
			bool showheader = wpage.ShowHeader;
			m_pictureBoxWatermark.Visible = !showheader;
			m_labelHeaderDescription.Visible = showheader;
			m_labelHeaderEdge.Visible = showheader;
			m_labelHeaderTitle.Visible = showheader;
			m_panelHeader.Visible = showheader;
			m_pictureBoxHeader.Visible = showheader;
			m_labelHeaderTitle.Text =  showheader? wpage.HeaderTitle : "";
			m_labelHeaderDescription.Text = showheader ? wpage.HeaderDescription : "";
			
			// The first page never gets Back and the last never gets Next, whatever the page set.
			// With a single page only the Back rule applies. These setters fire before the handler
			// is attached, so SwitchPage below applies them.
			if(pageno == 0){wpage.ShowButtonBack = false;}
			else if(pageno == m_WizPages.Length - 1){wpage.ShowButtonNext = false;}
			
			// Only the shown page is subscribed, because HidePage detaches it again. So only the
			// current page's button changes reach the wizard.
			wpage.RequiredButtonsChanged += m_rbcHandler;
			SwitchPage(wpage);
			
			(AcceptButton as Button).Focus();
			
			// Enabled is restored together with Visible, since HidePage clears both.
			wpage.Visible = wpage.Enabled = true;
			// Activate is posted rather than called, so it runs after the page is visible and the
			// current message has been handled.
			BeginInvoke(new MethodInvoker(wpage.Activate));
		}

		/// <summary>
		/// Swith the visible buttons to match the
		/// requested set (button state) of the given page.
		/// </summary>
		private void SwitchPage(WizardPage page){
			m_btnBack.Enabled = page.ShowButtonBack;
			m_btnCancel.Enabled = page.ShowButtonCancel;
			m_btnNext.Visible = page.ShowButtonNext;
			m_btnNext.Enabled = page.EnableButtonNext;
			m_btnFinish.Visible = m_btnFinish.Enabled = page.ShowButtonFinish;
			m_btnClose.Visible = m_btnClose.Enabled = page.ShowButtonClose;
			// Hidden buttons lose their caption. It is restored from the static text when the page
			// shows them again.
			m_btnNext.Text = page.ShowButtonNext ? m_strButtonNextText : "";
			m_btnFinish.Text = page.ShowButtonFinish ? m_strButtonFinishText : "";
			m_btnClose.Text = page.ShowButtonClose ? m_strButtonCloseText : "";
			
			// Enter goes to the first shown button of Next, Finish and Close. If none is shown,
			// the previous AcceptButton stays.
			if(page.ShowButtonNext){
				AcceptButton = m_btnNext;
			}else if(page.ShowButtonFinish){
				AcceptButton = m_btnFinish;
			}else if(page.ShowButtonClose){
				AcceptButton = m_btnClose;
			}
		}
		
		/// <summary>
		/// Hide the page during the page switch.
		/// </summary>
		private void HidePage(int pageno){
			// A negative index is ignored.
			if(pageno < 0){return;}
			WizardPage wpage = m_WizPages[pageno];
			wpage.RequiredButtonsChanged -= m_rbcHandler;
			wpage.Visible = wpage.Enabled = false;
		}
		
		
		
		/// <summary>
		/// The texts are static and shared by every wizard. The constructor copies them onto the
		/// buttons.
		/// </summary>
		private static string m_strButtonBackText = Strings.R_Wizard0005;
		private static string m_strButtonNextText = Strings.R_Wizard0002;
		private static string m_strButtonFinishText = Strings.R_Wizard0003;
		private static string m_strButtonCancelText = Strings.R_Wizard0004;
		private static string m_strButtonCloseText = Strings.R_Wizard0001;
	}
}
