/*
 * Edits the mouse click, drag and wheel mappings on a working copy, tempPrefs, which is filled
 * from the application's mouse preferences in the constructor and handed back only in OnSave. Each
 * of the three groups pairs a list box of modes with a combo box of slots. Picking a mode in a
 * list makes the combo show the slot that mode currently holds. Picking a slot in a combo assigns
 * the selected mode to it and clears that mode from every other slot, so a mode sits on at most
 * one slot. The ignoreEvent flag keeps the combo handlers from writing back while a list handler
 * moves the combo in code. A list entry whose value is null stands for the selected tool, and a
 * slot chosen for it goes to the SelectedTool slot property instead of the mode map.
 */
namespace Meltavex.Applications.PacsViewer
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Meltavex.Libraries.WindowsControls;
	using Meltavex.Libraries.DicomControls;



	/// <summary>
	/// Manages the preferences page for mouse click, drag and wheel preferences.
	/// </summary>
	public class OptionsPageMouse : OptionsPage
	{
		/// <summary>
		/// True only while a list handler sets a combo's SelectedIndex; the combo handlers return
		/// at once while it is set, so showing a mapping never changes one.
		/// </summary>
		private bool ignoreEvent = false;
		private GroupBox groupBoxMouseClick;
		private Label labelMouseClick;
		private ListBox listBoxMouseClick;
		private GroupBox groupBoxMouseDrag;
		private GroupBox groupBoxMouseWheel;
		private ComboBox comboBoxMouseClick;
		private ListBox listBoxMouseDrag;
		private Label labelMouseDrag;
		private ComboBox comboBoxMouseDrag;
		private ListBox listBoxMouseWheel;
		private Label labelMouseWheel;
		private ComboBox comboBoxMouseWheel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// All edits go to this copy; the live preferences change only when OnSave assigns it.
		/// </summary>
		private AppCore.Options.MousePreferences tempPrefs = new AppCore.Options.MousePreferences(false);

		/// <summary>
		/// Creates an OptionsPageMouse
		/// </summary>
		public OptionsPageMouse()
		{
			// Cursors on all lightboxes are reset before the page is built or the preferences are
			// copied.
			Meltavex.Pacs.PacsViewer.App.Instance.MainForm.DicomViewer.ActiveWorkspace.ResetCursorOnAllLightboxes();

			InitializeComponent();
				
			// Copying the live values into the working copy means cancelling the dialog leaves the
			// application's mouse preferences as they were.
			tempPrefs.CopyFields(Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Mouse);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
			base.Dispose( disposing );
		}
		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageMouse));
			this.groupBoxMouseClick = new System.Windows.Forms.GroupBox();
			this.listBoxMouseClick = new System.Windows.Forms.ListBox();
			this.labelMouseClick = new System.Windows.Forms.Label();
			this.comboBoxMouseClick = new System.Windows.Forms.ComboBox();
			this.groupBoxMouseDrag = new System.Windows.Forms.GroupBox();
			this.comboBoxMouseDrag = new System.Windows.Forms.ComboBox();
			this.labelMouseDrag = new System.Windows.Forms.Label();
			this.listBoxMouseDrag = new System.Windows.Forms.ListBox();
			this.groupBoxMouseWheel = new System.Windows.Forms.GroupBox();
			this.comboBoxMouseWheel = new System.Windows.Forms.ComboBox();
			this.labelMouseWheel = new System.Windows.Forms.Label();
			this.listBoxMouseWheel = new System.Windows.Forms.ListBox();
			this.groupBoxMouseClick.SuspendLayout();
			this.groupBoxMouseDrag.SuspendLayout();
			this.groupBoxMouseWheel.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxMouseClick
			// 
			resources.ApplyResources(this.groupBoxMouseClick, "groupBoxMouseClick");
			this.groupBoxMouseClick.Controls.Add(this.listBoxMouseClick);
			this.groupBoxMouseClick.Controls.Add(this.labelMouseClick);
			this.groupBoxMouseClick.Controls.Add(this.comboBoxMouseClick);
			this.groupBoxMouseClick.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxMouseClick.Name = "groupBoxMouseClick";
			this.groupBoxMouseClick.TabStop = false;
			// 
			// listBoxMouseClick
			// 
			resources.ApplyResources(this.listBoxMouseClick, "listBoxMouseClick");
			this.listBoxMouseClick.Name = "listBoxMouseClick";
			this.listBoxMouseClick.SelectedIndexChanged += new System.EventHandler(this.OnClickListSelectedIndexChanged);
			// 
			// labelMouseClick
			// 
			resources.ApplyResources(this.labelMouseClick, "labelMouseClick");
			this.labelMouseClick.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelMouseClick.Name = "labelMouseClick";
			// 
			// comboBoxMouseClick
			// 
			resources.ApplyResources(this.comboBoxMouseClick, "comboBoxMouseClick");
			this.comboBoxMouseClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMouseClick.Name = "comboBoxMouseClick";
			this.comboBoxMouseClick.Sorted = true;
			this.comboBoxMouseClick.SelectedIndexChanged += new System.EventHandler(this.OnClickComboSelectedIndexChanged);
			this.comboBoxMouseClick.SizeChanged += new System.EventHandler(this.OnComboSizeChanged);
			// 
			// groupBoxMouseDrag
			// 
			resources.ApplyResources(this.groupBoxMouseDrag, "groupBoxMouseDrag");
			this.groupBoxMouseDrag.Controls.Add(this.comboBoxMouseDrag);
			this.groupBoxMouseDrag.Controls.Add(this.labelMouseDrag);
			this.groupBoxMouseDrag.Controls.Add(this.listBoxMouseDrag);
			this.groupBoxMouseDrag.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxMouseDrag.Name = "groupBoxMouseDrag";
			this.groupBoxMouseDrag.TabStop = false;
			// 
			// comboBoxMouseDrag
			// 
			resources.ApplyResources(this.comboBoxMouseDrag, "comboBoxMouseDrag");
			this.comboBoxMouseDrag.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMouseDrag.Name = "comboBoxMouseDrag";
			this.comboBoxMouseDrag.Sorted = true;
			this.comboBoxMouseDrag.SelectedIndexChanged += new System.EventHandler(this.OnDragComboSelectedIndexChanged);
			this.comboBoxMouseDrag.SizeChanged += new System.EventHandler(this.OnComboSizeChanged);
			// 
			// labelMouseDrag
			// 
			resources.ApplyResources(this.labelMouseDrag, "labelMouseDrag");
			this.labelMouseDrag.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelMouseDrag.Name = "labelMouseDrag";
			// 
			// listBoxMouseDrag
			// 
			resources.ApplyResources(this.listBoxMouseDrag, "listBoxMouseDrag");
			this.listBoxMouseDrag.Name = "listBoxMouseDrag";
			this.listBoxMouseDrag.SelectedIndexChanged += new System.EventHandler(this.OnDragListSelectedIndexChanged);
			// 
			// groupBoxMouseWheel
			// 
			resources.ApplyResources(this.groupBoxMouseWheel, "groupBoxMouseWheel");
			this.groupBoxMouseWheel.Controls.Add(this.comboBoxMouseWheel);
			this.groupBoxMouseWheel.Controls.Add(this.labelMouseWheel);
			this.groupBoxMouseWheel.Controls.Add(this.listBoxMouseWheel);
			this.groupBoxMouseWheel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxMouseWheel.Name = "groupBoxMouseWheel";
			this.groupBoxMouseWheel.TabStop = false;
			// 
			// comboBoxMouseWheel
			// 
			resources.ApplyResources(this.comboBoxMouseWheel, "comboBoxMouseWheel");
			this.comboBoxMouseWheel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMouseWheel.Name = "comboBoxMouseWheel";
			this.comboBoxMouseWheel.SelectedIndexChanged += new System.EventHandler(this.OnWheelComboSelectedIndexChanged);
			this.comboBoxMouseWheel.SizeChanged += new System.EventHandler(this.OnComboSizeChanged);
			// 
			// labelMouseWheel
			// 
			resources.ApplyResources(this.labelMouseWheel, "labelMouseWheel");
			this.labelMouseWheel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelMouseWheel.Name = "labelMouseWheel";
			// 
			// listBoxMouseWheel
			// 
			resources.ApplyResources(this.listBoxMouseWheel, "listBoxMouseWheel");
			this.listBoxMouseWheel.Name = "listBoxMouseWheel";
			this.listBoxMouseWheel.SelectedIndexChanged += new System.EventHandler(this.OnWheelListSelectedIndexChanged);
			// 
			// OptionsPageMouse
			// 
			this.Controls.Add(this.groupBoxMouseWheel);
			this.Controls.Add(this.groupBoxMouseDrag);
			this.Controls.Add(this.groupBoxMouseClick);
			this.Name = "OptionsPageMouse";
			resources.ApplyResources(this, "$this");
			this.Title = Strings.R_OptionsPageMouse0001;
			this.Load += new System.EventHandler(this.OnLoad);
			this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
			this.groupBoxMouseClick.ResumeLayout(false);
			this.groupBoxMouseDrag.ResumeLayout(false);
			this.groupBoxMouseWheel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void FillControls()
		{
			// populate comboBoxMouseClick
			foreach (DicomImageControl.ClickSlot slot in Enum.GetValues(typeof(DicomImageControl.ClickSlot)))
			{
				// The click and drag combos are Sorted, so their item order is alphabetical rather
				// than enum order; the handlers therefore find a slot's item by comparing
				// contextValue, never by using the slot as an index.
				comboBoxMouseClick.Items.Add( new ControlItem( slot.ToString(), slot ) );
			}

			// populate comboBoxMouseDrag
			foreach (DicomImageControl.DragSlot slot in Enum.GetValues(typeof(DicomImageControl.DragSlot)))
			{
				comboBoxMouseDrag.Items.Add( new ControlItem( slot.ToString(), slot ) );
			}

			// populate comboBoxMouseWheel
			foreach (DicomViewer.MouseWheelProperties.MouseWheelSlot slot in Enum.GetValues(typeof(DicomViewer.MouseWheelProperties.MouseWheelSlot)))
			{				
				comboBoxMouseWheel.Items.Add( new ControlItem( slot.ToString(), slot ) );
			}

			// populate listBoxMouseClick
			foreach( DicomViewer.ImageControl.ImageClickMode clickMode in Enum.GetValues( typeof( DicomViewer.ImageControl.ImageClickMode ) ) )
			{
				// NONE gets no list entry, so no mode can be cleared by picking it in a list.
				if( clickMode != DicomViewer.ImageControl.ImageClickMode.NONE )
				{
					listBoxMouseClick.Items.Add( new ControlItem( EnumRes.GetEnumLocaleName( clickMode ), clickMode ) );
				}
			}
			// add an item for the selected tool
			listBoxMouseClick.Items.Add( new ControlItem( Strings.R_OptionsPageMouse0002, null ) );

			// populate listBoxMouseDrag
			foreach( DicomViewer.ImageControl.ImageDragMode dragMode in Enum.GetValues( typeof( DicomViewer.ImageControl.ImageDragMode ) ) )
			{
				if( dragMode != DicomViewer.ImageControl.ImageDragMode.NONE )
				{
					listBoxMouseDrag.Items.Add( new ControlItem( EnumRes.GetEnumLocaleName( dragMode ), dragMode ) );
				}
			}
			// add an item for the selected tool
			listBoxMouseDrag.Items.Add( new ControlItem( Strings.R_OptionsPageMouse0003, null ) );

			// populate listBoxMouseWheel
			foreach( DicomViewer.MouseWheelProperties.MouseWheelMode wheelMode in Enum.GetValues( typeof( DicomViewer.MouseWheelProperties.MouseWheelMode ) ) )
			{
				if( wheelMode != DicomViewer.MouseWheelProperties.MouseWheelMode.NONE )
				{
					// The wheel list gets no selected-tool entry after this loop, unlike the click
					// and drag lists.
					listBoxMouseWheel.Items.Add( new ControlItem( EnumRes.GetEnumLocaleName( wheelMode ), wheelMode ) );
				}
			}
		}

		private void OnLoad(object sender, EventArgs e)
		{
			FillControls();
		}
		/// <summary>
		/// Assigns the working copy to the application's mouse preferences; edits made on this page
		/// reach the application only through this step.
		/// </summary>
		public override void OnSave(object sender, CancelEventArgs e)
		{
			Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Mouse = this.tempPrefs;
		}
		private void OnSizeChanged(object sender, EventArgs e)
		{
			// The 40 pixels cover the two 10-pixel gaps set below plus 20 more; for a width of
			// 640, each group is (640 - 40) / 3 = 200 wide, and integer division gives 200 for 641
			// as well.
			groupBoxMouseClick.Width 
				= groupBoxMouseDrag.Width 
				= groupBoxMouseWheel.Width 
				= (Width - 40) /3;

			// Each group is placed right after the one before it, so the widths must be set before
			// these lines read Right.
			groupBoxMouseDrag.Left = groupBoxMouseClick.Right + 10;
			groupBoxMouseWheel.Left = groupBoxMouseDrag.Right + 10;
		}

		private void OnClickListSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A cleared selection leaves the combo as it is.
			if (listBoxMouseClick.SelectedIndex == -1)
			{
				return;
			}

			ControlItem item = (ControlItem) listBoxMouseClick.SelectedItem;
			DicomImageControl.ClickMode mode;

			DicomImageControl.ClickSlot selectedSlot = default(DicomImageControl.ClickSlot);
			if( item.contextValue == null )
			{
				// The selected-tool entry shows the slot stored for the tool rather than searching
				// the mode map.
				selectedSlot = tempPrefs.SelectedToolClickSlot;
			}
			else
			{
				mode = (DicomImageControl.ClickMode) item.contextValue;

				// The mode map is scanned slot by slot, casting each index to a ClickSlot; the
				// first slot holding the mode wins. If no slot holds it, selectedSlot stays at the
				// enum's zero value and the combo shows that slot.
				for (int i = 0; i < tempPrefs.GetNumClickModes(); i++)
				{
					if (tempPrefs.GetClickMode((DicomImageControl.ClickSlot) i) == mode)
					{
						selectedSlot = (DicomImageControl.ClickSlot)i;
						break;
					}
				}
			}

			// If no combo item carries the slot, -1 clears the combo's selection.
			int itemIndex = -1;

			for (int i = 0; i < comboBoxMouseClick.Items.Count; i++)
			{
				ControlItem cbItem = (ControlItem) comboBoxMouseClick.Items[i];
				if (selectedSlot == (DicomImageControl.ClickSlot) cbItem.contextValue)
				{
					itemIndex = i;
					break;
				}
			}

			ignoreEvent = true;
			comboBoxMouseClick.SelectedIndex = itemIndex;
			// Pending messages are pumped while the flag is still set, so any combo events raised
			// by this change are also ignored.
			Application.DoEvents();
			ignoreEvent = false;
		}

		/// <summary>
		/// Sets every slot that currently holds the mode to None; for a mode on slot 2, moving it
		/// to slot 4 clears slot 2 here before slot 4 is set.
		/// </summary>
		private void ClearClickMapSlot(DicomImageControl.ClickMode mode )
		{
			for (int i = 0; i < tempPrefs.GetNumClickModes(); i++)
			{
				if (tempPrefs.GetClickMode( (DicomImageControl.ClickSlot) i) == mode)
				{
					tempPrefs.SetClickMode((DicomImageControl.ClickSlot) i, DicomImageControl.ClickMode.None);
				}
			}
		}

		private void OnClickComboSelectedIndexChanged(object sender, System.EventArgs e)
		{			
			if (ignoreEvent)
			{ 
				return;
			}

			if (comboBoxMouseClick.SelectedIndex == -1)
			{
				return;
			}

            DicomImageControl.ClickSlot selectedSlot =
				(DicomImageControl.ClickSlot) ((ControlItem) comboBoxMouseClick.SelectedItem).contextValue;
            
			// With no list entry selected, a combo change records nothing.
			if (listBoxMouseClick.SelectedIndex != -1)
			{
				ControlItem item = (ControlItem) listBoxMouseClick.SelectedItem;

                if (item.contextValue != null)
				{
                    DicomImageControl.ClickMode mode = (DicomImageControl.ClickMode)item.contextValue;

					// clear any other mapping with the same
					// client strategy, then add this mapping
					ClearClickMapSlot(mode);
                    tempPrefs.SetClickMode(selectedSlot, mode);
				}
				else
				{
					// For the selected-tool entry only the tool's slot changes; modes already
					// mapped to that slot keep it.
					tempPrefs.SelectedToolClickSlot = selectedSlot;
				}
			}
		}

		private void OnDragListSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listBoxMouseDrag.SelectedIndex == -1)
			{
				return;
			}

			ControlItem item = (ControlItem) listBoxMouseDrag.SelectedItem;
			// Starts at NONE so the cast below is the only way mode takes a value; for the
			// selected-tool entry it stays NONE.
			DicomViewer.ImageControl.ImageDragMode mode = DicomViewer.ImageControl.ImageDragMode.NONE;

			DicomImageControl.DragSlot selectedSlot = default(DicomImageControl.DragSlot);
			if( item.contextValue == null )
			{
				selectedSlot = tempPrefs.SelectedToolDragSlot;
			}
			else
			{
				mode = (DicomViewer.ImageControl.ImageDragMode) item.contextValue;

				for (int i = 0; i < tempPrefs.GetNumDragModes(); i++)
				{
					// The list holds ImageDragMode values, while the preferences store DragMode,
					// so each comparison and assignment casts between the two.
					if (tempPrefs.GetDragMode((DicomImageControl.DragSlot) i) == (DicomImageControl.DragMode) mode)
					{
						selectedSlot = (DicomImageControl.DragSlot)i;
						break;
					}
				}
			}

			int itemIndex = -1;

			for (int i = 0; i < comboBoxMouseDrag.Items.Count; i++)
			{
				ControlItem cbItem = (ControlItem) comboBoxMouseDrag.Items[i];
				if (selectedSlot == (DicomImageControl.DragSlot) cbItem.contextValue)
				{
					itemIndex = i;
					break;
				}
			}

			ignoreEvent = true;
			comboBoxMouseDrag.SelectedIndex = itemIndex;
			Application.DoEvents();
			ignoreEvent = false;
		}

		private void ClearDragMapSlot(DicomViewer.ImageControl.ImageDragMode mode )
		{
			for (int i = 0; i < tempPrefs.GetNumDragModes(); i++)
			{
				if (tempPrefs.GetDragMode( (DicomImageControl.DragSlot) i)  == (DicomImageControl.DragMode) mode)
				{
					tempPrefs.SetDragMode((DicomImageControl.DragSlot) i, DicomImageControl.DragMode.None );
				}
			}
		}

		private void OnDragComboSelectedIndexChanged(object sender, System.EventArgs e)
		{			
			if (ignoreEvent)
			{ 
				return;
			}

			if (comboBoxMouseDrag.SelectedIndex == -1)
			{
				return;
			}

			DicomImageControl.DragSlot selectedSlot =
				(DicomImageControl.DragSlot) ((ControlItem) comboBoxMouseDrag.SelectedItem).contextValue;
            
			if (listBoxMouseDrag.SelectedIndex != -1)
			{
				ControlItem item = (ControlItem) listBoxMouseDrag.SelectedItem;

                if (item.contextValue != null)
				{
                    DicomViewer.ImageControl.ImageDragMode mode = (DicomViewer.ImageControl.ImageDragMode)item.contextValue;

					// clear any other mapping with the same
					// client strategy, then add this mapping
					ClearDragMapSlot(mode);
                    tempPrefs.SetDragMode(selectedSlot, (DicomImageControl.DragMode) mode);
				}
				else
				{
					tempPrefs.SelectedToolDragSlot = selectedSlot;
				}
			}
		}


		private void OnWheelListSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listBoxMouseWheel.SelectedIndex == -1)
			{
				return;
			}

			ControlItem item = (ControlItem) listBoxMouseWheel.SelectedItem;
			DicomViewer.MouseWheelProperties.MouseWheelMode mode;

			// Starting at NONE means a mode found on no slot makes the combo show the NONE item,
			// which the wheel combo includes because FillControls skips NONE only for modes.
			DicomViewer.MouseWheelProperties.MouseWheelSlot selectedSlot = DicomViewer.MouseWheelProperties.MouseWheelSlot.NONE;
			if( item.contextValue == null )
			{
				selectedSlot = tempPrefs.SelectedToolWheelSlot;
			}
			else
			{
				mode = (DicomViewer.MouseWheelProperties.MouseWheelMode) item.contextValue;

				// Wheel slots are walked through the enum's values instead of a count, so this
				// lookup does not rely on the slots being numbered from zero.
				foreach(DicomViewer.MouseWheelProperties.MouseWheelSlot cur in Enum.GetValues(typeof(DicomViewer.MouseWheelProperties.MouseWheelSlot)))
				{
					if (tempPrefs.GetWheelMode( cur ) == mode)
					{
						selectedSlot = cur;
						break;
					}
				}
			}

			int itemIndex = -1;

			for (int i = 0; i < comboBoxMouseWheel.Items.Count; i++)
			{
				ControlItem cbItem = (ControlItem) comboBoxMouseWheel.Items[i];
				if (selectedSlot == (DicomViewer.MouseWheelProperties.MouseWheelSlot) cbItem.contextValue)
				{
					itemIndex = i;
					break;
				}
			}

			ignoreEvent = true;
			comboBoxMouseWheel.SelectedIndex = itemIndex;
			Application.DoEvents();
			ignoreEvent = false;
		}

		private void ClearWheelMapSlot(DicomViewer.MouseWheelProperties.MouseWheelMode mode )
		{
			foreach(DicomViewer.MouseWheelProperties.MouseWheelSlot cur in Enum.GetValues(typeof(DicomViewer.MouseWheelProperties.MouseWheelSlot)))
			{
				if (tempPrefs.GetWheelMode(cur) == mode)
				{
					tempPrefs.SetWheelMode(cur, DicomViewer.MouseWheelProperties.MouseWheelMode.NONE);
				}
			}
		}

		private void OnWheelComboSelectedIndexChanged(object sender, System.EventArgs e)
		{			
			if (ignoreEvent)
			{ 
				return;
			}

			if (comboBoxMouseWheel.SelectedIndex == -1)
			{
				return;
			}

			DicomViewer.MouseWheelProperties.MouseWheelSlot selectedSlot =
				(DicomViewer.MouseWheelProperties.MouseWheelSlot) ((ControlItem) comboBoxMouseWheel.SelectedItem).contextValue;
            
			if (listBoxMouseWheel.SelectedIndex != -1)
			{
				ControlItem item = (ControlItem) listBoxMouseWheel.SelectedItem;

                if (item.contextValue != null)
				{
					DicomViewer.MouseWheelProperties.MouseWheelMode mode = (DicomViewer.MouseWheelProperties.MouseWheelMode)item.contextValue;

					// clear any other mapping with the same
					// client strategy, then add this mapping
					ClearWheelMapSlot(mode);
                    tempPrefs.SetWheelMode(selectedSlot, mode);
				}
				else
				{
					tempPrefs.SelectedToolWheelSlot = selectedSlot;
				}
			}
		}

		private void OnComboSizeChanged(object sender, EventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			
			if (comboBox == null)
			{ 
				return;
			}
			
			// All three combos share this handler; integer division comes first, so a width of 151
			// gives 151 / 2 * 3 = 75 * 3 = 225, the same as a width of 150.
			comboBox.DropDownWidth = comboBox.Width / 2 * 3;
		}

	}
}
