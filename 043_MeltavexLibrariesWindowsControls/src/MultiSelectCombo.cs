using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Drawing.Drawing2D;

using Meltavex.Libraries.WindowsControls.Win32;
namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// This is a Multiselect Combo box that allows you to have a check list (if you wish) and also
    /// can be used to normally.   See code examples for useage.
    /// </summary>
    /// <example>
    /// <code>    
    ///   MultiSelectCombo&lt;string&gt; msListBox = new MultiSelectCombo&lt;string&gt;();
    ///   msListBox.IsCheckListCombo = true;
    ///   msListBox.DefaultValue = "(not assigned)";
    ///   msListBox.Items.AddRange(new object[] {"Item 1", "Item 2", "Item 3","Item 4", "Item 5", "Item 6"," Item 7", "Item 8",  "Item 9", "Item 10"});
    ///   //You can use the selected items very easily
    ///    foreach (string s in msListBox.SelectedItems)
    ///    {           
    ///       Console.WriteLine(s);               
    ///    }
    /// </code>
    /// <code>    
    ///   MultiSelectCombo&lt;string&gt; msListBox = new MultiSelectCombo&lt;string&gt;();
    ///   msListBox.Items.AddRange(new object[] {"Item 1", "Item 2", "Item 3","Item 4", "Item 5", "Item 6"," Item 7", "Item 8",  "Item 9", "Item 10"});            
    /// </code>
    /// <code>
    ///   private void MultiSelectComboSelectedValueChangedHandler(object sender, EventArgs e)
    ///   {
    ///     MultiSelectCombo&lt;string&gt; combo = (MultiSelectCombo&lt;string&gt;)sender;
    ///     string stringResults = "Current MultSelectCombo State:" +  string.Join(",", combo.SelectedItems) + "," + "Is Check Mode = "+ (combo.IsCheckListCombo ? "True": "False");
    ///     Console.WriteLine(stringResults);
    ///   }
    /// </code>
    /// </example>   
    public class MultiSelectCombo<T> : ComboBox, IComparer
    {
        #region Static Members

        /// <summary>
        /// Message handler attached to the drop down list box window.
        /// </summary>
        private MultiSelectCombo<T>.ComboListBoxWndProc comboListBoxWndProc;

        /// <summary>
        /// Tooltip displayed when the mouse hovers over the control.
        /// </summary>
        private static System.Windows.Forms.ToolTip tooltip;
        #endregion

        #region Private Members

        /// <summary>
        /// How many items have been checked
        /// </summary>
        private int checkedCount;

        /// <summary>
        ///  Maximum width of the drop down menu items
        /// </summary>
        private int maxWidth;

        /// <summary>
        ///  Current selection index
        /// </summary>
        private int currentIndex;

        /// <summary>
        ///  Have we selected a new item
        /// </summary>
        private bool selectedChanged;
        /// <summary>
        ///  Are we programmitically a check list combo
        /// </summary>
        private bool isCheckListCombo;
        /// <summary>
        /// Do we display the "All" option?  Used only when IsCheckListCombo = true.
        /// </summary>
        private bool displayAllOption;

        #endregion

        #region Members
        /// <summary>
        /// Sorting happens lazily. dropRequested is set whenever Items is read, and the next
        /// drop-down sorts only when both it and isSorted are true.
        /// </summary>
        private bool isSorted;
        private bool dropRequested;

        /// <summary>
        /// Chache of currently checked string(s)
        /// </summary>
        private string checkedItems;

        /// <summary>
        /// Cache of currently checked string(s) with "All" option checked
        /// </summary>
        private string allOptionItems;

        /// <summary>
        /// Default combo value.
        /// </summary>
        private T defaultItem;

        /// <summary>
        /// Value that represents no items are selected.
        /// </summary>
        private T noSelectionItem;

        /// <summary>
        /// Current selection
        /// </summary>
        private T selectedItem;

        /// <summary>
        ///  Custom Font
        /// </summary>
        private Font headerFont;

        /// <summary>
        /// DropDown list handle
        /// </summary>
        private IntPtr listBoxHandle;

        /// <summary>
        /// ImageList
        /// </summary>
        private ImageList imageList = new ImageList();

        /// <summary>
        /// CheckedList
        /// </summary>
        private List<bool> checkedList = new List<bool>();

        /// <summary>
        /// An item in the combo box that contains a different
        /// string when we have a drop down selection.
        /// </summary>
        private AllOption allOption = new AllOption();

        /// <summary>
        /// An item in the combo box that represents unselected.
        /// </summary>
        private UnSelectedOption<T> unSelectedOption = new UnSelectedOption<T>();

        #endregion

        #region Constructor

        /// <summary>
        /// Static fields of a generic class exist once per type argument, so every MultiSelectCombo
        /// with the same T shares this one tooltip. Each SetToolTip call sets the text for the
        /// calling control only.
        /// </summary>
        static MultiSelectCombo()
        {
            tooltip = new System.Windows.Forms.ToolTip();
            tooltip.AutoPopDelay = 0;
        }

        /// <summary>
        /// Create the WindowsControl ....
        /// </summary>
        public MultiSelectCombo(bool displayAllOption = true)
        {
            this.maxWidth = 400;
            this.currentIndex = -1;
            // Check-list mode must already be on when SetupCombo runs, so that the "nothing
            // selected" entry is inserted at index 0.
            this.isCheckListCombo = true;
            this.displayAllOption = true;
            this.isSorted = false; //Sorting can be a problem with the extra items added.
            dropRequested = false;
            // The argument overrides the value set above, and it takes effect from the first
            // SetupCombo call.
            this.displayAllOption = displayAllOption;
            // Owner drawing with variable height makes OnDrawItem and OnMeasureItem run; they
            // paint the check boxes and widen the drop-down.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            this.DoubleBuffered = true;
            // Used only to measure item widths in OnMeasureItem; drawing uses the font passed with
            // the draw event.
            this.headerFont = new Font(FontFamily.GenericSansSerif, 8.00F);
            this.SetupCombo();
        }
        #endregion

        /// <summary>
        /// What should be the default value be? This will populate the control.
        /// </summary>
        /// <value>Object that will be the default value of the combo box.</value>
        public T DefaultValue
        {
            set { this.defaultItem = value; }
        }

        /// <summary>
        /// What should the value that represents no items are selected, e.g. the default value?
        /// </summary>
        public T NoSelectionValue
        {
            get { return this.noSelectionItem; }
            set
            {
                this.noSelectionItem = value;
                // Once this value is non-null, the "nothing selected" entry shows its text instead
                // of the resource string.
                this.unSelectedOption.SetUnselectedValue(value);
            }
        }

        /// <summary>
        /// Set / Get the image list for the combo box. 
        /// </summary>
        public ImageList ImageList
        {
            get
            { return this.imageList; }
            set
            { this.imageList = value; }
        }

        /// <summary>
        /// Make the combo a check list mode?
        /// </summary>
        public bool IsCheckListCombo
        {
            set
            {
                this.isCheckListCombo = value;
                // Leaving check-list mode removes the "nothing selected" entry. Turning the mode
                // back on re-inserts it at index 0 through SetupCombo, which puts "All" back at
                // index 1.
                int i = base.Items.IndexOf(this.unSelectedOption);
                if (!this.isCheckListCombo && i > -1)
                    base.Items.RemoveAt(i);

                this.SetupCombo();
            }
            get
            { return this.isCheckListCombo; }
        }

        /// <summary>
        ///  Allow the setter to be an array of items
        /// </summary>
        public T[] SelectedItems
        {
            set
            {
                if (this.isCheckListCombo)
                {
                    // Check states are rebuilt from scratch with one entry per item, so indexes in
                    // checkedList line up with base.Items again.
                    this.checkedList.Clear();
                    this.checkedCount = 0;
                    this.checkedItems = null;
                    this.allOptionItems = "";
                    this.selectedChanged = true;

                    if (value != null && value.Length > 0)
                    {
                        List<T> temp = new List<T>(value);

                        // A single element equal to NoSelectionValue means "clear everything", not
                        // "tick that value".
                        if (temp.Count == 1 && temp.Contains(noSelectionItem))
                        {
                            //clear all
                            for (int i = 0; i < base.Items.Count; i++)
                            {
                                this.checkedList.Add(false);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < base.Items.Count; i++)
                            {
                                object item = base.Items[i];
                                IAbbreviatedListItemProvider abbreviator = null;
                                if (item is IAbbreviatedListItemProvider)
                                {
                                    abbreviator = item as IAbbreviatedListItemProvider;
                                }

                                // Items are matched by Equals through List.Contains.
                                if (item is T && temp.Contains((T)item))
                                {
                                    this.checkedList.Add(true);
                                    this.checkedCount++;

                                    // The tooltip and edit-area text use the abbreviated form when
                                    // the item supplies one.
                                    string s = abbreviator != null ? abbreviator.ToAbbreviatedString() : item.ToString();

                                    // The first match starts the string and later matches are
                                    // appended after a comma, e.g. "Item 1,Item 3".
                                    if (this.checkedItems == null)
                                    {
                                        this.checkedItems += s;
                                    }
                                    else
                                        this.checkedItems += "," + s;
                                }
                                else
                                {
                                    this.checkedList.Add(false);
                                }

                            }
                            // When none of the given values is in the list, "All" at index 1 is
                            // ticked instead. Reading base.Items[1] requires at least two items.
                            if (this.checkedCount == 0 && base.Items[1] is AllOption)
                            {
                                this.checkedList[1] = true;
                                this.checkedCount = 1;
                            }
                        }
                    }
                    else
                    {
                        // A null or empty array means "All". Because checkedList was just cleared,
                        // it ends up as two entries, [false, true]; IsChecked pads it to the item
                        // count later.
                        if (base.Items[1] is AllOption)
                        {
                            bool toggled = true;
                            if (this.checkedList.Count < 2)
                            {
                                checkedList.Clear();
                                checkedCount = 0;
                                checkedList.Add(false);
                                checkedList.Add(toggled);
                            }
                            else
                            {
                                checkedList[1] = toggled;
                            }

                            if (toggled)
                            {
                                this.checkedCount++;
                                this.checkedItems = this.allOption.ToString();
                            }
                        }
                    }
                    this.Invalidate();
                    tooltip.SetToolTip(this, ToolTipText);
                    // This calls the base implementation directly. Subscribers get
                    // SelectionChangeCommitted, but the override's tooltip and currentIndex
                    // updates are skipped.
                    base.OnSelectionChangeCommitted(EventArgs.Empty);
                }
                else
                {
                    if (value == null)
                    {
                        // When the "All" entry is displayed, index 0 is that entry in this mode.
                        base.SelectedIndex = 0;
                    }
                    else
                    {
                        // A plain combo holds one selection, so more than one value is rejected.
                        if (value.Length > 1)
                            throw new InvalidOperationException(Strings.R_MultiSelectCombo0003);
                        else
                            base.SelectedItem = value[0];
                    }
                    tooltip.SetToolTip(this, base.SelectedItem.ToString());
                }
            }

            get
            {
                if (this.isCheckListCombo)
                {
                    List<T> temp = new List<T>();
                    // An empty array comes back in two cases: when "All" is ticked, and when
                    // nothing is ticked and NoSelectionValue is null.
                    if (this.checkedCount > 0)
                    {

                        // While "All" is ticked, the individual ticks are ignored.
                        if (!((base.Items[1] is AllOption) && this.checkedList[1]))
                        {
                            temp = new List<T>(checkedCount);
                            for (int i = 0; i < this.checkedList.Count; ++i)
                            {
                                // Guards against checkedList having more entries than there are
                                // items.
                                if (i < base.Items.Count && checkedList[i])
                                    temp.Add((T)base.Items[i]);
                            }
                        }
                    }
                    else
                    {
                        // With nothing ticked, the result is NoSelectionValue alone when one has
                        // been set.
                        if (this.noSelectionItem != null)
                        {
                            T[] temp3 = new T[1];
                            temp3[0] = noSelectionItem;
                            return temp3;
                            
                        }
                    }

                    return temp.ToArray();
                }
                else
                {
                    // In plain mode the "All" entry itself is never returned as an item.
                    if (base.SelectedItem is AllOption)
                    {
                        if (this.defaultItem.Equals(default(T)))
                        {
                            T[] temp2 = new T[1];
                            temp2[0] = defaultItem;
                            return temp2;
                            
                        }
                        else
                            return null;
                    }
                    else
                    {
                        T[] temp2 = new T[1];
                        temp2[0] = (T)base.SelectedItem;
                        return temp2;
                    }
                }
            }
        }

        /// <summary>
        /// Get's / Sets the currently selected item in the combo box.
        /// </summary>
        public T SelectedItem
        {
            set
            {
                // In check-list mode there is no single selection; SelectedItems is used instead.
                if (this.isCheckListCombo)
                    throw new InvalidOperationException(Strings.R_MultiSelectCombo0005);
                else
                {
                    base.SelectedItem = value;
                    tooltip.SetToolTip(this, base.SelectedItem.ToString());
                }
            }
            get
            {
                if (this.isCheckListCombo)
                    throw new InvalidOperationException(Strings.R_MultiSelectCombo0004);
                else
                {

                    // The "All" entry is reported as DefaultValue.
                    if (base.SelectedItem is AllOption)
                        return defaultItem;
                    else
                        return (T)base.SelectedItem;
                }
            }
        }

        /// <summary>
        /// Get /Set the selected index of the combo.
        /// </summary>
        public int SelectedIndex
        {
            set
            {
                if (this.isCheckListCombo)
                    throw new InvalidOperationException(Strings.R_MultiSelectCombo0007);
                else
                {
                    // currentIndex follows the native selection; OnDropDown and
                    // OnSelectionChangeCommitted also refresh it.
                    this.currentIndex = value;
                    base.SelectedIndex = value;
                    if (base.SelectedItem != null)
                    {
                        tooltip.SetToolTip(this, base.SelectedItem.ToString());
                    }
                    else
                    {
                        tooltip.SetToolTip(this, null);
                    }
                }
            }
            get
            {
                if (this.isCheckListCombo)
                    throw new InvalidOperationException(Strings.R_MultiSelectCombo0006);
                else
                    return base.SelectedIndex;
            }
        }

        /// <summary>
        /// Get / Set the sorted property
        /// </summary>
        public bool Sorted
        {
            set
            { isSorted = value; }
            get
            { return isSorted; }
        }

        /// <summary>
        /// Hide the property to the public.
        /// </summary>
        public new ComboBox.ObjectCollection Items
        {
            get
            {
                // Any read of Items marks the list for re-sorting on the next drop-down, even a
                // read that changes nothing. Code in this class that goes through base.Items does
                // not set the flag.
                this.dropRequested = true;
                return base.Items;
            }  
        }

        /// <summary>
        /// Returns true if seslections has changed in the drop down menu.
        /// </summary>
        public bool SelectedChanged
        {
            get { return this.selectedChanged; }
        }

        /// <summary>
        /// Null until SelectedItems or ToggleChecked builds it.
        /// </summary>
        private string ToolTipText { get { return this.checkedItems; } }

        /// <summary>
        /// Reset all the items in the combo box to unchecked state.
        /// </summary>
        public void Clearchecked()
        {
            if (!this.IsCheckListCombo)
                throw new InvalidOperationException(Strings.R_MultiSelectCombo0008);

            checkedList.Clear();
            for (int i = 0; i < base.Items.Count; i++)
                checkedList.Add(false);

            checkedCount = 0;
            // Set to empty rather than null so that ToggleChecked can search it and append to it.
            checkedItems = "";
            allOptionItems = "";
            this.Invalidate();

            tooltip.SetToolTip(this, ToolTipText);
            base.OnSelectionChangeCommitted(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the selection change committed notification again.
        /// </summary>
        public void RefreshChecked()
        {
            // Raises the event through the base implementation, so the override's tooltip update
            // is skipped.
            base.OnSelectionChangeCommitted(EventArgs.Empty);
        }

        /// <summary>
        /// Setup the combo box. Should be called after the Items is modified, etc.
        /// </summary>
        public void SetupCombo()
        {
            // Order matters here. "All" is inserted at 0 first, then "nothing selected" is
            // inserted at 0 and pushes it to 1. In check-list mode the rest of the class relies on
            // index 0 being "nothing selected" and index 1 being "All" when shown, and it tests
            // base.Items[1] is AllOption before treating index 1 as "All". Inserting through Items
            // also sets dropRequested.
            if (!base.Items.Contains(this.allOption) && this.displayAllOption)
                Items.Insert(0, allOption);

            if (this.IsCheckListCombo)
            {
                if (!base.Items.Contains(this.unSelectedOption))
                    Items.Insert(0, this.unSelectedOption);
            }
        }

        /// <summary>
        /// Select all items in list view hide the "All" option.  Not visually checked.
        /// </summary>
        public void SelectAllItem()
        {
            if (this.isCheckListCombo)
            {
                // Ticks "All" only if it is shown and not yet ticked. The individual ticks stay as
                // they were and no change event is raised.
                if ((base.Items[1] is AllOption) && !IsChecked(1))
                {
                    ToggleChecked(1);
                    return;
                }
            }
            else
                this.SelectedIndex = 0;
        }

        /// <summary>
        /// Key Function for the drop down list.  Has to resize it!
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Each item is one pixel taller than the font, e.g. a font height of 13 gives an item
            // height of 14.
            ItemHeight = FontHeight + 1;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MultiSelectCombo
            // 
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Something has changed so better repaint the drawing.
        /// </summary>
        /// <param name="ie"></param>
        protected override void OnDrawItem(DrawItemEventArgs ie)
        {
            int scoot = 1; //Higher == more indent.  Should fit.. 
            ComboBoxExItem comboBoxEx = null;

            PointF PointF = new PointF(ie.Bounds.Left + scoot, ie.Bounds.Top + scoot);
            Font font = ie.Font;
            Color foreColor = ie.ForeColor;
            CheckBoxState checkBoxState;

            // Index -1 is the edit area, whose text starts out as the control's Text.
            string str = this.Text;
            bool isComboBoxEx = false;


            if (ie.Index > -1)
            {
                str = base.Items[ie.Index].ToString();
                isComboBoxEx = (base.Items[ie.Index] is ComboBoxExItem);
            }

            // Font and color for the text
            if (isComboBoxEx)
            {
                comboBoxEx = (ComboBoxExItem)base.Items[ie.Index];
                // Marked ComboBoxExItem entries are drawn bold, and a transparent ForeColor means
                // the default colour is used.
                font = comboBoxEx.Mark ? new Font(ie.Font, FontStyle.Bold) : ie.Font;
                foreColor = (comboBoxEx.ForeColor != Color.FromKnownColor(KnownColor.Transparent)) ? comboBoxEx.ForeColor : ie.ForeColor;
            }

            // Background
            ie.DrawBackground();

            // In check-list mode the edit area shows the comma list of ticked items instead of a
            // single item.
            if ((ie.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit)
            {
                if (isCheckListCombo)
                {
                    str = ToolTipText;
                    foreColor = ie.ForeColor;
                }
            }
            else
                if (ie.Index > 0 && ie.Index < base.Items.Count && isCheckListCombo)
                {
                    // Index 0 ("nothing selected") gets no check box. While "All" is ticked, every
                    // later row is greyed and its box is drawn disabled.
                    if (this.checkedList.Count > 1 && this.checkedList[1] && base.Items[1] is AllOption && ie.Index > 1)
                    {
                        if ((ie.State & DrawItemState.Selected) != DrawItemState.Selected)
                        {
                            foreColor = SystemColors.GrayText;
                        }
                        else
                        {
                            foreColor = Color.DimGray;
                        }
                    }

                    // The box is a square of the row height and the text starts after it. E.g.
                    // with Bounds.Left 0, height 16 and scoot 1, the box sits at x 1 with Right
                    // 17, and the text starts at x 18.
                    Rectangle checkRec = new Rectangle(ie.Bounds.Left + scoot, ie.Bounds.Top + scoot, ie.Bounds.Height, ie.Bounds.Height - 4);
                    PointF = new PointF(ie.Bounds.Left + checkRec.Right + scoot, ie.Bounds.Top + scoot);

                    if (this.IsChecked(ie.Index))
                    {
                        if (this.checkedList[1] && base.Items[1] is AllOption && ie.Index > 1)
                            checkBoxState = CheckBoxState.CheckedDisabled;
                        else
                            checkBoxState = CheckBoxState.CheckedNormal;
                    }
                    else if (this.checkedList[1] && base.Items[1] is AllOption && ie.Index > 1)
                        checkBoxState = CheckBoxState.UncheckedDisabled;
                    else
                        checkBoxState = CheckBoxState.UncheckedNormal;

                    // Never draw hot..
                    CheckBoxRenderer.DrawCheckBox(ie.Graphics, new Point(checkRec.Left, checkRec.Top), checkBoxState);
                }

            // Draw the ImageList.. slide over by image width given it's fixed to 16 x 16 anyhow.  
            // Should only have 16 x 16 in the image list..
            if (isComboBoxEx && comboBoxEx != null && comboBoxEx.ImageIndex != -1)
            {
                // ImageList.Draw takes integer coordinates, so the float position is truncated.
                // The text then moves right by the image width.
                ImageList.Draw(ie.Graphics, (int)PointF.X, (int)PointF.Y, comboBoxEx.ImageIndex); //Sadly this is just working on <int,int> not float.
                PointF = new PointF(PointF.X + imageList.ImageSize.Width, PointF.Y);
            }

            ie.Graphics.DrawString(str, font, new SolidBrush(foreColor), PointF);
            ie.DrawFocusRectangle();
            base.OnDrawItem(ie);
        }


        /// <summary>
        /// Overwritten the override to measure the width of the item.
        /// </summary>
        /// <param name="ie"></param>
        protected override void OnMeasureItem(MeasureItemEventArgs ie)
        {
            if (ie.Index < base.Items.Count)
            {
                // Width needed = text width in headerFont + item height for the check box + 4.
                // E.g. a 120.6 px text at height 15 gives 120 + 15 + 4 = 139.
                SizeF size = ie.Graphics.MeasureString(base.Items[ie.Index].ToString(), headerFont);
                int totalWidth = ((int)size.Width) + ie.ItemHeight + 4;
                // DropDownWidth only grows, up to maxWidth (400); it never shrinks when items get
                // shorter.
                if (totalWidth > maxWidth)
                {
                    DropDownWidth = maxWidth;
                }
                else
                    if (totalWidth > DropDownWidth)
                {
                    DropDownWidth = totalWidth;
                }

                base.OnMeasureItem(ie);
            }
        }

        /// <summary>
        /// Is a particular item checked?
        /// </summary>
        /// <param name="index">item number</param>
        /// <returns>Is checked or not checked.</returns>
        public bool IsChecked(int index)
        {

            // An index past the end of checkedList but inside Items pads checkedList with false
            // and reads as unticked. Any other out-of-range index throws.
            if (index >= 0 && index < checkedList.Count)
            {
                return checkedList[index];
            }
            else if (index >= 0 && index < base.Items.Count)
            {
                // do this in case the list got initialized later..
                ReinitCheckedList();
                return false;
            }
            else
                throw new IndexOutOfRangeException();
            
        }

        /// <summary>
        /// This hiccup exist Ina situtation where the list gets initialized after the window is shown.
        /// </summary>
        private void ReinitCheckedList()
        {
            // Padding keeps existing ticks. If checkedList is longer than Items, all ticks are
            // dropped rather than trimmed.
            if (base.Items.Count >= checkedList.Count)
            {
                int remain = base.Items.Count - checkedList.Count;
                for (int i = 0; i < remain; ++i)
                {
                    checkedList.Add(false);
                }
            }
            else
                checkedList.Clear();
        }

        /// <summary>
        /// Toggle the checked statusm, and also the checked items string.
        /// </summary>
        /// <param name="index">Index of the item to toggle.</param>
        public void ToggleChecked(int index)
        {
            // Index 0 ("nothing selected") is never toggled here, and indexes beyond checkedList
            // are ignored without error.
            if (index > 0 && index < checkedList.Count)
            {
                this.checkedList[index] = !this.checkedList[index];
                this.selectedChanged = true;
                if (!this.checkedList[index])
                {
                    // If we are removing the item, remove it from the list as well:
                    checkedCount--;

                    // Unticking "All" restores the list text saved when it was ticked; the
                    // individual ticks were never cleared.
                    if (index == 1 && base.Items[1] is AllOption && !this.checkedList[1])
                    {
                        checkedItems = allOptionItems;
                        return;

                    }

                    string str = base.Items[index].ToString();
                    var abbrListItemProvider = base.Items[index] as IAbbreviatedListItemProvider;
                    if (abbrListItemProvider != null)
                    {
                        str = abbrListItemProvider.ToAbbreviatedString();
                    }

                    // Removes the entry together with one comma. On "A,B,C": B is found as "B," at
                    // 2, the start moves to 1, and 2 chars go, giving "A,C". A at 0 removes "A,"
                    // and gives "B,C". C is found only by LastIndexOf at 4, the start moves to 3,
                    // giving "A,B". On "A" alone the length is capped to 1, giving "".
                    int removeIndex = checkedItems.IndexOf(str + ",");
                    int rlen = str.Length;

                    if (removeIndex < 0)
                    {
                        removeIndex = checkedItems.LastIndexOf(str);
                    }
                    if (removeIndex > 0)
                    {
                        removeIndex--;
                    }
                    rlen++;

                    if (removeIndex > -1)
                    {
                        if (rlen > checkedItems.Length)
                            rlen = checkedItems.Length;

                        checkedItems = checkedItems.Remove(removeIndex, rlen);
                    }
                }
                else
                {
                    // Add the item to the list of checked items
                    checkedCount++;

                     // Ticking "All" saves the current list text and shows the "All" text instead.
                     // Other ticks stay in place and still count in checkedCount.
                     if (index == 1 && base.Items[1] is AllOption && this.checkedList[1])
                     {
                         allOptionItems = checkedItems;
                         checkedItems = this.allOption.ToString();
                         return;
                     }
                     else
                        {
                        string str = base.Items[index].ToString();
                        var abbrListItemProvider = base.Items[index] as IAbbreviatedListItemProvider;
                        if (abbrListItemProvider != null)
                        {
                            str = abbrListItemProvider.ToAbbreviatedString();
                        }

                        // A comma goes only between entries, so the string never starts with one.
                        if (checkedItems != null && (checkedItems != ""))
                            checkedItems += ",";

                        checkedItems += str;
                        }
                   
                }
            }
        }
        /// <summary>
        /// Hack a sorted drop down..
        /// </summary>
        public void SortItems()
        {
            // Exchange sort with O(n²) compares, using Compare so that the special entries stay
            // first.
            object[] items = new object[base.Items.Count];

            // Copy the Items collection to our object array.
            base.Items.CopyTo(items, 0);

            bool isCheckListAndSameCount = true; // Are the arrays the same length?
            // Tick states can move with their items only when checkedList is not longer than the
            // list; otherwise, and in plain mode, they are dropped. A shorter list is padded first
            // so that every swap below has a partner.
            if (checkedList.Count > items.Length || !isCheckListCombo)
            {
                isCheckListAndSameCount = false;
                checkedList.Clear();
                checkedCount = 0;
            }
            else
                if (checkedList.Count < items.Length)
                {
                    ReinitCheckedList();
                }

            // Get the index of the currently selected item.
            int selectedIndex = base.SelectedIndex;

            // Sort the items..
            for (int i = 0; i < (items.Length - 1); i++)
            {
                // Each swap carries the tracked selection index and the tick state along with the
                // item.
                for (int j = i + 1; j < items.Length; j++)
                {
                    // Compare the two items
                    // Note: need to call compare incase user adds "All" "(not seleceted)" = should always be first order
                    if (Compare(items[i], items[j]) > 0)
                    {
                        object temp = items[i];
                        items[i] = items[j];
                        items[j] = temp;

                        // update the selected index..
                        if (selectedIndex == i)
                            selectedIndex = j;
                        else
                            if (selectedIndex == j)
                            selectedIndex = i;

                        if (isCheckListAndSameCount)
                        {
                            bool t;
                            t = checkedList[i];
                            checkedList[i] = checkedList[j];
                            checkedList[j] = t;
                        }
                    }
                }
            }

            // Clear the list box, then re-add the sorted items..
            base.Items.Clear();
            // Re-adding through base.Items does not set dropRequested.
            base.Items.AddRange(items);

            // Set the selected index to that of the sorted list..
            base.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Marks the current selection change as handled and refreshes the tooltip.
        /// </summary>
        public void ChangeHandled()
        {
            // Callers reset the flag after acting on a change; the next drop-down also resets it.
            this.selectedChanged = false;
            tooltip.SetToolTip(this, ToolTipText);
        }

        /// <summary>
        /// Compare the items so that "All" and "(not selected)" are always at the begining of the list.
        /// </summary>
        /// <param name="item1">Item x from combo box list</param>
        /// <param name="item2">Item y from combo box list </param>
        /// <returns></returns>
        public int Compare(object item1, object item2)
        {
            // "nothing selected" sorts before everything, then "All", then the rest by their text
            // using the current culture's string comparison.
            if (item1 is UnSelectedOption<T>)
            {
                if (item2 is UnSelectedOption<T>)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            if (item2 is UnSelectedOption<T>)
            {
                return 1;
            }
            else

                if (item1 is AllOption)
                {
                    if (item2 is AllOption)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                if (item2 is AllOption)
                {
                    return 1;
                }
                else
                {
                    return (item1.ToString()).CompareTo(item2.ToString());
                }

        }

        /// <summary>
        /// Overwrite this method, so that if we need to we can sort the items first.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDown(EventArgs e)
        {
            // Sorts at most once per read of Items, and only when Sorted is on.
            if (dropRequested && isSorted)
            {
                SortItems();
                dropRequested = false;
            }

            this.currentIndex = base.SelectedIndex;
            // SelectedChanged reports only changes made after this drop-down opened.
            this.selectedChanged = false;
            base.OnDropDown(e);
        }

        /// <summary>
        /// Overwrite this method, so that everything is reset if we change the selection.  Works for
        /// both combobox and checkListCombo.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            //For the checking flagging.
            if (!IsCheckListCombo)
                this.selectedChanged = true;

            // In check-list mode the flag is left to ToggleChecked. The base call raises the event
            // to subscribers.
            this.currentIndex = base.SelectedIndex;
            base.OnSelectionChangeCommitted(e);
            if (base.SelectedItem != null)
            {
                tooltip.SetToolTip(this, base.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Override WndProc
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Keyboard, wheel and list-handle handling apply only in check-list mode; plain mode
            // gets the standard behaviour.
            if (isCheckListCombo)
            {

                switch ((uint)m.Msg)
                {
                    case 0x0100://WM_KEYDOWN
                        // With the list open, the arrow keys move the list's highlight directly
                        // and the message is not passed on. The new row is clamped to [0,
                        // Count-1], e.g. Up on row 0 stays on row 0.
                        if (DroppedDown && (m.WParam == (IntPtr)0x28 || m.WParam == (IntPtr)0x26))
                        {
                            int count;
                            count = (int)Win32API.SendMessage(listBoxHandle, 0x188/*LB_GETCURSEL*/, IntPtr.Zero, IntPtr.Zero);

                            if (m.WParam == (IntPtr)0x28)//VK_DOWN
                                ++count;
                            else
                                --count;

                            if (count < 0)
                                count = 0;
                            else if (count >= base.Items.Count)
                                count = base.Items.Count - 1;

                            IntPtr wp = (IntPtr)count;

                            Win32API.SendMessage(listBoxHandle, 0x186/*LB_SETCURSEL*/, wp, (IntPtr)1);
                            m.Result = IntPtr.Zero;
                            return;
                        }
                        else if ((DroppedDown) && (m.WParam == (IntPtr)0x20))//VK_SPACE
                        {
                            // Bit 30 of lParam is set on auto-repeat, so holding Space toggles
                            // only once; repeats fall through to the base handler.
                            if ((m.LParam.ToInt64() & 0x40000000) == 0) //Is a new push.!
                            {
                                UpdateItem();
                                m.Result = IntPtr.Zero;
                                return;
                            }
                        }
                        break;

                    case 0x20A://WM_MOUSEWHEEL
                        int index;
                        index = (int)Win32API.SendMessage(listBoxHandle, 0x18E/*LB_GETTOPINDEX*/, IntPtr.Zero, IntPtr.Zero);
                        // The wheel delta is the signed high word of wParam, 120 per notch, and
                        // each notch scrolls one row. E.g. -240 moves the top row down by 2, and
                        // +120 moves it up by 1. A result out of range leaves the list where it
                        // is. The wheel message is always swallowed.
                        int iDelta = GetXParamLow(m.WParam);
                        iDelta = (Int16)iDelta;
                        index -= iDelta / 120;
                        if ((index >= 0) && (index < base.Items.Count))
                        {
                            IntPtr wp = (IntPtr)index;
                            Win32API.SendMessage(listBoxHandle, 0x197/*LB_SETTOPINDEX*/, wp, IntPtr.Zero);
                        }

                        m.Result = IntPtr.Zero;
                        return;

                    case 0x0134://WM_CTLCOLORLISTBOX
                        // This message's lParam is the drop-down list's window handle. It is
                        // stored every time, but the list is subclassed only once.
                        listBoxHandle = m.LParam;
                        if (comboListBoxWndProc == null)
                        {
                            comboListBoxWndProc = new MultiSelectCombo<T>.ComboListBoxWndProc(this);
                            comboListBoxWndProc.AssignHandle(m.LParam);
                        }
                        break;
                }//switch
            }// ischecklist
            base.WndProc(ref m);
        }

        /// <summary>
        /// This update the combo so that the pressing spacebar will also check and uncheck checkboxes.                
        /// </summary>
        public int UpdateItem()
        {
            int nIdx = 0;
            int result = 0;
            bool bOwnerDraw = false;
            // Index of the row to act on, as read from the drop-down list. An out-of-range result
            // changes nothing and returns 0.
            nIdx = (int)Win32API.SendMessage(listBoxHandle, 0x019f, IntPtr.Zero, IntPtr.Zero);
            if ((nIdx >= 0) && (nIdx < base.Items.Count))
            {
                //Item 0 is treated differently because it's the default option - the "(nothing selected)" option.
                if (nIdx == 0)
                {
                    //This option can be selected in isolation so by definition it should turn off all of the others, pretty much
                    //regardless of what they are, since they are all mutually exclusive.
                    for (int i = 0; i < checkedList.Count; ++i)
                    {
                        // ToggleChecked ignores index 0, so this loop clears every other tick,
                        // "All" included.
                        if (checkedList[i])
                            ToggleChecked(i);
                    }

                    //In addition, we don't want to actually toggle the checkbox on for (nothing selected).
                    //We only want it to be toggled on if the selected item is not going to be a value type
                    if (!(base.Items[nIdx] is UnSelectedOption<T>))
                    {
                          // When row 0 holds any entry other than "nothing selected", it ends up
                          // ticked alone.
                          checkedList[nIdx] = true;
                          this.checkedCount = 1;
                    }
                    // The whole list is repainted because any row's box may have changed.
                    Win32Ex.InvalidateRect(listBoxHandle, IntPtr.Zero, 0);
                    bOwnerDraw = true;
                }
                else
                {
                    // Ticking any other row clears row 0.
                    if (checkedList[0])
                    {
                        checkedList[0] = false;
                        checkedCount--;
                    }
                    //Setting or clearing the "Select All" option
                    if ((nIdx != 1) && base.Items[1] is AllOption && checkedList[1])
                    {
                        // Ticking an individual row first unticks "All", which restores the saved
                        // list text before the row is added.
                        ToggleChecked(1);
                        Win32Ex.InvalidateRect(listBoxHandle, IntPtr.Zero, 0);
                    }
                    ToggleChecked(nIdx);
                    bOwnerDraw = true;
                }
                // Toggling "All" greys or un-greys every later row, so the whole list is
                // repainted.
                if (nIdx == 1 && base.Items[1] is AllOption)
                {
                    Win32Ex.InvalidateRect(listBoxHandle, IntPtr.Zero, 0);
                }
                if (bOwnerDraw)
                {
                    IntPtr wp = (IntPtr)nIdx;
                    // Keeps the toggled row highlighted; the result of this call is what
                    // UpdateItem returns.
                    result = (int)Win32API.SendMessage(listBoxHandle, 0x0186/*LB_SETCURSEL*/, wp, (IntPtr)1);
                    this.Invalidate();
                }
            }
            return result;
        }


        /// <summary>
        /// Returns bits 16–31 of the value as an unsigned number, and the wheel handler casts it to
        /// Int16 for the sign. E.g. wParam 0xFF880000 gives 0xFF88, which becomes -120.
        /// </summary>
        static int GetXParamLow(IntPtr value)
        {
            int i = 0;

            if ((int)IntPtr.Size == 8)
                i = (int)((value.ToInt64() & 0xFFFF0000) >> 16);
            else
                i = (int)((value.ToInt32() & 0xFFFF0000) >> 16);

            return i;
        }

        #region ListBox Message Handler
        /// <summary>
        /// ListBox Message Handler
        /// </summary>
        private class ComboListBoxWndProc : NativeWindow
        {
            private MultiSelectCombo<T> parent;
            /// <summary>
            /// Subclasses the drop-down list window so that a click toggles the entry under the
            /// mouse.
            /// </summary>
            public ComboListBoxWndProc(MultiSelectCombo<T> owner)
            {
                parent = owner;
            }

            protected override void WndProc(ref Message m)
            {
                switch ((uint)m.Msg)
                {
                    case 0x0201://WM_LBUTTONDOWN
                    case 0x0203://WM_LBUTTONDBLCLK
                    {
                        Point pt = new Point();
                        // Mouse coordinates arrive with x in the low word and y in the high word
                        // of lParam.
                        pt.X = GetXParamLow(m.LParam);
                        pt.Y = GetXParamHigh(m.LParam);
                        ItemFromPoint(m.HWnd, pt);
                        break;
                    }//case

                    case 0x0202:    // WM_LBUTTONUP
                        // The button release is not passed to the list box; the toggle already
                        // happened on button-down.
                        m.Result = (IntPtr)0;
                        return;

                    case 0x200://WM_MOUSEMOVE
                        Rect clientRect = new Rect();
                        Win32API.GetClientRect(m.HWnd, ref clientRect);
                        Rectangle r = clientRect.RECT;
                        // Moves outside the client area are not passed on. A negative x reads as a
                        // large unsigned value (-1 becomes 65535) and also lands here.
                        if (!r.Contains(new Point(GetXParamLow(m.LParam), GetXParamHigh(m.LParam))))
                            return;
                        break;

                } // switch
                base.WndProc(ref m);
            }


            private void ItemFromPoint(IntPtr hwndLB, Point pt)
            {
                Rect clientRect = new Rect();
                Win32API.GetClientRect(hwndLB, ref clientRect);

                if (clientRect.RECT.Contains(pt))
                {
                    IntPtr wp = IntPtr.Zero;
                    IntPtr lp = GetXParams(pt.X, pt.Y);
                    // Only points inside the client area are looked up.
                    int itemIndex = (int)Win32API.SendMessage(hwndLB, 0x1a9/*LB_ITEMFROMPOINT*/, wp, lp);
                    if (itemIndex >= 0)
                    {
                        IntPtr hwdCombo = (parent.Parent != null) ? parent.Parent.Handle : IntPtr.Zero;
                        // wParam packs the combo's control ID in the low word and 1 in the high
                        // word, and lParam is the combo's handle.
                        wp = GetXParams((int)Win32API.GetWindowLong(parent.Handle, GetWindowLongOffset.Id), 1);
                        lp = parent.Handle;
                        Win32API.SendMessage(hwdCombo, 0x111/*WM_COMMAND*/, wp, lp);

                         // The toggle itself happens in UpdateItem, which acts on the row the list
                         // reports rather than directly on itemIndex.
                         parent.UpdateItem();

                    }
                }
            }

            #region Helper Methods
            //Seperate high bit and low bit out of a paramater
            public static int GetXParamLow(IntPtr value)
            {
                int i = 0;

                if ((int)IntPtr.Size == 8)
                    i = (int)(value.ToInt64() & 0xffff);
                else
                    i = value.ToInt32() & 0xffff;

                return i;
            }

            //Another high/low seperator method
            public static int GetXParamHigh(IntPtr value)
            {
                int i = 0;

                if ((int)IntPtr.Size == 8)
                    i = (int)((value.ToInt64() & 0xFFFF0000) >> 16);
                else
                    i = (int)((value.ToInt32() & 0xFFFF0000) >> 16);

                return i;
            }

            //Combine high and low bits to form a 32 bit quatiy
            public static IntPtr GetXParams(int x, int y)
            {
                long l = 0x00000000;

                if ((int)IntPtr.Size == 8)
                    l = (x | y << 16);
                else
                    l = (x | y << 16);


                return new IntPtr(l);
            }
            #endregion

        }

        #endregion
        
        /// <summary>
        /// Used for the display "All" item in the combo box when a selection is made.
        /// </summary>
        private class AllOption
        {
            /// <summary>
            /// Items.Contains and IndexOf find this entry by reference, since Equals is not
            /// overridden; each combo holds its own instance.
            /// </summary>
            private string value = Strings.R_MultiSelectCombo0001;

            public AllOption()
            { }
            public override string ToString()
            {
                return this.value;
            }
        }

        /// <summary>
        /// UnSelectedOption
        /// </summary>
        private class UnSelectedOption<TValue>
        {
            /// <summary>
            /// What does a (nothing selected) option look like
            /// </summary>
            private string displayString = Strings.R_MultiSelectCombo0002; 

            /// <summary>
            /// What is the value that the UnSelectedOption is going to represent?
            /// </summary>
            private TValue unSelectedValue;

            /// <summary>
            /// How to change the unselected option such that it's value is equal to what you want
            /// </summary>
            /// <param name="newUnselectedValue"></param>
            public void SetUnselectedValue(TValue newUnselectedValue)
            {
                this.unSelectedValue = newUnselectedValue;
            }

            /// <summary>
            /// What does the UnselectedOption look like?
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Shows NoSelectionValue's text once one is set, otherwise the resource string.
                if (unSelectedValue != null)
                {
                    return unSelectedValue.ToString();
                }
                else
                {
                    return this.displayString.ToString();
                }
              
            }
        }
    }
}
