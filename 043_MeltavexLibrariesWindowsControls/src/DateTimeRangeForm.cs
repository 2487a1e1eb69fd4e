/*
 * Dialog for picking a start and an end, each from a date picker plus a separate time picker. The
 * constructors store the initial range and Init copies it into all four pickers, so setting Start
 * or End afterwards does not reach the pickers. On OK the date of one picker and the time of the
 * other are merged, and the range is accepted only if start is earlier than end; otherwise a
 * message is shown and the dialog stays open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace Meltavex.Libraries.WindowsControls
{
	/// <summary>
	/// Dialog for picking a date/time range.
	/// </summary>
	public class DateTimeRangeForm : Meltavex.Libraries.WindowsControls.StayOnScreenDialog
	{
        private DateTime start;
        private DateTime end;
		private System.Windows.Forms.DateTimePicker dateTimePickerStartDate;
		private System.Windows.Forms.DateTimePicker dateTimePickerStartTime;
		private System.Windows.Forms.DateTimePicker dateTimePickerEndDate;
		private System.Windows.Forms.DateTimePicker dateTimePickerEndTime;
		private System.Windows.Forms.Label labelStart;
		private System.Windows.Forms.Label labelEnd;
        private Button buttonOk;
        private Button buttonCancel;
        private System.ComponentModel.Container components = null;


        public DateTimeRangeForm()
        {
            InitializeComponent();
            this.end = DateTime.Now;
            // The default range is the last 24 hours: end is now and start is exactly one day
            // earlier.
            this.start = this.end - TimeSpan.FromDays(1.0);
            this.Init();
        }

        public DateTimeRangeForm(DateTime initStart, DateTime initEnd)
        {
            InitializeComponent();

            this.start = initStart;
            this.end = initEnd;

            this.Init();
        }


        public DateTime Start
        {
            get
            {
                return this.start;
            }
            set
            {
                this.start = value;
            }
        }

        public DateTime End
        {
            get
            {
                return this.end;
            }
            set
            {
                this.end = value;
            }
        }


        private void Init()
        {
            // pickers for start
            this.dateTimePickerStartDate.Value = this.start;
            this.dateTimePickerStartTime.Value = this.start;

            // pickers for end
            this.dateTimePickerEndDate.Value = this.end;
            this.dateTimePickerEndTime.Value = this.end;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateTimeRangeForm));
            this.dateTimePickerStartDate = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerStartTime = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerEndDate = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerEndTime = new System.Windows.Forms.DateTimePicker();
            this.labelStart = new System.Windows.Forms.Label();
            this.labelEnd = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // dateTimePickerStartDate
            // 
            resources.ApplyResources(this.dateTimePickerStartDate, "dateTimePickerStartDate");
            this.dateTimePickerStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerStartDate.Name = "dateTimePickerStartDate";
            // 
            // dateTimePickerStartTime
            // 
            resources.ApplyResources(this.dateTimePickerStartTime, "dateTimePickerStartTime");
            this.dateTimePickerStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerStartTime.Name = "dateTimePickerStartTime";
            this.dateTimePickerStartTime.ShowUpDown = true;
            // 
            // dateTimePickerEndDate
            // 
            resources.ApplyResources(this.dateTimePickerEndDate, "dateTimePickerEndDate");
            this.dateTimePickerEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerEndDate.Name = "dateTimePickerEndDate";
            // 
            // dateTimePickerEndTime
            // 
            resources.ApplyResources(this.dateTimePickerEndTime, "dateTimePickerEndTime");
            this.dateTimePickerEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerEndTime.Name = "dateTimePickerEndTime";
            this.dateTimePickerEndTime.ShowUpDown = true;
            // 
            // labelStart
            // 
            this.labelStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelStart, "labelStart");
            this.labelStart.Name = "labelStart";
            // 
            // labelEnd
            // 
            this.labelEnd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelEnd, "labelEnd");
            this.labelEnd.Name = "labelEnd";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.Ok_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // DateTimeRangeForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.labelEnd);
            this.Controls.Add(this.labelStart);
            this.Controls.Add(this.dateTimePickerEndTime);
            this.Controls.Add(this.dateTimePickerEndDate);
            this.Controls.Add(this.dateTimePickerStartTime);
            this.Controls.Add(this.dateTimePickerStartDate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DateRangeForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        private void Ok_Click(object sender, System.EventArgs e)
        {
            // Combining date from dataPicker and time from timePicker
            DateTime start = new DateTime(this.dateTimePickerStartDate.Value.Year,
                this.dateTimePickerStartDate.Value.Month,
                this.dateTimePickerStartDate.Value.Day,
                this.dateTimePickerStartTime.Value.Hour,
                this.dateTimePickerStartTime.Value.Minute,
                this.dateTimePickerStartTime.Value.Second,
                DateTimeKind.Local);
            // The end gets 999 ms while the start gets 0. So picking the same date and the same
            // time, such as 09:00:00, for both still gives start < end and is accepted.
            DateTime end = new DateTime(this.dateTimePickerEndDate.Value.Year,
                this.dateTimePickerEndDate.Value.Month,
                this.dateTimePickerEndDate.Value.Day,
                this.dateTimePickerEndTime.Value.Hour,
                this.dateTimePickerEndTime.Value.Minute,
                this.dateTimePickerEndTime.Value.Second,
                999,
                DateTimeKind.Local);
            
            if (start < end)
            {
                // Start and End change only when the range is valid.
                this.start = start;
                this.end = end;
            }
            else
            {
                MessageBox.Show(this, Strings.R_DateRangeForm0001);
                // buttonOk's DialogResult OK would close the form after this handler; resetting it
                // to None keeps the dialog open.
                this.DialogResult = DialogResult.None;
            }
        }


        protected override void OnLoad(EventArgs e)
        {
            // Centres the form on the mouse pointer: a 400x200 form with the pointer at (1000,
            // 500) is placed at (800, 400).
            this.Location = new Point(
                Control.MousePosition.X - (this.Width / 2),
                Control.MousePosition.Y - (this.Height / 2));
        }
	}
}
