/*
 * Lays out a rows-by-columns grid in an inner TableLayoutPanel so that, when the control spans
 * several monitors, each column stays on one monitor. On each layout pass the control's screen
 * rectangle is cut at monitor edges into segments. Visible columns are dealt out to the segments,
 * and each column gets its segment's width divided by that segment's column count, while visible
 * rows split the height evenly. Rows and columns are hidden by setting their size below 1. An
 * Application.Idle handler re-runs layout whenever the control's screen position changes, and
 * layout is skipped while the parent form is minimized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class TiledLayoutPanel : BaseControl
    {
        #region Members
        private int _rows;
        private int _cols;
        private TableLayoutPanel _table;
        private Control _savedParent = null;
        private Point _savedLocation;
        private FormWindowState _oldWindowState;
        private FormWindowState _curWindowState;
        private TableLayoutPanel _oldTable = null;
        #endregion

        #region Properties
        public TableLayoutPanel Table
        {
            get
            {
                return _table;
            }
        }

        public int Rows
        {
            get
            {
                return _rows;
            }
        }

        public int Cols
        {
            get
            {
                return _cols;
            }
        }

        public int VisibleRows
        {
            get
            {
                int rows = 0;
                foreach (RowStyle rowStyle in _table.RowStyles)
                {
                    if (rowStyle.Height > 1.0f) rows++;
                }
                return rows;
            }
        }

        public int VisibleCols
        {
            get
            {
                int cols = 0;
                foreach (ColumnStyle colStyle in _table.ColumnStyles)
                {
                    if (colStyle.Width > 1.0f) cols++;
                }
                return cols;
            }
        }
        #endregion

        /// <summary>
        /// rows and cols must be positive, because they divide the initial size; these first widths
        /// and heights are placeholders that OnLayout replaces.
        /// </summary>
        public TiledLayoutPanel(int rows, int cols)
        {
            _table = new TableLayoutPanel();

            _rows = rows;
            _cols = cols;
            _table.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;

            _table.RowCount = _rows;
            _table.ColumnCount = _cols;
            int width = this.Width / _cols;
            for (int i = 0; i < _cols; i++)
            {
                _table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, width));
            }
            int height = this.Height / _rows;
            for (int i = 0; i < _rows; i++)
            {
                _table.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
            }
            this.Controls.Add(_table);

            // Clears both double-buffering styles on this control through Control.SetStyle.
            typeof(Control).GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(this, new object[] { ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, false });
        }

        protected override void  Dispose(bool disposing)
        {
// Suspends the table's layout and unsubscribes the Idle handler before disposal, so no position
// check runs against a disposing control.
if (_table!=null) _table.SuspendLayout();
            Application.Idle -= Application_Idle;
            
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Records the starting screen origin and starts polling on Idle, since moving the
            // window changes which monitors the control covers.
            _savedLocation = this.PointToScreen(Point.Empty);
            Application.Idle += Application_Idle;
        }

        void Application_Idle(object sender, EventArgs e)
        {
            // Layout is re-run only when the screen origin has moved, for example when the form is
            // dragged to another monitor.
            if (this.IsDisposed || this.Disposing) return;
            var currentlocation = this.PointToScreen(Point.Empty);
            if (currentlocation != _savedLocation)
            {
                this.PerformLayout();
                _savedLocation = currentlocation;
            }
        }

        /// <summary>
        /// A height below 1 means hidden. ShowRow sets a placeholder of 5, which the next OnLayout
        /// replaces with an even share of the height.
        /// </summary>
        public bool RowHidden(int row)
        {
            return (_table.RowStyles[row].Height < 1.0f);
        }

        public void HideRow(int row)
        {
            _table.RowStyles[row].Height = 0;
            this.PerformLayout();
        }

        public void ShowRow(int row)
        {
            _table.RowStyles[row].Height = 5;
            this.PerformLayout();
        }

        /// <summary>
        /// Same rule for columns: a width below 1 means hidden, and ShowCol's placeholder of 5 is
        /// replaced by the next OnLayout.
        /// </summary>
        public bool ColHidden(int col)
        {
            return (_table.ColumnStyles[col].Width < 1.0f);
        }

        public void HideCol(int col)
        {
            _table.ColumnStyles[col].Width = 0;
            this.PerformLayout();
        }

        public void ShowCol(int col)
        {
            _table.ColumnStyles[col].Width = 5;
            this.PerformLayout();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Sizes the client area to the new parent's full size.
            if (this.Parent != null)
                SetClientSizeCore(this.Parent.Size.Width, this.Parent.Size.Height);
        }

        /// <summary>
        /// Hooks Move on this control and each ancestor, so a move anywhere up the chain triggers a
        /// re-layout. When a parent was recorded, it first unhooks along the current parent chain.
        /// </summary>
        private void SetupAncestorMove()
        {
            //Unwire the event on any Ancestors that have been set
            if (_savedParent != null)
            {
                Control ctl = this;
                while (ctl != null)
                {
                    ctl.Move -= Ancestor_Move;
                    ctl = ctl.Parent;
                }
            }

            //Wire the event on the new Ancestors found so that we can be notified when
            //the Control has moved and needs to be scaled again.
            Control c = this;
            while (c != null)
            {
                c.Move += Ancestor_Move;
                c = c.Parent;
            }
            _savedParent = this.Parent;
        }

        protected void Ancestor_Move(object sender, EventArgs e)
        {
            // A disposed panel unhooks itself from the sender instead of laying out.
            if (this.IsDisposed)
            {
                ((Control)sender).Move -= Ancestor_Move;
                return;
            }

            this.PerformLayout();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Keeps the previous and current window states of the parent form, so OnLayout can
            // tell a restore from minimized.
            if (this.ParentForm != null)
            {
                _oldWindowState = _curWindowState;
                _curWindowState = this.ParentForm.WindowState;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            if (this.ParentForm != null)
            {
                // While minimized no layout is done; the current table is remembered in _oldTable
                // when it has any visible row.
                if (this.ParentForm.WindowState == FormWindowState.Minimized)
                {
                    if (VisibleRows > 0)
                        _oldTable = _table;
                    return;
                }
                else if (_oldWindowState == FormWindowState.Minimized)
                {
                    // The first layout after leaving minimized reinstates _oldTable and skips this
                    // pass. It also aligns the old state with the current one, so the next pass
                    // lays out normally.
                    _table.SuspendLayout();
                    _table = _oldTable;
                    _table.ResumeLayout();
                    _oldWindowState = _curWindowState;
                    return;
                }
            }
            _table.SuspendLayout();

            // Monitor edges are found in screen coordinates, so table positions below subtract
            // screenRect.Left to get back to client coordinates.
            var screenRect = this.RectangleToScreen(this.ClientRectangle);
            List<int> boundries = GetScreenBoundaries(screenRect);

            List<segment> theSegments = GetColumnsPerSegment(boundries);

            int col = 0;
            for (int i = 0; i < theSegments.Count; i++)
            {
                segment s = theSegments[i];
                // The table starts at the left edge of the first segment reached while no column
                // has been placed yet.
                if (col == 0)
                {
                    _table.Location = new Point(boundries[i] - screenRect.Left, _table.Location.Y);
                }
                // Hidden columns are skipped without using up a slot in the segment.
                for (int j = 0; j < s.Count; j++)
                {
                    while (ColHidden(col)) col++;
                    // Each column gets the segment width divided by its column count, less one.
                    // Example: 1920 pixels over 3 columns gives 639 each.
                    int colSize = s.Width / s.Count - 1;
                    if (colSize >= 0)
                    {
                        _table.ColumnStyles[col].Width = colSize;
                        col++;
                    }
                }
                // After the last visible column is placed, the table's width is stretched to the
                // right boundary of the current segment.
                if (col == VisibleCols && s.Count > 0)
                 _table.Size = new Size(boundries[i + 1] - screenRect.Left - _table.Location.X, _table.Size.Height);

            }





            for (int i = 0; i < _table.RowStyles.Count; i++)
            {
                RowStyle rStyle = _table.RowStyles[i];
                // Each visible row gets an equal integer share of the height; for example, 1000
                // pixels over 3 visible rows gives 333.
                if (!RowHidden(i))
                    rStyle.Height = (this.Height / VisibleRows);

                // The table is pinned to the top of the client area and given its full height.
                _table.Location = new Point(_table.Location.X, this.ClientRectangle.Top);
                _table.Size = new Size(_table.Size.Width, this.ClientRectangle.Height);
            }

            _table.ResumeLayout(true);
        }

        /// <summary>
        /// Boundaries arrive sorted, so each adjacent pair forms one segment. Each visible column
        /// in turn goes to the segment whose width divided by (count + 1) is largest; ties go to
        /// the earlier segment, and if every score is 0 the first segment takes it. Example: for
        /// segments of 1920 and 1280 and 4 columns, the picks are 1920 (1920 vs 1280), 1280 (960 vs
        /// 1280), 1920 (960 vs 640) and 1920 on a 640 tie, giving 3 and 1.
        /// </summary>
        private List<segment> GetColumnsPerSegment(List<int> boundries)
        {
            List<segment> theSegments = new List<segment>();
            for (int i = 1; i < boundries.Count; i++)
            {
                theSegments.Add(new segment(boundries[i] - boundries[i - 1]));
            }

            for (int i = 0; i < VisibleCols; i++)
            {
                int minSeparatorSize = 0;
                int maxSeparator = 0;
                for (int j = 0; j < theSegments.Count; j++)
                {
                    segment s = theSegments[j];
                    int separationSize = s.Width / (1 + s.Count);
                    if (separationSize > minSeparatorSize)
                    {
                        minSeparatorSize = separationSize;
                        maxSeparator = j;
                    }
                }
                theSegments[maxSeparator].IncrementCount();
            }

            return theSegments;
        }


        /// <summary>
        /// Width of one monitor slice of the control and the number of columns assigned to it.
        /// </summary>
        private class segment
        {
            public int Width;
            public int Count;
            public segment(int width)
            {
                Width = width;
                Count = 0;
            }

            public void IncrementCount()
            {
                Count++;
            }
        }

        /// <summary>
        /// Collects the control's own left and right edges plus the left and right edges of its
        /// overlap with every screen, without duplicates, then sorts them. Example: a rectangle
        /// from 0 to 3200 over monitors 0..1920 and 1920..3200 yields [0, 1920, 3200]; a screen
        /// that does not overlap adds nothing.
        /// </summary>
        public static List<int> GetScreenBoundaries(Rectangle myRectangle)
        {
            List<int> listToReturn = new List<int>();
            listToReturn.Add(myRectangle.Left);
            listToReturn.Add(myRectangle.Right);
            foreach (Screen aScreen in Screen.AllScreens)
            {
                Rectangle theIntersection = Rectangle.Intersect(aScreen.Bounds, myRectangle);
                if (!theIntersection.IsEmpty)
                {
                    if (!listToReturn.Contains(theIntersection.Left))
                        listToReturn.Add(theIntersection.Left);
                    if (!listToReturn.Contains(theIntersection.Right))
                        listToReturn.Add(theIntersection.Right);
                }
            }
            //Sort it so that the boundaries can be used more easily
            listToReturn.Sort();
            return listToReturn;
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
