using System;
using System.Windows.Forms;
using System.ComponentModel;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Libraries.WindowsControls
{
	/// <summary>
	/// Wizard Page.
	/// This is a page layout for the wizard. It has dummy methods
	/// to activate the buttons (back, next, etc.) based on the state
	/// of the Wizard Page. 
	/// </summary>
    public class WizardPage : UserControl
    {
	    #region Events
	    
        /// <summary>
        /// The field is null while no handler is attached.
        /// </summary>
        private RequiredButtonsChangeHandler m_vRequiredButtonsChanged;
        public virtual event RequiredButtonsChangeHandler RequiredButtonsChanged
        {
            // Lock-free add: combine the handler onto a snapshot of the field, then publish it
            // only if the field still holds that snapshot. Otherwise retry with the value
            // CompareExchange returned, so concurrent adds are not lost.
            add
            {
                RequiredButtonsChangeHandler vOrig;
                RequiredButtonsChangeHandler vNew = m_vRequiredButtonsChanged;
                do
                {
                    vOrig = vNew;
                    RequiredButtonsChangeHandler vPre = 
                        (RequiredButtonsChangeHandler)Delegate.Combine(
							vOrig, value);
                    vNew = System.Threading.Interlocked.CompareExchange(
						ref m_vRequiredButtonsChanged, vPre, vOrig);
                }
                while (vNew != vOrig);
            }
            // The same retry loop, using Delegate.Remove. Removing a handler that is not in the
            // list leaves it unchanged. Removing the last one sets the field to null.
            remove
            {
                RequiredButtonsChangeHandler vOrig;
                RequiredButtonsChangeHandler vNew = m_vRequiredButtonsChanged;
                do
                {
                    vOrig = vNew;
                    RequiredButtonsChangeHandler vPre = 
                        (RequiredButtonsChangeHandler)Delegate.Remove(
							vOrig, value);
                    vNew = System.Threading.Interlocked.CompareExchange(
						ref m_vRequiredButtonsChanged, vPre, vOrig);
                }
                while (vNew != vOrig);
            }
        }
        #endregion Events
        
		/// <summary>
		/// Both texts start empty, so the header labels receive an empty string rather than null.
		/// </summary>
		private string m_strHeaderTitle = "";
		private string m_strHeaderDescription = "";
        
        /// <summary>
        /// By default a page is a middle step: Back, Next and Cancel are shown and Next is enabled.
        /// Finish and Close are hidden.
        /// </summary>
        private bool m_bShowHeader = true;
        private bool m_bShowButtonBack = true;
        private bool m_bShowButtonNext = true;
        private bool m_bShowButtonFinish = false;
        private bool m_bShowButtonCancel = true;
        private bool m_bShowButtonClose = false;
        private bool m_bEnableButtonNext = true;
        
        private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Initialize the new WizardPage instance.
		/// </summary>
        public WizardPage()
        {
            InitializeComponent();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPage));
			this.SuspendLayout();
			// 
			// WizardPage
			// 
			this.Name = "WizardPage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

        }
        #endregion
        
	   /// <summary>
	   /// Get/set whether to show the header when
	   /// this page is active in the Wizard.
	   /// </summary>
	   [Description("Whether to show the header when this page is active.")]
	   public virtual bool ShowHeader {
		get{
			return m_bShowHeader;
		}
		set{
			// ShowHeader raises no event. A change made while the page is shown appears only the
			// next time the wizard shows this page.
			m_bShowHeader = value;
		}
	   }
       
       /// <summary>
       /// Get/set whether the back button is visible when
       /// this page is active in the wizard.
       /// </summary>
       [Description("Whether to show the back button when this page is active.")]
	   public virtual bool ShowButtonBack {
		get	{
			return m_bShowButtonBack;
		}
		set	{
			m_bShowButtonBack = value;
            // Every button setter raises RequiredButtonsChanged, even when the value is unchanged.
            // The wizard then refreshes all of its buttons from this page.
            PerformRequiredButtonsChange();
		}
	   }
       
       /// <summary>
       /// Get/set whether the next button should be enabled when
       /// this page is active in the wizard.
       /// </summary>
       [Description("Whether to show the next button when this page is active.")]
	   public virtual bool EnableButtonNext {
		get	{
			return m_bEnableButtonNext;
		}
		set	{
			// This controls only whether Next is enabled. Whether Next is visible comes from
			// ShowButtonNext.
			m_bEnableButtonNext = value;
            PerformRequiredButtonsChange();
		}
	   }
       
       /// <summary>
       /// Get/set whether the next button is visible when
       /// this page is active in the wizard.
       /// </summary>
       [Description("Whether to show the next button when this page is active.")]
	   public virtual bool ShowButtonNext {
		get	{
			return m_bShowButtonNext;
		}
		set	{
			m_bShowButtonNext = value;
            PerformRequiredButtonsChange();
		}
	   }
       
       /// <summary>
       /// Get/set whether the finish button is visible when
       /// this page is active in the wizard.
       /// </summary>
       [Description("Whether to show the finish button when this page is active.")]
	   public virtual bool ShowButtonFinish {
		get	{
			return m_bShowButtonFinish;
		}
		set	{
			m_bShowButtonFinish = value;
            PerformRequiredButtonsChange();
		}
	   }
       
       /// <summary>
       /// Get/set whether the cancel button is visible when
       /// this page is active in the wizard.
       /// </summary>
       [Description("Whether to show the cancel button when this page is active.")]
	   public virtual bool ShowButtonCancel {
		get	{
			return m_bShowButtonCancel;
		}
		set	{
			m_bShowButtonCancel = value;
            PerformRequiredButtonsChange();
		}
	   }
       
       /// <summary>
       /// Get/set whether the close button is visible when
       /// this page is active in the wizard.
       /// </summary>
       [Description("Whether to show the close button when this page is active.")]
	   public virtual bool ShowButtonClose {
		get	{
			return m_bShowButtonClose;
		}
		set	{
			m_bShowButtonClose = value;
            PerformRequiredButtonsChange();
		}
	   }
	   
	   /// <summary>
	   /// Called when this page is activated in the wizard.
	   /// </summary>
	   public virtual void Activate(){}
	   
	   /// <summary>
	   /// Called when a back button is pressed. Return true to
	   /// allow the back navigation or false to cancel it.
	   /// </summary>
       public virtual bool Back(){ return false;}
	   
	   /// <summary>
	   /// Called when the next button is clicked. Return true to
	   /// allow the next navigation or false to cancel it.
	   /// </summary>
       public virtual bool Next(){ return false;}
	   
	   /// <summary>
	   /// Called when the finish button is clicked. Return true to
	   /// allow the wizard to finish.
	   /// </summary>
       public virtual bool Finish() { return false;}
	   
	   /// <summary>
	   /// Called when the cancel button is clicked. Return true to
	   /// allow the wizard to cancel.
	   /// </summary>
       public virtual bool Cancel() {return true;}
	   
	   /// <summary>
	   /// Called when the close button is clicked. Return true to
	   /// allow the wizard to close.
	   /// </summary>
       public virtual bool Close() {return false;}
	   
	   /// <summary>
		/// Get/set the text to place in the Wizard header info
		/// when this page is active.
		/// </summary>
		[Description("If the header is visible, this text is displayed in the header as a page title.")]
		public virtual string HeaderTitle{
			get{
				return m_strHeaderTitle;
			}
			set{
				// The header text is read only when the wizard shows the page. Later changes are
				// not pushed to the header.
				m_strHeaderTitle = value;
			}
		}

		/// <summary>
		/// Get/set the text to place in the Wizard header info
		/// when this page is active.
		/// </summary>
		[Description("If the header is visible, this text is displayed in the header.")]
		public virtual string HeaderDescription{
			get{
				return m_strHeaderDescription;
			}
			set{
				// Like the title, this text is copied into the header only when the page is shown.
				m_strHeaderDescription = value;
			}
		}

		/// <summary>
		/// Get/set the text of this page, delegated to the base control.
		/// </summary>
		[Description("Displayed in the wizard's title bar when this page is active.")]
		public override string Text{
			get
			{
				// The property only passes through to the base control. It is overridden to carry
				// its own Description.
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}
		
		/// <summary>
		/// Run the OnRequiredButtonsChanged event.
		/// </summary>
		protected void PerformRequiredButtonsChange(){
            // The page itself is passed as the argument, so a listener can tell which page
            // changed. With no subscribers the call does nothing.
            if(m_vRequiredButtonsChanged != null){
                m_vRequiredButtonsChanged(this);
            }
		}
    }//end class

}//end namespace
