using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	public class ResizableLabeledDateTimeRangeCombo : ResizableLabeledMultiCombo<ControlItem>
	{
		DateRange comboInitialDateRange;
		private int customItemIndex = -1;
		int lastSelectedIndex = -1;

		public ResizableLabeledDateTimeRangeCombo()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the initial date range for the combo's Custom range selection.
		/// Note that this may not be the same as the date range for the actual considered results.
		/// </summary>
		public DateRange DateRange
		{
			get
			{
				return comboInitialDateRange;
			}

			set
			{
				comboInitialDateRange = value;
				// Before AddCustomItem runs there is no custom item to update. The range is still
				// stored and is used as the dialog's initial range.
				if (customItemIndex == -1) return;
				((ControlItem)ComboBox.Items[customItemIndex]).contextValue = value;
			}
		}

		/// <summary>
		/// Clears the currently selected date range
		/// </summary>
		public void ClearDateRange()
		{
			ComboBox.SelectAllItem();
		}

		#region Windows Form Designer generated code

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
			if(disposing && (components != null))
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResizableLabeledDateTimeRangeCombo));
			this.SuspendLayout();
			// 
			// m_combo
			// 
			resources.ApplyResources(this.m_combo, "m_combo");
			this.m_combo.Sorted = false;
			// 
			// ResizableLabeledDateRangeCombo
			// 
			this.Name = "ResizableLabeledDateRangeCombo";
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Event Handling

		protected override void OnSelectionChangeCommitted(object sender, EventArgs e)
		{
			if ( this.ComboBox.SelectedChanged )
			{
				// Resets the change flag so the same commit is not handled twice.
				this.ComboBox.ChangeHandled();
				if ( this.ComboBox.SelectedIndex != -1 )
				{
					if ( this.ComboBox.SelectedIndex == this.customItemIndex )
					{
						// Show custom range menu
						Meltavex.Libraries.WindowsControls.DateTimeRangeForm rangeForm = null;
						// The dialog opens without preset dates unless both ends of the stored
						// range are known.
						if ( this.comboInitialDateRange == null || !this.comboInitialDateRange.start.HasValue || !this.comboInitialDateRange.end.HasValue )
						{
							rangeForm = new Meltavex.Libraries.WindowsControls.DateTimeRangeForm();
						}
						else
						{
							rangeForm = new Meltavex.Libraries.WindowsControls.DateTimeRangeForm(
								this.comboInitialDateRange.start.Value, this.comboInitialDateRange.end.Value);
						}
						if ( DialogResult.OK == rangeForm.ShowDialog(this) )
						{
							this.ComboBox.SelectedItem.contextValue = new DateRange(rangeForm.Start, rangeForm.End);
							// The chosen range becomes the starting range the next time the custom
							// item is picked.
							this.comboInitialDateRange = new DateRange(rangeForm.Start, rangeForm.End);
						}
						else
						{
							// Reselect previously selected item, or the first item if none selected previously
							this.ComboBox.SelectedItem.contextValue = null;
							// Selecting the custom item never updates lastSelectedIndex.
							// Cancelling therefore returns to the last ordinary item, or to index
							// 0 if none was chosen yet.
							if ( this.lastSelectedIndex == -1 )
							{
								this.lastSelectedIndex = 0;
							}
							this.ComboBox.SelectedIndex = this.lastSelectedIndex;
						}
					}
					else
					{
						this.lastSelectedIndex = this.ComboBox.SelectedIndex;
					}
				}
				// Raised after both an accepted and a cancelled custom range, and for ordinary
				// selections.
				OnValueChanged(e);
			}
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Safe to call repeatedly. The custom item is added only once, and its index is remembered
		/// for selection handling.
		/// </summary>
		public void AddCustomItem()
		{
			if ( this.customItemIndex == -1 )
			{
				this.customItemIndex = this.ComboBox.Items.Add(
					new Meltavex.Libraries.WindowsControls.ControlItem(Meltavex.PACS.Common.CommonStrings.Custom, null));
			}
		}

		#endregion
	}
}
