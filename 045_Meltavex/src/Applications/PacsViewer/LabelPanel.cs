/*
 * Shows a corner-anchored panel of DICOM label fields that the user arranges by drag and drop.
 * Each label becomes a child FieldPanel sized to its localized text, and the panels are laid out
 * row by row outward from the anchored corner. The ordered list of Label entries is the model,
 * with each entry flagged when its row ends after it, and the child positions are its view.
 * Reading Labels sorts the children with a corner-specific comparer and derives the row flags from
 * their Y positions, while assigning Labels disposes every child and rebuilds them. Drops from a
 * ListView add panels after the last one, a dragged FieldPanel is reordered through
 * InsertPanelAfter or InsertPanelBefore, and a double-click removes a field. Colours come from
 * per-tag settings keyed by modality plus tag, with per-level settings as the fallback.
 */
namespace Meltavex.Applications.PacsViewer
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Linq;
    using System.Collections.Generic;

    using Meltavex.Pacs.PacsViewer;
    using Meltavex.Applications.PacsViewer.AppCore.Options;
    using DicomLabelProperties = Meltavex.Applications.PacsViewer.AppCore.Options.LabelPreferences.DicomLabelProperties;
    using DicomLabelLevelProperties = Meltavex.Applications.PacsViewer.AppCore.Options.LabelPreferences.DicomLabelLevelProperties;
    using Meltavex.Libraries.Dicom;
    using Meltavex.PACS.Services;

    /// <summary>
    /// Field panels are its intended children; the sorting in GetSortedPanelList and the casts in
    /// Labels and the drop handlers treat every child control as a FieldPanel.
    /// </summary>
    public class LabelPanel : Panel
    {
        /// <summary>
        /// Wires the panel's own drag and mouse events and builds the delegates that
        /// CreateFieldPanel attaches to every child, so the panel and its children share the drag
        /// state kept in draggingPanel and dragStart.
        /// </summary>
        public LabelPanel()
        {
            // Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
            // repaints the whole surface on resize so the border drawn in OnPaint follows the new
            // size.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.AllowDrop = true;
            this.AutoScroll = true;
            // When the main form does not exist yet, the panel keeps its default back colour.
            if(App.Instance.MainForm != null)
            {
                this.BackColor = App.Instance.MainForm.BackgroundColor;
            }
            this.DragOver += new DragEventHandler(this.OnDragOver);
            this.QueryContinueDrag += new QueryContinueDragEventHandler(this.OnQueryContinueDrag);
            this.DragDrop += new DragEventHandler(this.OnDragDrop);
            this.MouseMove += new MouseEventHandler(this.OnMouseMove);

            // The same OnMouseMove and OnQueryContinueDrag methods serve both the panel and its
            // children; OnMouseMove tells them apart through the sender.
            this.fpMouseDownHandler    = new MouseEventHandler(this.OnFPMouseDown);
            this.fpMouseMoveHandler    = new MouseEventHandler(this.OnMouseMove);
            this.fpMouseUpHandler      = new MouseEventHandler(this.OnFPMouseUp);
            this.fpQueryContinueDragHandler = new QueryContinueDragEventHandler(this.OnQueryContinueDrag);
            this.fpDragOverHandler     = new DragEventHandler(this.OnFPDragOver);
            this.fpDragDropHandler     = new DragEventHandler(this.OnFPDragDrop);
            this.fpDoubleClickHandler  = new EventHandler(this.OnFPDoubleClick);
        }

        [Browsable(false)]
        public ArrayList Labels
        {
            // Rebuilds the model from the current layout: children are sorted into reading order
            // from the anchored corner, and a label ends a row when it is the last one or the next
            // panel sits at a different Y. Example with a top-left anchor: A at (0,0), B at (40,0)
            // and C at (0,16) give A false, B true and C true. The same labelList instance is
            // cleared and refilled, so a list obtained earlier changes on the next read.
            get
            {
                ArrayList list = this.GetSortedPanelList();

                this.labelList.Clear();

                for(int i = 0; i < list.Count; i++)
                {
                    FieldPanel fp = (FieldPanel)list[i];

                    FieldPanel nextPanel = i < list.Count-1 ? (FieldPanel)list[i+1] : null;
                    
                    this.labelList.Add(new Label((nextPanel == null || nextPanel.Location.Y != fp.Location.Y), fp.DicomLabel));
                }

                return this.labelList;
            }

            // Takes the given list as the model and recreates all child panels from it, so any
            // change to the list only shows once it is assigned back here.
            set
            {
                this.labelList = value;
            
                this.CreateFieldPanels();
            }
        }

        /// <summary>
        /// Replaces the colour settings and reapplies them to the existing panels; a panel uses the
        /// entry keyed by its modality followed by its tag, and otherwise the level entry whose
        /// Type matches the label's Level.
        /// </summary>
        public void UpdateLabelProperties(LabelPreferences labelPreferences)
        {
            _labelProperties = labelPreferences.LabelProperties;

            // The level entries are copied into the panel's own list, so the list held by the
            // preferences object is not shared.
            _labelLevelProperties.Clear();
            _labelLevelProperties.AddRange(labelPreferences.LabelLevelProperties);

            foreach (Control control in Controls)
            {
                FieldPanel fp = control as FieldPanel;
                if (fp != null)
                {
                    string key = fp.DicomLabel.Modality + fp.DicomLabel.DicomTag;

                    if (_labelProperties.ContainsKey(key))
                    {
                        fp.UpdateLabelProperty(_labelProperties[key]);
                    }
                    else
                    {
                        fp.UpdateLabelProperty(_labelLevelProperties.Find(levelProperty => (int)levelProperty.Type == fp.DicomLabel.Level).LevelProperties);
                    }
                }
            }

            // Invalidate(true) also repaints the children, which is needed because
            // UpdateLabelProperty only swaps the brush.
            Invalidate(true);
        }

        /// <summary>
        /// Lays out labelList from scratch: every existing child is removed and disposed, then
        /// panels are placed along a row from the anchored corner, and a label flagged NewLine
        /// sends the next one to the following row, HEIGHT pixels further from the corner. Only the
        /// four corner anchor combinations place panels.
        /// </summary>
        private void CreateFieldPanels()
        {
            // Layout is suspended so the bulk removal and additions cause a single layout pass at
            // ResumeLayout.
            this.SuspendLayout();

            // Removing index 0 until the collection is empty avoids enumerating it while it
            // shrinks; each panel is disposed because none is reused.
            while(this.Controls.Count > 0)
            {
                Control control = this.Controls[0];
                this.Controls.RemoveAt(0);
                control.Dispose();
            }

            int x, y;

            switch(this.Anchor)
            {
                // Example: labels A (width 40, not NewLine), B (width 30, NewLine) and C give A at
                // (0,0), B at (40,0) and C at (0,16).
                case AnchorStyles.Left | AnchorStyles.Top:

                    x = y = 0;
                    foreach(Label label in this.labelList)
                    {
                        FieldPanel fp = this.CreateFieldPanel(label.DicomLabel);
                        fp.Location = new Point(x, y);
                    
                        if(label.NewLine)
                        {
                            x = 0;
                            y += LabelPanel.FieldPanel.HEIGHT;
                        }
                        else
                        {
                            x += fp.Width;
                        }
                    }
                    break;

                // Right-anchored rows start at the right edge and grow leftwards, so each panel's
                // X is the current edge minus its own width: with Width 200 and A of width 40, A
                // lands at (160,0) and the next panel ends at 160.
                case AnchorStyles.Right | AnchorStyles.Top:

                    x = this.Width;
                    y = 0;
                    foreach(Label label in this.labelList)
                    {
                        FieldPanel fp = this.CreateFieldPanel(label.DicomLabel);
                        fp.Location = new Point(x - fp.Width, y);
                    
                        if(label.NewLine)
                        {
                            x = this.Width;
                            y += LabelPanel.FieldPanel.HEIGHT;
                        }
                        else
                        {
                            x -= fp.Width;
                        }
                    }
                    break;
        
                // Bottom-anchored rows start at the bottom and new rows stack upwards; a panel's
                // top is y minus HEIGHT, so with Height 100 the first row sits at Y 84.
                case AnchorStyles.Left | AnchorStyles.Bottom:

                    x = 0;
                    y = this.Height;
                    foreach(Label label in this.labelList)
                    {
                        FieldPanel fp = this.CreateFieldPanel(label.DicomLabel);
                        fp.Location = new Point(x, y - LabelPanel.FieldPanel.HEIGHT);
                    
                        if(label.NewLine)
                        {
                            x = 0;
                            y -= LabelPanel.FieldPanel.HEIGHT;
                        }
                        else
                        {
                            x += fp.Width;
                        }
                    }
                    break;

                case AnchorStyles.Right | AnchorStyles.Bottom:

                    x = this.Width;
                    y = this.Height;
                    foreach(Label label in this.labelList)
                    {
                        FieldPanel fp = this.CreateFieldPanel(label.DicomLabel);
                        fp.Location = new Point(x - fp.Width, y - LabelPanel.FieldPanel.HEIGHT);
                    
                        if(label.NewLine)
                        {
                            x = this.Width;
                            y -= LabelPanel.FieldPanel.HEIGHT;
                        }
                        else
                        {
                            x -= fp.Width;
                        }
                    }
                    break;
            }

            this.ResumeLayout(true);
        }


        /// <summary>
        /// Chooses the sort that lists panels in the same order CreateFieldPanels placed them: rows
        /// nearest the anchored edge come first, and within a row the panels run from the anchored
        /// side outwards. Other anchor values yield null.
        /// </summary>
        private IComparer CreateFieldPanelComparer()
        {
            switch(this.Anchor)
            {
                case AnchorStyles.Left | AnchorStyles.Top:
                    return new UpperLeftComparer();

                case AnchorStyles.Right | AnchorStyles.Top:
                    return new UpperRightComparer();
        
                case AnchorStyles.Left | AnchorStyles.Bottom:
                    return new LowerLeftComparer();

                case AnchorStyles.Right | AnchorStyles.Bottom:
                    return new LowerRightComparer();
            }

            return null;
        }

        /// <summary>
        /// Builds a panel for one label and adds it to Controls. The per-tag entry (keyed by
        /// modality followed by tag) wins over the level entry; with neither, the panel receives
        /// null and takes its brush from the label's level.
        /// </summary>
        private FieldPanel CreateFieldPanel(DicomLabelInfo dicomLabel)
        {
            DicomLabelLevelProperties dicomLabelLevelProperties =
                _labelLevelProperties.Find(levelProperty => (int)levelProperty.Type == dicomLabel.Level);
            DicomLabelProperties dicomLabelProperties = null;

            string key = dicomLabel.Modality + dicomLabel.DicomTag;

            // _labelProperties stays null until UpdateLabelProperties has run, hence the null
            // check.
            if (_labelProperties != null && _labelProperties.ContainsKey(key))
            {
                dicomLabelProperties = _labelProperties[key];
            }

            else if(dicomLabelLevelProperties != null) 
            {
                dicomLabelProperties = dicomLabelLevelProperties.LevelProperties;
            }

            FieldPanel fp = new FieldPanel(dicomLabel, dicomLabelProperties);
            // The shared handlers connect every child to the panel's drag logic.
            fp.MouseDown += this.fpMouseDownHandler;
            fp.MouseMove += this.fpMouseMoveHandler;
            fp.MouseUp   += this.fpMouseUpHandler;
            fp.QueryContinueDrag += this.fpQueryContinueDragHandler;
            fp.DragOver  += this.fpDragOverHandler;
            fp.DragDrop  += this.fpDragDropHandler;
            fp.DoubleClick += this.fpDoubleClickHandler;
            // Children carry the panel's anchor so they stay pinned to the same corner when the
            // panel is resized.
            fp.Anchor = this.Anchor;

            // FieldPanel equality compares tag and modality; when Contains reports a matching
            // child, null is returned and the panel is not added, and the ListView drop skips such
            // an item.
            if(this.Controls.Contains(fp))
            {
                return null;
            }
            this.Controls.Add(fp);

            return fp;
        }

        /// <summary>
        /// Copies the children into an ArrayList and sorts it with the anchor's comparer, so index
        /// 0 is the panel closest to the anchored corner and the last index is the panel placed
        /// last.
        /// </summary>
        private ArrayList GetSortedPanelList()
        {
            ArrayList list = new ArrayList(this.Controls.Count);
            list.AddRange(this.Controls);
            IComparer comparer = this.CreateFieldPanelComparer();
            
            list.Sort(comparer);

            return list;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Width and height are reduced by one so the right and bottom edges of the outline
            // fall inside the client area.
            e.Graphics.DrawRectangle(LabelPanel.borderPen,
                                     0,
                                     0,
                                     this.ClientRectangle.Width - 1,
                                     this.ClientRectangle.Height - 1);
        }

        /// <summary>
        /// Field names dragged from a ListView are accepted as a copy, and a child panel dragged
        /// within this panel as a move; any other data leaves Effect untouched.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            if(e.Data.GetDataPresent(typeof(System.Windows.Forms.ListView.SelectedListViewItemCollection)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if(e.Data.GetDataPresent(typeof(LabelPanel.FieldPanel)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Escape cancels a drag started from the panel or from a child; otherwise the default
        /// action applies.
        /// </summary>
        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed == true)
            {
                e.Action = DragAction.Cancel;
            }
        }

        /// <summary>
        /// Handles both kinds of drop: ListView items become new panels placed after the last one,
        /// and a dragged child is moved within the label list, which rebuilds every panel.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            if(e.Data.GetDataPresent(typeof(System.Windows.Forms.ListView.SelectedListViewItemCollection)))
            {
                System.Windows.Forms.ListView.SelectedListViewItemCollection items =
                    (System.Windows.Forms.ListView.SelectedListViewItemCollection)e.Data.GetData(typeof(System.Windows.Forms.ListView.SelectedListViewItemCollection));
                // The screen drop point is converted to client coordinates; only the converted Y
                // is used, to decide between joining the last row and opening a new one.
                Rectangle screenPoint = new Rectangle(e.X, e.Y, 10, 10);
                Rectangle localPoint = this.RectangleToClient(screenPoint);
                this.SuspendLayout();
                foreach(System.Windows.Forms.ListViewItem item in items)
                {
                    // The sorted list is read again for each item so the panel just added becomes
                    // lastPanel for the next one.
                    ArrayList list = this.GetSortedPanelList();
                    FieldPanel lastPanel = list.Count > 0 ? (FieldPanel)list[list.Count-1] : null;
                    FieldPanel insertPanel = this.CreateFieldPanel((DicomLabelInfo)item.Tag);

                    // A null panel means CreateFieldPanel did not add one, so the item is skipped.
                    if (insertPanel == null)
                    {
                        continue;
                    }

                    switch(this.Anchor)
                    {
                        // Top-left example: last panel at (40,16) with width 30 and HEIGHT 16; a
                        // drop at Y 20 is above 32, so the new panel goes to (70,16), while a drop
                        // at Y 50 starts a row at (0,32). Because the drop point stays fixed while
                        // lastPanel moves on, several items dropped low can open more than one new
                        // row.
                        case AnchorStyles.Left|AnchorStyles.Top:
                            if(lastPanel == null)
                            {
                                insertPanel.Location = new Point(0, 0);
                            }
                            else if(localPoint.Y < lastPanel.Location.Y + LabelPanel.FieldPanel.HEIGHT)
                            {
                                insertPanel.Location = new Point(lastPanel.Location.X + lastPanel.Width, lastPanel.Location.Y);
                            }
                            else
                            {
                                insertPanel.Location = new Point(0, lastPanel.Location.Y + LabelPanel.FieldPanel.HEIGHT);
                            }
                            break;

                        // Right-anchored rows grow leftwards, so the new panel ends where the last
                        // panel begins, or at the right edge when it opens a new row.
                        case AnchorStyles.Right | AnchorStyles.Top:
                            if(lastPanel == null)
                            {
                                insertPanel.Location = new Point(this.Width - insertPanel.Width, 0);
                            }
                            else if(localPoint.Y < lastPanel.Location.Y + LabelPanel.FieldPanel.HEIGHT)
                            {
                                insertPanel.Location = new Point(lastPanel.Location.X - insertPanel.Width, lastPanel.Location.Y);
                            }
                            else
                            {
                                insertPanel.Location = new Point(this.Width - insertPanel.Width, lastPanel.Location.Y + LabelPanel.FieldPanel.HEIGHT);
                            }
                            break;

                        // Bottom-anchored rows stack upwards: a drop below the top of the last row
                        // joins that row, and anything higher opens a row HEIGHT pixels above it.
                        case AnchorStyles.Left | AnchorStyles.Bottom:
                            if(lastPanel == null)
                            {
                                insertPanel.Location = new Point(0, this.Height - LabelPanel.FieldPanel.HEIGHT);
                            }
                            else if(localPoint.Y > lastPanel.Location.Y)
                            {
                                insertPanel.Location = new Point(lastPanel.Location.X + lastPanel.Width, lastPanel.Location.Y);
                            }
                            else
                            {
                                insertPanel.Location = new Point(0, lastPanel.Location.Y - LabelPanel.FieldPanel.HEIGHT);
                            }
                            break;
    
                        case AnchorStyles.Right | AnchorStyles.Bottom:
                            if(lastPanel == null)
                            {
                                insertPanel.Location = new Point(this.Width - insertPanel.Width, this.Height - LabelPanel.FieldPanel.HEIGHT);
                            }
                            else if(localPoint.Y > lastPanel.Location.Y)
                            {
                                insertPanel.Location = new Point(lastPanel.Location.X - insertPanel.Width, lastPanel.Location.Y);
                            }
                            else
                            {
                                insertPanel.Location = new Point(this.Width - insertPanel.Width, lastPanel.Location.Y - LabelPanel.FieldPanel.HEIGHT);
                            }
                            break;
                    }
                }
                // These panels are only positioned and labelList is not rewritten; the next read
                // of Labels picks them up from their positions.
                this.ResumeLayout(true);
            }
            else if(e.Data.GetDataPresent(typeof(LabelPanel.FieldPanel)))
            {
                // With fewer than two panels there is nothing to reorder.
                ArrayList list = this.GetSortedPanelList();
                if(list.Count < 2)
                {
                    return;
                }

                Rectangle screenPoint = new Rectangle(e.X, e.Y, 10, 10);
                Rectangle localPoint = this.RectangleToClient(screenPoint);
                // insertPanelAfter names the panel the dragged one will follow; sameLine says
                // whether the dragged panel joins that panel's row (true) or gets a row of its own
                // after it (false).
                FieldPanel insertPanelAfter = null;
                FieldPanel lastPanel = (FieldPanel)list[list.Count-1];
                bool sameLine = true;

                switch (this.Anchor)
                {
                    // For top anchors the row search runs only when the drop lies above the bottom
                    // of the last row.
                    case AnchorStyles.Left|AnchorStyles.Top:
                    case AnchorStyles.Right|AnchorStyles.Top:

                        if (localPoint.Y < lastPanel.Location.Y+lastPanel.Height)
                        {
                            // Finds the first panel in reading order whose row spans the drop Y
                            // and walks on to the last panel of that row, so the dragged panel is
                            // appended to the end of the row it was dropped on. Example: with rows
                            // at Y 0 and 16, a drop at Y 20 selects the last panel of the Y 16
                            // row.
                            for(int i = 0; i < list.Count && insertPanelAfter == null; i++)
                            {
                                FieldPanel fp = (FieldPanel)list[i];
                                if(localPoint.Y >= fp.Location.Y)
                                {
                                    if(localPoint.Y < fp.Location.Y+fp.Height)
                                    {
                                        i++;
                                        for( ; i < list.Count; i++)
                                        {
                                            FieldPanel next = (FieldPanel)list[i];
                                            if(next.Location.Y != fp.Location.Y)
                                            {
                                                insertPanelAfter = fp;
                                                sameLine = true;
                                                break;
                                            }

                                            fp = next;
                                        }

                                        // The row ran to the end of the list, so its last panel is
                                        // the target.
                                        if (i >= list.Count)
                                        {
                                            insertPanelAfter = fp;
                                            sameLine = true;
                                        }
                                    }
                                }
                            }
                        }

                        // If we are dragging outside the bounds of the panel...

                        if (lastPanel == this.draggingPanel)
                        {
                            // When the dragged panel is itself the last one and is dropped below
                            // it, it goes after the panel before it on a new row, which keeps it
                            // last but gives it a row of its own. Both operands are typed
                            // FieldPanel, so == here compares tag and modality.
                            if (localPoint.Y > draggingPanel.Location.Y + draggingPanel.Height)
                            {
                                insertPanelAfter = (FieldPanel)list[list.Count-2];
                                sameLine = false;
                            }
                        }

                        break;

                    case AnchorStyles.Left|AnchorStyles.Bottom:
                    case AnchorStyles.Right|AnchorStyles.Bottom:

                        // Bottom anchors mirror this: rows are sorted from the bottom up, so the
                        // search runs when the drop lies below the top of the highest row.
                        if (localPoint.Y > lastPanel.Location.Y)
                        {
                            for(int i = 0; i < list.Count && insertPanelAfter == null; i++)
                            {
                                FieldPanel fp = (FieldPanel)list[i];
                                if(localPoint.Y >= fp.Location.Y)
                                {
                                    if(localPoint.Y < fp.Location.Y+fp.Height)
                                    {
                                        i++;
                                        for( ; i < list.Count; i++)
                                        {
                                            FieldPanel next = (FieldPanel)list[i];
                                            if(next.Location.Y != fp.Location.Y)
                                            {
                                                insertPanelAfter = fp;
                                                sameLine = true;
                                                break;
                                            }

                                            fp = next;
                                        }

                                        if (i >= list.Count)
                                        {
                                            insertPanelAfter = fp;
                                            sameLine = true;
                                        }
                                    }
                                }
                            }
                        }

                        // If we are dragging outside the bounds of the panel...

                        if (lastPanel == this.draggingPanel)
                        {
                            // Dragging the last panel above its own top gives it a row of its own,
                            // as in the top case.
                            if (localPoint.Y < draggingPanel.Location.Y)
                            {
                                insertPanelAfter = (FieldPanel)list[list.Count-2];
                                sameLine = false;
                            }
                        }

                        break;
                }

                // If insertPanelAfter is null we are dragging it some place that is past
                // everything on the Y axis so is should be at the end of the list.

                if (insertPanelAfter == null)
                {
                    // The dragged panel is already last, so dropping it past everything changes
                    // nothing.
                    if(lastPanel == this.draggingPanel)
                    {
                        return;
                    }

                    // Otherwise the dragged panel goes after the last panel on a new row.
                    insertPanelAfter = lastPanel;
                    sameLine = false;
                }

                // InsertPanelAfter rewrites the label list and assigns it back, which rebuilds all
                // panels; draggingPanel is still set here because DoDragDrop in OnMouseMove only
                // returns after the drop.
                this.InsertPanelAfter(this.draggingPanel, insertPanelAfter, sameLine);
            }
        }

        /// <summary>
        /// Panel the mouse was pressed on; cleared on mouse-up, on a move over a different control,
        /// and after the drag ends.
        /// </summary>
        private LabelPanel.FieldPanel draggingPanel;
        /// <summary>
        /// Mouse-down point in the pressed panel's coordinates, compared with later moves to detect
        /// a drag.
        /// </summary>
        private Point dragStart;
        
        /// <summary>
        /// Delegates created once in the constructor and attached to every new FieldPanel.
        /// </summary>
        private MouseEventHandler fpMouseDownHandler;
        private MouseEventHandler fpMouseMoveHandler;
        private MouseEventHandler fpMouseUpHandler;
        private QueryContinueDragEventHandler fpQueryContinueDragHandler;
        private DragEventHandler fpDragOverHandler;
        private DragEventHandler fpDragDropHandler;
        private EventHandler fpDoubleClickHandler;

        /// <summary>
        /// Only records the candidate; the drag itself starts in OnMouseMove once the pointer has
        /// moved far enough.
        /// </summary>
        private void OnFPMouseDown(object sender, MouseEventArgs e)
        {
            this.draggingPanel = (FieldPanel)sender;
            this.dragStart = new Point(e.X, e.Y);
        }

        /// <summary>
        /// Starts a move drag once the pointer has moved more than 4 pixels on either axis from
        /// dragStart over the pressed panel: pressing at (10,5) and moving to (15,5) starts it,
        /// while (13,8) does not. Movement over any other control clears the candidate.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if(this.draggingPanel != null && sender == this.draggingPanel)
            {
                if(Math.Abs(this.dragStart.X - e.X) > 4 || Math.Abs(this.dragStart.Y - e.Y) > 4)
                {
                    // DoDragDrop blocks until the drop finishes, so the drop handlers still see
                    // draggingPanel before it is cleared here.
                    this.DoDragDrop(this.draggingPanel, DragDropEffects.Move);
                    this.draggingPanel = null;
                }
            }
            else
            {
                this.draggingPanel = null;
            }
        }

        private void OnFPMouseUp(object sender, MouseEventArgs e)
        {
            this.draggingPanel = null;
        }

        /// <summary>
        /// Label equality uses only modality and tag, so the NewLine value passed does not matter;
        /// RemoveLabel keeps the row break, and assigning the list back rebuilds the panels.
        /// </summary>
        private void OnFPDoubleClick(object sender, EventArgs e)
        {
            var fieldPanel = (FieldPanel)sender;
            var labels = this.Labels;
            this.RemoveLabel(new LabelPanel.Label(true, fieldPanel.DicomLabel), labels);
            this.Labels = labels;
        }

        /// <summary>
        /// A panel accepts a dragged panel unless it is the same one; sender and GetData are both
        /// typed object here, so != compares references rather than using the overloaded equality.
        /// </summary>
        private void OnFPDragOver(object sender, DragEventArgs e)
        {
            if(e.Data.GetDataPresent(typeof(LabelPanel.FieldPanel)) && sender != e.Data.GetData(typeof(LabelPanel.FieldPanel)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Dropping onto a panel inserts the dragged one before it. If the target starts a row (it
        /// is first in the list or sits at a different Y from its predecessor), the dragged panel
        /// gets a row of its own before the target's row; otherwise it joins the target's row just
        /// ahead of it.
        /// </summary>
        private void OnFPDragDrop(object sender, DragEventArgs e)
        {
            ArrayList list = this.GetSortedPanelList();
            FieldPanel panel = (FieldPanel)sender;

            bool newLine = true;

            int idx = list.IndexOf(panel);
            if(idx > 0)
            {
                newLine = ((FieldPanel)list[idx-1]).Location.Y != panel.Location.Y;
            }

            this.InsertPanelBefore(this.draggingPanel, panel, newLine);
        }

        /// <summary>
        /// One entry of the model: a label and whether its row ends after it. Equality considers
        /// only the modality and tag, which lets a freshly built Label locate an existing entry
        /// through IndexOf or Remove.
        /// </summary>
        public class Label
        {
            public Label(bool newLine, DicomLabelInfo dicomLabel)
            {
                this.newLine = newLine;
                this._dicomLabel = dicomLabel;
            }

            public bool NewLine { get { return this.newLine; } set { this.newLine = value; } }
            public DicomLabelInfo DicomLabel { get { return _dicomLabel; } }
            private bool newLine;

            /// <summary>
            /// The casts to object compare references, so two nulls are equal and a null never
            /// equals a label, without recursing into this operator.
            /// </summary>
            public static bool operator ==(Label l1, Label l2)
            {
                if ((object)l1 == null || (object)l2 == null)
                {
                    return (object)l1 == (object)l2;
                }

                return l1.DicomLabel.Modality == l2.DicomLabel.Modality && l1.DicomLabel.DicomTag == l2.DicomLabel.DicomTag;
            }

            public static bool operator !=(Label l1, Label l2)
            {
                return !(l1 == l2);
            }

            public override bool Equals(Object obj)
            {
                Label l = obj as Label;
                if (l == null)
                {
                    return false;
                }

                return this == l;
            }

            private DicomLabelInfo _dicomLabel;

            /// <summary>
            /// Hashing by tag alone stays consistent with equality, since equal labels share a tag.
            /// </summary>
            public override int GetHashCode()
            {
                return this.DicomLabel.DicomTag.GetHashCode();
            }
        }

        /// <summary>
        /// Draws one label as a bordered box sized to its text; its equality by tag and modality
        /// matches that of Label.
        /// </summary>
        private class FieldPanel : Panel
        {
            /// <summary>
            /// Reading Handle creates the window so that a Graphics can be made to measure the
            /// text. Width is the rounded text width plus a border on each side: 37.6 pixels of
            /// text gives 38 + 4 = 42.
            /// </summary>
            public FieldPanel(DicomLabelInfo field, DicomLabelProperties labelProperties)
            {
                this.field = field;
                this.AllowDrop = true;
                this.UpdateLabelProperty(labelProperties);

                Graphics g = Graphics.FromHwnd(this.Handle);
                this.labelSize = g.MeasureString(this.DisplayString, DicomImageLabel.DefaultFont);
                this.Width = (int)(this.labelSize.Width+0.5) + 2 * BORDER_WIDTH;
                this.Height = LabelPanel.FieldPanel.HEIGHT;
                this.BackColor = App.Instance.MainForm.BackgroundColor;
            }

            /// <summary>
            /// This overload applies wherever both operands are typed FieldPanel, including the
            /// comparisons with draggingPanel in the drop handler.
            /// </summary>
            public static bool operator ==(FieldPanel fp1, FieldPanel fp2)
            {
                if ((object)fp1 == null || (object)fp2 == null)
                {
                    return (object)fp1 == (object)fp2;
                }

                return fp1.field.DicomTag == fp2.field.DicomTag && fp1.field.Modality == fp2.field.Modality;
             }

            public static bool operator !=(FieldPanel fp1, FieldPanel fp2)
            {
                return !(fp1 == fp2);
            }

            public override bool Equals(Object obj)
            {
                FieldPanel fp = obj as FieldPanel;
                if (fp == null)
                {
                    return false;
                }

                return this == fp;
            }

            public DicomLabelInfo DicomLabel
            {
                get
                {
                    return this.field;
                }
            }

            public override int GetHashCode()
            {
                return field.DicomTag.GetHashCode();
            }

            /// <summary>
            /// With settings given, the brush uses their colour; with null, the level's brush is
            /// taken from DicomImageLabel. Nothing is repainted here.
            /// </summary>
            public void UpdateLabelProperty(DicomLabelProperties labelProperties)
            {
                _labelProperties = labelProperties;
                if (_labelProperties != null)
                {
                    _brush = new SolidBrush(_labelProperties.LabelColor);
                }
                else
                {
                    _brush = DicomImageLabel.GetBrush((DicomLabelLevel)this.field.Level);
                }
            }

            /// <summary>
            /// Asks for the localized label of the tag, passing the field's Label; when that comes
            /// back null or empty, the localized name is requested with the field's Name instead.
            /// </summary>
            private string DisplayString
            {
                get
                {
                    string localizedValue = EnumRes.GetEnumLocaleLabel<Meltavex.Libraries.Dicom.DicomDataset.Tag>((Meltavex.Libraries.Dicom.DicomDataset.Tag)this.field.DicomTag, this.field.Label);

                    if (localizedValue != null && localizedValue != "")
                    {
                        return localizedValue;
                    }

                    return EnumRes.GetEnumLocaleName<Meltavex.Libraries.Dicom.DicomDataset.Tag>((Meltavex.Libraries.Dicom.DicomDataset.Tag)this.field.DicomTag, this.field.Name);
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                e.Graphics.DrawRectangle(LabelPanel.FieldPanel.borderPen,
                                         0,
                                         0,
                                         this.ClientRectangle.Width - 1,
                                         this.ClientRectangle.Height - 1);

                // Text is centred using the rounded measured size: a width of 42 with 38 pixels of
                // text starts at 21 - 19 = 2, and a height of 16 with text 13.4 high starts at 8 -
                // 13/2 = 2 by integer division.
                e.Graphics.DrawString(this.DisplayString,
                                      DicomImageLabel.DefaultFont,
                                      this._brush,
                                      this.Width/2 - ((int)(labelSize.Width+0.5f)/2),
                                      this.Height/2 - ((int)(labelSize.Height+0.5)/2));
            }

            private DicomLabelInfo field;
            private SizeF labelSize;
            private DicomLabelProperties _labelProperties = null;
            private Brush _brush = null;

            /// <summary>
            /// Fixed row height used by every layout and drop calculation in LabelPanel.
            /// </summary>
            public const int HEIGHT = 16;
            private const int BORDER_WIDTH = 2;
            /// <summary>
            /// Outline pen shared by all field panels.
            /// </summary>
            private static Pen borderPen = new Pen(Color.White, 1f);
        }

        /// <summary>
        /// Top-left reading order: smaller Y first, then smaller X.
        /// </summary>
        class UpperLeftComparer : IComparer
        {
            public int Compare(Object x, Object y)
            {
                LabelPanel.FieldPanel fx = (LabelPanel.FieldPanel)x;
                LabelPanel.FieldPanel fy = (LabelPanel.FieldPanel)y;
                int result = fx.Location.Y.CompareTo(fy.Location.Y);
                if(result == 0)
                {
                    result = fx.Location.X.CompareTo(fy.Location.X);
                }

                return result;
            }
        }

        /// <summary>
        /// Top-right order: smaller Y first, then larger X, so a row runs from the right edge
        /// inwards.
        /// </summary>
        class UpperRightComparer : IComparer
        {
            public int Compare(Object x, Object y)
            {
                LabelPanel.FieldPanel fx = (LabelPanel.FieldPanel)x;
                LabelPanel.FieldPanel fy = (LabelPanel.FieldPanel)y;
                int result = fx.Location.Y.CompareTo(fy.Location.Y);
                if(result == 0)
                {
                    result = fy.Location.X.CompareTo(fx.Location.X);
                }

                return result;
            }
        }

        /// <summary>
        /// Bottom-left order: larger Y first, so the bottom row comes first, then smaller X.
        /// </summary>
        class LowerLeftComparer : IComparer
        {
            public int Compare(Object x, Object y)
            {
                LabelPanel.FieldPanel fx = (LabelPanel.FieldPanel)x;
                LabelPanel.FieldPanel fy = (LabelPanel.FieldPanel)y;
                int result = fy.Location.Y.CompareTo(fx.Location.Y);
                if(result == 0)
                {
                    result = fx.Location.X.CompareTo(fy.Location.X);
                }

                return result;
            }
        }

        /// <summary>
        /// Bottom-right order: larger Y first, then larger X.
        /// </summary>
        class LowerRightComparer : IComparer
        {
            public int Compare(Object x, Object y)
            {
                LabelPanel.FieldPanel fx = (LabelPanel.FieldPanel)x;
                LabelPanel.FieldPanel fy = (LabelPanel.FieldPanel)y;
                int result = fy.Location.Y.CompareTo(fx.Location.Y);
                if(result == 0)
                {
                    result = fy.Location.X.CompareTo(fx.Location.X);
                }

                return result;
            }
        }

        /// <summary>
        /// Matches labels by tag alone, so entries of every modality with that tag are affected.
        /// Delete removes them from a copy of the list, and update writes the new Label text into
        /// their DicomLabelInfo objects. In both cases the list is assigned back, which rebuilds
        /// the panels and remeasures their widths for the new text.
        /// </summary>
        public void DeleteOrUpdateLabel(DicomLabelInfo dicomLabel, bool isDelete)
        {
            var currentLabels = new List<LabelPanel.Label>();
            currentLabels.AddRange(this.Labels.Cast<Label>());
            // ToList takes a snapshot, so currentLabels can be changed while the matches are
            // iterated.
            var removedLabel = currentLabels.Where(x => x.DicomLabel.DicomTag == dicomLabel.DicomTag).ToList();
            if (isDelete)
            {
                foreach (var removeLabel in removedLabel)
                {
                    currentLabels.Remove(removeLabel);
                }
            }
            else
            {
                foreach (var updateLable in removedLabel)
                {
                    updateLable.DicomLabel.Label = dicomLabel.Label;
                }
            }

            this.Labels = new ArrayList(currentLabels);
        }

        /// <summary>
        /// Moves a panel's label to just after another's. The dragged label is removed first, so
        /// the target index is looked up in the shortened list. The target's NewLine becomes
        /// !sameLine while the inserted label always ends a row: with sameLine true the inserted
        /// label takes over the row end, and with false both end a row and the inserted one stands
        /// alone.
        /// </summary>
        private void InsertPanelAfter(FieldPanel panelToInsert,
                                      FieldPanel panelItGoesAfter,
                                      bool sameLine)
        {
            if(panelToInsert == null)
            {
                return;
            }

            Label insertItem = new Label(true, panelToInsert.DicomLabel);
            ArrayList labels = this.Labels;

            this.RemoveLabel(insertItem, labels);

            int idx = labels.IndexOf(new Label(true, panelItGoesAfter.DicomLabel))+1;      

            ((Label)labels[idx-1]).NewLine = !sameLine;
            labels.Insert(idx, insertItem);

            this.Labels = labels;
        }

        /// <summary>
        /// Moves a panel's label to just before another's, with the caller choosing whether it ends
        /// a row; removing it first keeps the target index valid in the shortened list.
        /// </summary>
        private void InsertPanelBefore(FieldPanel panelToInsert,
                                       FieldPanel panelItGoesBefore,
                                       bool newLine)
        {
            if(panelToInsert == null)
            {
                return;
            }

            Label insertItem = new Label(newLine, panelToInsert.DicomLabel);
            ArrayList labels = this.Labels;

            this.RemoveLabel(insertItem, labels);

            int idx = labels.IndexOf(new Label(true, panelItGoesBefore.DicomLabel));

            labels.Insert(idx, insertItem);

            this.Labels = labels;
        }

        /// <summary>
        /// Deletes the entry equal to label while keeping the row break: if the removed entry ended
        /// a row, its predecessor now ends it. Example: A false, B true and C true with B removed
        /// gives A true and C true. When the first entry is removed, no flag is moved.
        /// </summary>
        private void RemoveLabel(Label label, ArrayList labels)
        {
            int idx = labels.IndexOf(label);

            if (((Label)labels[idx]).NewLine && idx > 0)
            {
                ((Label)labels[idx-1]).NewLine = true;
            }

            labels.RemoveAt(idx);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.ResumeLayout(false);

        }

        /// <summary>
        /// Outline colour of the whole label panel, shared by all instances.
        /// </summary>
        private static Pen borderPen = new Pen(Color.YellowGreen, 1f);

        /// <summary>
        /// The model: labels in layout order, reused by the Labels getter.
        /// </summary>
        private ArrayList labelList = new ArrayList();
        /// <summary>
        /// Per-tag colour settings keyed by modality followed by tag; null until
        /// UpdateLabelProperties runs.
        /// </summary>
        private Dictionary<string, DicomLabelProperties> _labelProperties;
        /// <summary>
        /// Per-level settings used when no per-tag entry exists.
        /// </summary>
        private List<DicomLabelLevelProperties> _labelLevelProperties = new List<DicomLabelLevelProperties>();
    }
}
