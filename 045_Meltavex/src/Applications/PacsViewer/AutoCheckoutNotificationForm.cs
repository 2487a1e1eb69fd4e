using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// The Auto Checkout animation form.
	/// </summary>
	public class AutoCheckoutNotificationForm : NotificationForm
	{
		private System.Windows.Forms.Timer displayTimer;
		private Label label;
		private ArrayList requests = new ArrayList();
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public AutoCheckoutNotificationForm()
		{
			this.InitializeComponent();
			this.InactiveOpacity = 0.5;
		}

		/// <summary>
		/// Shows the specified notification.
		/// </summary>
		public void ShowNotification(bool checkout)
		{
			lock (this)
			{
				if (Visible)
				{
					if (checkout != this.Checkout)
					{
						this.requests.Add(checkout);
					}
				}
				else
				{
					this.Checkout = checkout;
					this.displayTimer.Interval = 1500;
					this.Show();
					this.displayTimer.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Do not edit.
		/// </summary>
		/// <param name="disposing"></param>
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AutoCheckoutNotificationForm));
			this.label = new System.Windows.Forms.Label();
			this.displayTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.ForeColor = System.Drawing.Color.White;
			this.label.Name = "label";
			// 
			// displayTimer
			// 
			this.displayTimer.Interval = 1500;
			this.displayTimer.Tick += new System.EventHandler(this.OnDisplayTimerTick);
			// 
			// AutoCheckoutNotificationForm
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "AutoCheckoutNotificationForm";
			this.ResumeLayout(false);

		}

		private bool Checkout
		{
			get { return this.label.Text == Strings.R_AutoCheckoutNotificationForm0001; }
			set
			{
				lock (this)
				{
					if (value)
					{
						this.label.Text = Strings.R_AutoCheckoutNotificationForm0001;
					}
					else
					{
						this.label.Text = Strings.R_AutoCheckoutNotificationForm0002;
					}
				}
			}
		}

		private void OnDisplayTimerTick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (this.requests.Count > 0)
				{
					this.Checkout = (bool) this.requests[0];
					this.requests.RemoveAt(0);
				}
				else
				{
					this.Hide();
					this.displayTimer.Enabled = false;
				}
			}
		}
	}
}
