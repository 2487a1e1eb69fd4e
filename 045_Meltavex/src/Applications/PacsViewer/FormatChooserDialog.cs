using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Shows a grid of buttons for choosing a layout. Hovering over a cell highlights the rectangle
	/// from the top-left corner down to that cell, and clicking it raises FormatChosen with NumRows
	/// and NumColumns set to the chosen size.
	/// </summary>
	public class FormatChooserDialog : HideOnMouseLeaveDialog
	{
		/// <summary>
		/// Number of rows the dialog is currently set to display for (including rows not filled with buttons).
		/// </summary>
		int _currentRows = 1;

		/// <summary>
		/// Number of columns the dialog is currently set to display for (including columns not filled with buttons).
		/// </summary>
		int _currentColumns = 1;

		/// <summary>
		/// Maximum number of rows that this dialog supports.
		/// </summary>
		int _maxRows = 10;

		/// <summary>
		/// Maximum number of columns that this dialog supports.
		/// </summary>
		int _maxColumns = 20;

		/// <summary>
		/// The intial number of rows the dialog displays, if the maxsize button has not been clicked.
		/// </summary>
		int _initialRows;

		/// <summary>
		/// The intial number of columns the dialog displays, if the maxsize button has not been clicked.
		/// </summary>
		int _initialColumns;

		/// <summary>
		/// Whether or not the maximize button has been clicked.
		/// </summary>
		bool _maximized = false;

		/// <summary>
		/// The current number of rows associated with this dialog.
		/// </summary>
		int _numRows = 1;

		/// <summary>
		/// The current number of columns associated with this dialog.
		/// </summary>
		int _numColumns = 1;

		/// <summary>
		/// A map of the buttons that are being displayed on this dialog.
		/// </summary>
		ButtonEx[,] _buttons;

		/// <summary>
		/// Indicates whether or not the maxsize button should be displayed.
		/// </summary>
		bool _canMaximize = true;

		private System.Windows.Forms.Panel _displayPanel;
		private System.Windows.Forms.Label _label1;
		private System.Windows.Forms.Label _valueLabel;
		private System.Windows.Forms.Panel _buttonPanel;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _maxSizeBtn;
		private System.ComponentModel.Container components;

		#region Properties

		/// <summary>
		/// The current number of rows associated with this dialog.
		/// </summary>
		public int NumRows
		{
			set
			{
				_numRows = value;
				// This recolours the buttons, so _buttons must already be built and wide enough to
				// cover _currentRows by _currentColumns.
				UpdateStartColors();
			}
			get
			{
				return _numRows;
			}
		}

		/// <summary>
		/// The current number of columns associated with this dialog.
		/// </summary>
		public int NumColumns
		{
			set
			{
				_numColumns = value;
                UpdateStartColors();
			}
			get
			{
				return _numColumns;
			}
		}

		public bool CanMaximize
		{
			get { return _canMaximize; }
			set 
			{ 
				_canMaximize = value;
				// Hiding also disables the button, so the maximize toggle cannot be reached by
				// keyboard either.
				_maxSizeBtn.Enabled = _maxSizeBtn.Visible = _canMaximize; 
			}
		}

		#endregion

		/// <summary>
		/// Event Handler fired when a format is chosen.
		/// </summary>
		public event EventHandler FormatChosen;

		/// <summary>
		/// A class encapsulating a button type that records its row and col.
		/// </summary>
		class ButtonEx : Button
		{
			int row;
			int col;

			/// <summary>
			/// The row and column are fixed at construction. The click and hover handlers read them
			/// to find the chosen grid size.
			/// </summary>
			public ButtonEx(int row, int col) : base()
			{
				this.row = row;
				this.col = col;
				this.Text = "";
			}

			public int Row { get { return row; } }
			public int Column { get { return col; } }
		}

		public FormatChooserDialog(int maxRows, int maxColumns) : base()
		{
			InitializeComponent();

			//Need to make sure the cancel button's dialog result
			//does not these dialog to be closed
			_cancelButton.DialogResult = DialogResult.None;

			// The arguments set the starting grid size, not the upper bound. The upper bound is
			// _maxRows by _maxColumns, which is 10 by 20.
			_currentRows = _initialRows = maxRows;
			_currentColumns = _initialColumns = maxColumns;

			//Setup the buttom panel
			SetupButtonPanel(maxColumns, maxRows);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(FormatChooserDialog));
			this._displayPanel = new System.Windows.Forms.Panel();
			this._maxSizeBtn = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._valueLabel = new System.Windows.Forms.Label();
			this._label1 = new System.Windows.Forms.Label();
			this._buttonPanel = new System.Windows.Forms.Panel();
			this._displayPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _displayPanel
			// 
			this._displayPanel.Controls.Add(this._maxSizeBtn);
			this._displayPanel.Controls.Add(this._cancelButton);
			this._displayPanel.Controls.Add(this._valueLabel);
			this._displayPanel.Controls.Add(this._label1);
			componentResourceManager.ApplyResources(this._displayPanel, "displayPanel");
			this._displayPanel.Name = "displayPanel";
			// 
			// _maxSizeBtn
			// 
			componentResourceManager.ApplyResources(this._maxSizeBtn, "maxSizeBtn");
			this._maxSizeBtn.Name = "maxSizeBtn";
			this._maxSizeBtn.UseVisualStyleBackColor = true;
			this._maxSizeBtn.Click += new System.EventHandler(this.MaxBtn_Click);
			// 
			// _cancelButton
			// 
			componentResourceManager.ApplyResources(this._cancelButton, "cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "cancelButton";
			this._cancelButton.Click += new System.EventHandler(this.OnCancelClicked);
			// 
			// _valueLabel
			// 
			componentResourceManager.ApplyResources(this._valueLabel, "valueLabel");
			this._valueLabel.Name = "valueLabel";
			// 
			// _label1
			// 
			componentResourceManager.ApplyResources(this._label1, "label1");
			this._label1.Name = "label1";
			// 
			// _buttonPanel
			// 
			componentResourceManager.ApplyResources(this._buttonPanel, "buttonPanel");
			this._buttonPanel.Name = "buttonPanel";
			// 
			// FormatChooserDialog
			// 
			componentResourceManager.ApplyResources(this, "$this");
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._buttonPanel);
			this.Controls.Add(this._displayPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FormatChooserDialog";
			this.ShowInTaskbar = false;
			this._displayPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Sets the starting buttons that will be highlighted.
		/// </summary>
		private void UpdateStartColors()
		{
			//Match all buttons within the range of numRows and numColumns
			SetButtonColors(_numColumns, _numRows, new CompareInts( (x,y) => {return x < y; } ));
			// Here the comparison is strict and the label shows one more than each count. For
			// example, NumRows = 2 highlights rows 0 and 1, but the label reads 3.
			_valueLabel.Text = String.Format(Strings.FormatChooserDialog0001, _numRows+1, _numColumns+1 );
		}

		/// <summary>
		/// Handles button ex mouse enter event.
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">argument</param>
		private void OnButtonExMouseEnter(object sender, EventArgs e)
		{
			ButtonEx btn = (ButtonEx)sender;
			// The comparison is inclusive so that the hovered button itself is highlighted.
			// Hovering at row 1, column 2 highlights a 2 by 3 block.
			SetButtonColors(btn.Column, btn.Row, new CompareInts( (x,y) => {return x <= y; } ));
			_valueLabel.Text = String.Format(Strings.FormatChooserDialog0001, btn.Row+1, btn.Column+1 );
		}

		/// <summary>
		/// Private compare method to use below with SetButtonColor method.
		/// </summary>
		private delegate bool CompareInts(int x, int y);

		/// <summary>
		/// Handle button ex click events.
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">The Argument</param>
		private void OnButtonExClicked(object sender, EventArgs e)
		{
			//Save our choice
			_numRows = ((ButtonEx)sender).Row + 1;
			// Row and Column are zero-based, so 1 is added to turn them into counts.
			_numColumns = ((ButtonEx)sender).Column + 1;

			//Fire event to let people know that format was chosen.
			if (FormatChosen != null)
				FormatChosen(this, EventArgs.Empty);

			//Hide the dialog now that the formmat was chosen.
			this.Hide();
		}

		/// <summary>
		/// Handle the cancel event.
		/// </summary>
		/// <param name="sender">the sender.</param>
		/// <param name="e">the argument.</param>
		private void OnCancelClicked(object sender, EventArgs e)
		{
			// The form is hidden rather than closed so it can be shown again. Because the
			// constructor sets the cancel button's DialogResult to None, clicking it does not
			// close the form.
			this.Hide();
		}

		/// <summary>
		/// Sets the buttons based upon the given row and column.
		/// </summary>
		/// <param name="columnNum">column to match.</param>
		/// <param name="rowNum">row to match.</param>
		/// <param name="comparer">comparison operator</param>
		private void SetButtonColors(int columnNum, int rowNum, CompareInts comparer)
		{
			//Color all buttons matching the given row and column to be DarkGray, hightlighting the 
			//given selection for the user.  Everything else should be colored Gray.
			for (int i = 0; i < _currentRows; i++)
			{
				for (int j = 0; j < _currentColumns; j++)
				{
					// A button is highlighted only when both its row and its column pass the
					// comparison; all other buttons are reset to Gray.
					if (comparer(j, columnNum) && comparer(i, rowNum))
					{
						_buttons[i, j].BackColor = Color.DarkGray;
					}
					else
					{
						_buttons[i, j].BackColor = Color.Gray;
					}
				}
			}
		}

		/// <summary>
		/// Handler for the maxsize button click event.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">The argument</param>
		private void MaxBtn_Click(object sender, EventArgs e)
		{
			if (_maximized)
			{
				//The maximize button has been clicked, revert to the initial rows and columns and 
				//set the display label appropriately.
				_currentRows = _initialRows;
				_currentColumns = _initialColumns;
				// Flips between the starting size and the maximum size. The button text then names
				// the action the next click will take.
				_maximized = !_maximized;
				_maxSizeBtn.Text = Strings.R_FormatChooserDialog0003;
			}
			else
			{
				//The max button has been clicked, revert to the max rows and columns and
				//set the display label appropriately.
				_currentRows = _maxRows;
				_currentColumns = _maxColumns;
				_maximized = !_maximized;
				_maxSizeBtn.Text = Strings.R_FormatChooserDialog0004;
			}

			//Set the buttons within the button panel to reflect the changes.
			SetupButtonPanel(_currentColumns, _currentRows);			
		}

		/// <summary>
		/// Sets the button for the given number of rows and columns.
		/// </summary>
		/// <param name="columns">Number of columns.</param>
		/// <param name="rows">Number of rows.</param>
		private void SetupButtonPanel(int columns, int rows)
		{
			//Create an array of int's to specify the size of each button column.
			int[] colWidths = new int[columns];
			//Create an array of int's to specify the height of each button row.
			int[] rowHeights = new int[rows];
			//Get the height and width of the button panel.
			int width = _buttonPanel.Width/columns;

			//First fill up every buttons widths and heights with the button width
			for (int i = 0; i < columns; i++)
				colWidths[i] = width;

			//Go back through and evenly distribute any excess width around the buttons.
			int j = 0;
			// This is the remainder of the integer division, which is always less than columns.
			// Spreading it one pixel at a time over the first columns cannot run past the array.
			// For example, a width of 103 over 4 columns gives 26, 26, 26, 25.
			width = _buttonPanel.Width - (width * columns);
			while (width > 0)
			{
				colWidths[j]++;
				width--;
				j++;
			}

			//Do the same for the height as we did for the width.
			int height = _buttonPanel.Height/rows;
			for (int i = 0; i < rows; i++)
				rowHeights[i] = height;

			j = 0;
			// The leftover height is spread over the first rows in the same way, so the rows fill
			// the panel exactly.
			height = _buttonPanel.Height - (height * rows);
			while (height > 0)
			{
				rowHeights[j]++;
				height--;
				j++;
			}

			//Now instiate our buttons.
			_buttons = new ButtonEx[rows, columns];
			int curWidth = 0; int curHeight = 0;

			// Removes the old buttons from the panel before the grid is rebuilt, so the new grid
			// is not added on top of them. The old ButtonEx instances are not disposed here.
			_buttonPanel.Controls.Clear();
			for (int i = 0; i < rows; i++)
			{
				curWidth = 0;
				for (int k = 0; k < columns; k++)
				{
					_buttons[i,k] = new ButtonEx(i, k);
					_buttons[i,k].FlatStyle = FlatStyle.Flat;
					// Each button starts where the one before it ended, so the grid has no gaps or
					// overlaps.
					_buttons[i,k].Location = new Point(curWidth, curHeight);
					_buttons[i,k].Size = new Size(colWidths[k], rowHeights[i]);
					_buttons[i,k].MouseEnter += new EventHandler(OnButtonExMouseEnter);
					_buttons[i,k].Click += new EventHandler(OnButtonExClicked);
					_buttons[i,k].BackColor = Color.Gray;
					_buttonPanel.Controls.Add(_buttons[i,k]);
					curWidth += colWidths[k];
				}
				curHeight += rowHeights[i];
			}

			//initial states.
			_buttons[0,0].BackColor = Color.DarkGray;
			_valueLabel.Text = Strings.R_FormatChooserDialog0002;
		}
	}
}
