/*
 * Lays out a grid of rectangular slots inside a bounding rectangle that may span several monitors.
 * Setting the dimensions, image size or bounds only records dirty flags. Reading Slots then runs
 * EnumerateSlots, which does three steps in order: it splits the bounds into per-monitor bands, it
 * resizes the slot array, and it places each slot rectangle. Any change that needs a new layout
 * also raises NeedsEnumeration on the owning LegacyHangingProtocol. The grid round-trips through a
 * "rows cols width height " string, and under smart layout the cell size and grid count are
 * reshaped to the image aspect ratio.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Meltavex.Pacs.PacsViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete
{
	#region ImageSlotManager
	public class ImageSlotManager
	{
		/// <summary>
		/// Orders rectangles by ascending Right edge. Equal edges compare as 0, so List.Sort leaves
		/// the order among ties unspecified.
		/// </summary>
		private class RectRightComparer : System.Collections.Generic.IComparer<Rectangle>
		{
			#region IComparer Members
			public int Compare(Rectangle r1, Rectangle r2)
			{
				if( r1.Right < r2.Right )
				{
					return -1;
				}
				else if( r1.Right == r2.Right )
				{
					return 0;
				}
				else
				{
					return 1;
				}
			}
			#endregion
		}

		/// <summary>
		/// Orders rectangles by ascending Bottom edge, in the same way as RectRightComparer.
		/// </summary>
		private class RectBottomComparer : System.Collections.Generic.IComparer<Rectangle>
		{
			#region IComparer Members
			public int Compare(Rectangle r1, Rectangle r2)
			{
				if( r1.Bottom < r2.Bottom )
				{
					return -1;
				}
				else if( r1.Bottom == r2.Bottom )
				{
					return 0;
				}
				else
				{
					return 1;
				}
			}
			#endregion
		}

		#region Constants
		#region Public
		public const int DEFAULT_NUM_COLUMNS = 3;
		public const int DEFAULT_NUM_ROWS = 2;

		/// <summary>
		/// These strings use the same token order that LoadFromStringList reads: rows, columns,
		/// normalized width, normalized height, then a trailing space. For example,
		/// SMALL_IMAGE_DEFAULT formats to "2 3 0.995 0.0928326 " and the x2 variant to "2 6 ...".
		/// </summary>
		public static readonly string LARGE_IMAGE_DEFAULT = "1 1 0.995 0.9828326 ";
		public static readonly string SMALL_IMAGE_DEFAULT = string.Format("{0} {1} 0.995 0.0928326 ", DEFAULT_NUM_ROWS, DEFAULT_NUM_COLUMNS);
		public static readonly string SMALL_IMAGE_DEFAULT_x2 = string.Format("{0} {1} 0.995 0.0928326 ", DEFAULT_NUM_ROWS, 2 * DEFAULT_NUM_COLUMNS);

		#endregion // Public
		#endregion // Constants

		#region Data
		/// <summary>
		/// CreateImageSlots replaces this array whenever the grid size changes and keeps existing
		/// Slot objects by index.
		/// </summary>
		protected Slot[] slots = new Slot[0];
		private System.Windows.Forms.Control _parentControl;
		private FormControl _parentFormControl;

		/// <summary>
		/// Width holds columns and Height holds rows. Smart layout can make the actual grid differ
		/// from the desired one.
		/// </summary>
		private Size _actualDimensions = new Size(1, 1);
		private Size _desiredDimensions = new Size(1, 1);

		/// <summary>
		/// One entry per horizontal monitor band of the bounds, in left-to-right order, as built by
		/// CalculateDisplayRects.
		/// </summary>
		private int[] _horzWidths;
		private int[] _vertHeights;

		/// <summary>
		/// Right and bottom edges of those bands. The placement loop in CalculateImageSlots uses
		/// them to skip across monitor boundaries.
		/// </summary>
		private int[] _horzRights;
		private int[] _vertBottoms;

		/// <summary>
		/// Dirty flags: one reallocates the slot array, one recomputes the monitor bands, and one
		/// repositions the slots.
		/// </summary>
		private bool _needToCreate = true;
		private bool _needToCalculateDisplayRects = true;
		private bool _needToCalculateImageSlots = true;

		private Size _imageSize;
		private Rectangle _bounds;
		/// <summary>
		/// Size of the bounds as a fraction of the main form's display region. It is set once from
		/// the first accepted Rectangle, or later from a loaded string.
		/// </summary>
		private RectangleF _baseRectangle;
		private bool _doSmartLayout;
		private LegacyHangingProtocol parentProtocol;
		private bool needsEnumeration = true;
		#endregion // Data

		#region Constructors
		public ImageSlotManager( System.Windows.Forms.Control parentControl )
		{
			this._parentControl = parentControl;
			this._parentFormControl = parentControl as FormControl;
		}
		#endregion // Constructors

		#region Properties
		public Size ActualDimensions
		{
			get	{ return	_actualDimensions; }
			// Clamps each side to at least 1. Only an actual change schedules a slot reallocation
			// and a new enumeration.
			private set
			{
				if ( _actualDimensions.Width != value.Width || 
					_actualDimensions.Height != value.Height )
				{
					_actualDimensions.Height = value.Height;
					_actualDimensions.Width = value.Width;

					if ( _actualDimensions.Height < 1  )
					{
						_actualDimensions.Height = 1;

					}
					if ( _actualDimensions.Width < 1  )
					{
						_actualDimensions.Width = 1;
					}
					this._needToCreate = true;
					NeedsEnumeration = true;
				}
			}
		}

		public Size DesiredDimensions
		{
			get{ return _desiredDimensions; }
			// Clamps each side to at least 1 and then copies the value into ActualDimensions, so a
			// new request discards any grid chosen by smart layout.
			set
			{
				if ( _desiredDimensions.Height != value.Height || _desiredDimensions.Width != value.Width )
				{
					_desiredDimensions.Height = value.Height;
					_desiredDimensions.Width = value.Width;

					if ( _desiredDimensions.Height < 1 )
					{
						_desiredDimensions.Height = 1;
					}
					if ( _desiredDimensions.Width < 1 )
					{
						_desiredDimensions.Width = 1;
					}

					ActualDimensions = _desiredDimensions;
				}
			}
		}

		public bool DoSmartLayout
		{
			get{ return _doSmartLayout; }
			set{ _doSmartLayout = value; }
		}

		public Size ImageSize 
		{
			get	{ return _imageSize; }
			// An empty Size resets both sides to 0. Any side that is 0 is then derived from the
			// bounds; for example, bounds of 1200x800 with a 3x2 grid give 400x400. Assigning the
			// current value does nothing.
			set 
			{
				bool setIt = true;

				if( value == new Size() )
				{
					_imageSize.Width = 0;
					_imageSize.Height = 0;
				}
				else if ( _imageSize.Width != value.Width || _imageSize.Height != value.Height )
				{
					_imageSize.Width = value.Width;
					_imageSize.Height = value.Height;
				}
				else
				{
					setIt = false;
				}

				if ( setIt )
				{
					if ( _imageSize.Width == 0 && ActualDimensions.Width != 0)
					{
						_imageSize.Width = Rectangle.Width / ActualDimensions.Width;
					}

					if ( _imageSize.Height == 0 && ActualDimensions.Height != 0)
					{
						_imageSize.Height = Rectangle.Height / ActualDimensions.Height;
					}

					this._needToCalculateImageSlots = true;
					NeedsEnumeration = true;
				}
			}
		}

		public LegacyHangingProtocol ParentHangingProtocol
		{
			get{ return this.parentProtocol; }
			set{ this.parentProtocol = value; }
		}
		public Rectangle Rectangle
		{
			get { return this._bounds; }
			// Ignores bounds narrower or shorter than 1 pixel. Both the monitor bands and the slot
			// positions are marked for recomputation.
			set
			{
				if ( value.Width < 1 || value.Height < 1 )
				{
					return;
				}

				if ( this._bounds != value )
				{
					this._bounds = value;
					
					if ( this._baseRectangle.Width == 0 && this._baseRectangle.Height == 0 )
					{
						this._baseRectangle = GetNormalizedRect( this._bounds );
					}

					this._needToCalculateDisplayRects = true;
					this._needToCalculateImageSlots = true;
					NeedsEnumeration = true;		
				}
			}
		}

		public Slot[] Slots
		{
			// Lazily rebuilds the layout. The flag is cleared after EnumerateSlots returns, even
			// when that method exits early.
			get
			{
				lock ( this.slots )
				{
					if ( NeedsEnumeration )
					{
						EnumerateSlots();
						this.NeedsEnumeration = false;
					}
				}

				return this.slots;
			}
		}

		private bool NeedsEnumeration
		{
			get { return this.needsEnumeration; }
			// Only a true value reaches the parent protocol; clearing the flag stays local to this
			// manager.
			set 
			{
				this.needsEnumeration = value;
				if( this.parentProtocol != null & value )
					this.parentProtocol.NeedsEnumeration = value;

			}
		}

		private Rectangle ParentClientRectangle
		{
			get
			{
				if ( this._parentFormControl != null )
				{
					return this._parentFormControl.ClientRectangle;
				}
				else
				{
					return this._parentControl.ClientRectangle;
				}
			}
		}
		#endregion // Properties

		#region Methods
		public void FromString(string str)
		{
			FromString( str, false );
		}

		/// <summary>
		/// Splits on single spaces. ToString ends with a space, so its output produces an extra
		/// empty last token, which stays in the list.
		/// </summary>
		public void FromString( string str, bool reset )
		{
			if ( str == null )
			{
				return;
			}

			ArrayList list = new ArrayList( str.Split(new char[] {' '}) );
			LoadFromStringList( list, reset );
		}

		/// <summary>
		/// Consumes the first four tokens of the list in place and leaves the rest for the caller,
		/// which passes the same list on to child protocols. The method does nothing when there are
		/// fewer than four tokens. A malformed number throws from Parse, and InvariantInfo means
		/// '.' is the decimal separator.
		/// </summary>
		public void LoadFromStringList( ArrayList list, bool reset )
		{
			if ( list == null || list.Count < 4 )
			{
				return;
			}

			if ( reset )
			{
				// Resetting to an empty Size makes the ImageSize setter re-derive the image size
				// from the current bounds and grid.
				this.ImageSize = new Size();
			}

			int nRows = Int32.Parse( (string)list[0],System.Globalization.NumberFormatInfo.InvariantInfo );
			list.RemoveAt( 0 );
			int nCols = Int32.Parse( (string)list[0],System.Globalization.NumberFormatInfo.InvariantInfo );
			list.RemoveAt( 0 );

			// The Size takes columns first even though the string stores rows first.
			DesiredDimensions = new Size( nCols, nRows );

			this._baseRectangle.Width = float.Parse((string)list[0], System.Globalization.NumberFormatInfo.InvariantInfo);
			list.RemoveAt( 0 );
			this._baseRectangle.Height = float.Parse((string)list[0], System.Globalization.NumberFormatInfo.InvariantInfo);
			list.RemoveAt( 0 );

			NeedsEnumeration = true;			
		}

		public override string ToString()
		{
			// Writes rows before columns, which mirrors the order LoadFromStringList reads.
			return string.Format("{0} {1} {2} {3} ", this.DesiredDimensions.Height, this.DesiredDimensions.Width, this._baseRectangle.Width, this._baseRectangle.Height );
		}

		#endregion // Methods

		#region Private/Protected Methods

		/// <summary>
		/// On a multi-monitor main form, intersects the bounds with each screen and builds
		/// non-overlapping column bands and row bands. For example, screens covering
		/// (0,0,1920,1080) and (1920,0,1920,1080) give widths [1920,1920], rights [1920,3840], and
		/// a single row band of height 1080. Otherwise there is one band equal to the bounds in
		/// each direction.
		/// </summary>
		private void CalculateDisplayRects()
		{
			if ( !this._needToCalculateDisplayRects )
				return;

			// The flag is cleared before any work, so returning early because no screen overlaps
			// still counts as calculated.
			this._needToCalculateDisplayRects = false;

            if (this._parentControl != null && App.Instance.MainForm != null && App.Instance.MainForm.NumMonitorsUsed > 1)
            {
                Rectangle rect = new Rectangle();
                System.Collections.Generic.List<Rectangle> horzRects = new System.Collections.Generic.List<Rectangle>();
                System.Collections.Generic.List<Rectangle> vertRects = new System.Collections.Generic.List<Rectangle>();

                foreach (Rectangle sRect in App.Instance.MainForm.ScreenRects)
                {
                    rect = GetScreenIntersect(sRect);
                    if (rect.Width != 0 && rect.Height != 0)
                    {
                        horzRects.Add(rect);
                    }
                }

                if (horzRects.Count < 1)
                {
                    return;
                }

                horzRects.Sort(new RectRightComparer());

                rect = (Rectangle)horzRects[0];
                vertRects.Add(new System.Drawing.Rectangle(rect.Location, rect.Size));
                // A screen adds a band only if its right edge passes the running edge. The band
                // starts at the previous edge, so overlapping screens are not counted twice.
                for (int i = 1, tempRight = rect.Right; i < horzRects.Count; i++)
                {
                    rect = (Rectangle)horzRects[i];
                    if (rect.Right > tempRight)
                    {
                        vertRects.Add(new Rectangle(tempRight, rect.Y, rect.Right - tempRight, rect.Height));
                        tempRight = rect.Right;
                    }
                }

                this._horzWidths = new int[vertRects.Count];
                this._horzRights = new int[vertRects.Count];
                for (int i = 0; i < vertRects.Count; i++)
                {
                    this._horzWidths[i] = ((Rectangle)vertRects[i]).Width;
                    this._horzRights[i] = ((Rectangle)vertRects[i]).Right;
                }

                horzRects.Sort(new RectBottomComparer());

                rect = (Rectangle)horzRects[0];
                vertRects.Clear();
                vertRects.Add(new System.Drawing.Rectangle(rect.Location, rect.Size));
                // Same banding for rows: each new band begins at the previous bottom edge.
                for (int i = 1, tempBottom = rect.Bottom; i < horzRects.Count; i++)
                {
                    rect = (Rectangle)horzRects[i];
                    if (rect.Bottom > tempBottom)
                    {
                        vertRects.Add(new Rectangle(rect.X, tempBottom, rect.Width, rect.Bottom - tempBottom));
                        tempBottom = rect.Bottom;
                    }
                }

                this._vertHeights = new int[vertRects.Count];
                this._vertBottoms = new int[vertRects.Count];
                for (int i = 0; i < vertRects.Count; i++)
                {
                    this._vertHeights[i] = ((Rectangle)vertRects[i]).Height;
                    this._vertBottoms[i] = ((Rectangle)vertRects[i]).Bottom;
                }
                return;
            }

			this._horzWidths = new int[]{ this.Rectangle.Width };
			this._horzRights = new int[]{ this.Rectangle.Right };
			this._vertHeights = new int[]{ this.Rectangle.Height };
			this._vertBottoms = new int[]{ this.Rectangle.Bottom };
		}

        /// <summary>
        /// Converts the screen rectangle to client coordinates of the parent form, or of the
        /// control itself, shifts X by the control's left margin, and intersects the result with
        /// the bounds. It returns an empty rectangle when they do not overlap.
        /// </summary>
        private Rectangle GetScreenIntersect( Rectangle screenRect )
        {
			Rectangle intersect;
			Rectangle clientRect;

			if ( this._parentFormControl != null )
			{
				if ( this._parentFormControl.ParentForm != null )
				{
					clientRect = this._parentFormControl.ParentForm.RectangleToClient( screenRect );
				}
				else
				{
					clientRect = this._parentFormControl.RectangleToClient( screenRect );
				}

				clientRect.X = clientRect.X - this._parentFormControl.Margin.Left;
				intersect = Rectangle.Intersect( this._bounds, clientRect );
			}
			else
			{
				Rectangle displayRect = this._parentControl.DisplayRectangle;
				clientRect = this._parentControl.RectangleToClient( screenRect );
				intersect = Rectangle.Intersect( this._bounds, this._parentControl.RectangleToClient( screenRect ) );
			}

			return intersect;
		}		

		// Assures that the ImageSlots are enumerated.
		protected void EnumerateSlots()
		{
			// The bands must exist before slots are placed, because CalculateImageSlots indexes
			// the band arrays.
			this.CalculateDisplayRects();
			if ( this._needToCalculateDisplayRects )
			{
				return;
			}
			this.CreateImageSlots();
			this.CalculateImageSlots();
		}

		// Instantiate/Reinstantiate all the ImageSlots depending on whether a
		// rebuild is requested.
		private void CreateImageSlots()
		{
			// Builds an array of Width*Height slots, reusing the old Slot objects by index and
			// creating a new ImageSlot for each extra position. Surplus old slots are dropped.
			if ( this._needToCreate == false )
			{
				return;
			}
						
			this._needToCreate = false;
			Slot[] newSlots = new Slot[this.ActualDimensions.Width * this.ActualDimensions.Height];

			for ( int i = 0; i < newSlots.Length; i++ )
			{
				if ( this.slots != null && i < this.slots.Length )
				{
					newSlots[i] = this.slots[i];
				}
				else
				{
					newSlots[i] = new ImageSlot();
				}
			}

			this.slots = newSlots;
			this._needToCalculateImageSlots = true;
		}

		// Initializes the requested number of image slots.
		private void CalculateImageSlots()
		{
			// Converts the grid and the bands into concrete slot rectangles.
			lock ( this )
			{

				if ( this._needToCalculateImageSlots == false || Rectangle.Width == 0 || Rectangle.Height == 0)
				{
					return; // If the image size was set it does not matter whether it was set
					// or just re-gotten, we will rebuild.
				}
				
				// Starts from the requested grid on every pass, so smart layout never builds on
				// its own earlier result.
				this.ActualDimensions = this.DesiredDimensions;

				int each_x = 0;
				if ( this.ActualDimensions.Width != 0 )
				{
					// Initial cell width; for example, bounds 3840 wide with 3 columns give 1280.
					each_x = this.Rectangle.Width / this.ActualDimensions.Width;
				}
				int each_y = 0;
				if ( this.ActualDimensions.Height != 0 )
				{
					each_y = this.Rectangle.Height / this.ActualDimensions.Height;
				}
						
				// When the bounds hold fewer pixels than cells, integer division yields 0. The
				// method then returns with the recalculation flag still set.
				if( 0 == each_y || 0 == each_x )
					return;

				bool setImageSize = false;
				int x = ImageSize.Width;
				int y = ImageSize.Height;

				if ( ImageSize.Width == 0 )
				{
					setImageSize = true;
					x = each_x;
				}
				if ( ImageSize.Height == 0  )
				{
					setImageSize = true;
					y = each_y;
				}

				if ( setImageSize )
				{
					// Fills any zero image side with the cell size. The setter marks slots for
					// recalculation again, and the assignment below clears that.
					this.ImageSize = new Size( x, y );//setting this to same value we got
				}
				
				_needToCalculateImageSlots = false;

				// Get the location and size of the DisplayImage
				int numRows = this.ActualDimensions.Height;
				int numCols = this.ActualDimensions.Width;

				// This code looks complicated because in order to get the smart layouts
				// right this chunk of code needs to be done several times.
				each_x = FitSlotsToSizes( each_x, this._horzWidths, numCols, out numCols );
				// This line and the one above shrink the cell size until the requested count fits
				// inside the bands without straddling a monitor edge. The counts change only under
				// smart layout.
				each_y = FitSlotsToSizes( each_y, this._vertHeights, numRows, out numRows );

				#region Smart Layout Calculation
				double eachAspect = 1.0d;

				double eachImageAspect = 1.0d;
				if ( each_y > 0 )
				{
					eachAspect = (double)each_x / (double)each_y;
				}
				if ( this.ImageSize.Height != 0 )
				{
					eachImageAspect = (double)this.ImageSize.Width / (double)this.ImageSize.Height;
				}				

				// Needs both the global preference and this instance's DoSmartLayout, and runs
				// only when the cell and image aspect ratios differ.
				if (  App.Instance.Preferences.General.SmartLayout && this.DoSmartLayout && eachImageAspect != eachAspect )
				{					
					// Make the images bigger, but maintain their aspect ratio
					if ( eachImageAspect > 1 ) // Image is wider than it is tall
					{
						if ( eachAspect >= 1 ) // Check width compared to height
						{
							// Example: image aspect 2 in a 400x300 cell gives dHeight 200, which
							// is not above 300, so the cell becomes 400x200.
							double dHeight = each_x / eachImageAspect;
							// We are bound by the height ( width >>> height )
							if ( dHeight > each_y )
							{
								// Example: image aspect 2 in an 800x300 cell gives dHeight 400 >
								// 300, so width becomes 600 and height stays 300.
								each_x = (int)( each_y * eachImageAspect );
								each_y = (int)( each_x / eachImageAspect );
							}
							else
							{
								each_y = (int)dHeight;
							}
						}
						else // eachAspect < 1
						{							
							each_y = (int) ( each_x / eachImageAspect );
						}
					}
					else if ( eachImageAspect < 1 ) // Image is taller than it is wide
					{
						if ( eachAspect <= 1 ) // Check width compared to height
						{
							// Despite its name, this is the width that fits the full cell height
							// at the image's aspect ratio.
							int height = (int)( each_y * eachImageAspect );
							// We are bound by the height ( width >>> height )
							if ( height > each_x && ImageSize.Width != 0 )
							{
								each_y = (int)(each_x * (ImageSize.Height/(double)ImageSize.Width));
								each_x = (int)( each_y * eachImageAspect );
							}
							else
							{
								each_x = height;
							}
						}
						else if ( eachImageAspect != 0 )
						{							
							each_x = (int) ( each_y / eachImageAspect );
						}
					}
					else if ( eachImageAspect == 1 )
					{
						// Image is equal on both sidesmake it fill up the rectangle to the smallest side
						//the image will be too long or too wide appropriately
						each_x = each_y = Math.Min( each_x, each_y );
					}

					// Redo the calculations to apply the aspect ratios
					int numTotalColumns = each_y==0 ? 1 : Rectangle.Height / each_y;
					// Despite the names, numTotalColumns above counts rows that fit vertically,
					// and numTotalRows counts columns that fit horizontally. Each is forced to at
					// least 1.
					int numTotalRows = each_x==0 ? 1 : Rectangle.Width / each_x;
					if( 0 == numTotalRows )
						{ numTotalRows = 1; }
					if ( 0 == numTotalColumns )
						{ numTotalColumns = 1; }


					// This code snippet looks redundant, but without it SMART layouts can be 
					// broken and return weird slot sizes.  This snippet reapplies an optimization
					// that takes place the first time calculating image slots.
					each_x = Rectangle.Width / numTotalRows;
					each_y = Rectangle.Height / numTotalColumns;
					// The cells are respread evenly over the bounds; the layout stops if a side
					// drops to 0.
					if( 0 == each_x || 0 == each_y )
						return;

					each_x = FitSlotsToSizes( each_x, this._horzWidths, numTotalRows, out numTotalRows );
					each_y = FitSlotsToSizes( each_y, this._vertHeights, numTotalColumns, out numTotalColumns );

					// The new Size is (columns, rows). A changed grid reallocates the slot array
					// here before placement.
					this.ActualDimensions = new Size( numTotalRows, numTotalColumns ) ;
					this.CreateImageSlots();
				}
				#endregion // Smart Layout Calculation
				int actualRectArrayIndex = 0;
				int yActual = 0;
				int x_ = Rectangle.X;
				int y_ = Rectangle.Y;

				// Fills slots row by row from left to right, so the slot index is row*columns+col.
				for ( int row = 0; row < this.ActualDimensions.Height; row++ )
				{
					x_ = Rectangle.X;
					int xrectIndex = 0;
					for ( int col = 0; col < this.ActualDimensions.Width; col++ )
					{
						//Check to make sure the current screen has a proper width and height in XY space
						int tempWidth = _horzRights[xrectIndex]-x_;
						yActual = 0;
						// If the rest of the current band is narrower than a cell, jumps x to the
						// start of the next band and stops at the last band. Example: with rights
						// [1920,3840], x at 1280 and a cell width of 1280, x moves to 1920.
						while(tempWidth<each_x)
						{
							//The if's prevent the x and y from going past the ends of their arrays
							//Prior to the if's they go past their arrays and cause exceptions
							//It's beter to move than to crash
							x_ = x_ + tempWidth;
							xrectIndex++;
							if(xrectIndex>=_horzRights.Length)
								break;
							tempWidth = _horzRights[xrectIndex]-x_;

						}


						// The row band index restarts at 0 for every cell, while y_ keeps the row
						// position already reached.
						int tempHeight = _vertBottoms[yActual]-y_;
						while(tempHeight<each_y)
						{
							y_ = y_ + tempHeight;
							yActual++;
							//The if's prevent the x and y from going past the ends of their arrays
							//Prior to the if's they go past their arrays and cause exceptions
							//It's beter to move than to crash
							if(yActual>=_vertBottoms.Length)
								break;
							tempHeight = _vertBottoms[yActual]-y_;

						}
						// Relies on the slot array holding at least rows*columns entries.
						this.slots[actualRectArrayIndex++].Rectangle = new System.Drawing.Rectangle( x_, y_, each_x, each_y );
						x_ = x_ + each_x;
					}

					y_ = y_ + each_y;
				}
			}
		}

		/// <summary>
		/// Returns a cell size so that the requested count fits across the bands, and outputs the
		/// count. Example: sizes [1920,1920], size 1280 and 3 requested fit only 2 at first. The
		/// first pass tries 2 slots on band 0, giving cells of 960 and 4 in total, so it returns
		/// 960. numSlots is 4 under smart layout and 3 otherwise.
		/// </summary>
		private int FitSlotsToSizes( int originalSlotSize, int[] sizes, int requestedSlots, out int numSlots )
		{
			// A zero size returns 0 slots and avoids dividing by zero below.
			if ( originalSlotSize == 0 )
			{
				numSlots = 0;
				return 0;
			}

			// Get the number of slots we can put on each monitor after this change.
			int totalSlots = 0;
			int[] slotsPerSize = new int[ sizes.Length ];
			numSlots = requestedSlots;

			for ( int i = 0; i < sizes.Length; i++ )
			{
				slotsPerSize[i] = sizes[i] / originalSlotSize;
				totalSlots += slotsPerSize[i];
			}

			// With the slots we can fit on our monitors, determine how big the slots
			// need to be to support the number that our user is requesting
			int actualSlotSize = originalSlotSize;
			bool haveRequestedSlots = false;
			while ( totalSlots < requestedSlots )
			{
				// Each pass adds one more slot to each band in turn, keeping the increments
				// between passes. It keeps the smallest total found, and once the request is met
				// it only accepts larger cells that still meet it.
				totalSlots = int.MaxValue;
				for ( int i = 0; i < slotsPerSize.Length; i++ )
				{
					// Add an slot to this monitor
					slotsPerSize[i]++;
					int eachSlotSize = sizes[i] / slotsPerSize[i];
					int newTotalSlots = 0;
					if ( eachSlotSize != 0 )
					{
						// Calculate how many slots we can fit with this new slot size
						foreach ( int size in sizes )
						{
							newTotalSlots += size / eachSlotSize;							
						}
					}

					if( newTotalSlots < totalSlots )
					{
						// This did it better than newTotalSlots, let's check to see if it was the one
						if ( !haveRequestedSlots || 
							(haveRequestedSlots && newTotalSlots >= requestedSlots && eachSlotSize > actualSlotSize) )
						{
							totalSlots = newTotalSlots;
							actualSlotSize = eachSlotSize;
						}

						// Make note if we were able to have at least the slots we were
						// requested for, we need to make this change so that we don't
						// reconsider them as contenders
						if ( totalSlots >= requestedSlots )
						{
							haveRequestedSlots = true;
						}
					}					
				}
			}

			// Outside smart layout the caller's requested count is kept. When the loop never ran,
			// the initial fit, which may exceed the request, becomes the count.
			if (  App.Instance.Preferences.General.SmartLayout && this.DoSmartLayout && totalSlots != int.MaxValue )
			{
				numSlots = totalSlots;
			}

			return actualSlotSize;
		}
		

		/// <summary>
		/// Example: bounds of 960x1080 in a 3840x1080 display region give 0.25 x 1.0. Without a
		/// main form the result is the unit rectangle, and a zero-sized region gives an empty one.
		/// </summary>
		private System.Drawing.RectangleF GetNormalizedRect( Rectangle rect )
		{
			RectangleF ret = new RectangleF();

			if ( App.Instance.MainForm == null )
			{
				ret = new System.Drawing.RectangleF( 0, 0, 1.0f, 1.0f );
			}
			else if ( App.Instance.MainForm.DisplayRegion.Width != 0 && App.Instance.MainForm.DisplayRegion.Height != 0)
			{
				ret = new System.Drawing.RectangleF
					( 0, 
					0, 
					(float)rect.Width / App.Instance.MainForm.DisplayRegion.Width, 
					(float)rect.Height / App.Instance.MainForm.DisplayRegion.Height );
			}

			return ret;
		}
		#endregion // Private/Protected Methods

		#region Inner classes
		/// <summary>
		/// Base for a grid cell. ID defaults to -1. LayoutControl ignores a null control; otherwise
		/// it shows or hides the control by HPVisible and then moves and resizes it to the slot
		/// rectangle.
		/// </summary>
		public abstract class Slot
		{
			#region Data
			int id = -1;
			#endregion // Data
			#region Properties
			public int ID
			{
				get{ return this.id; }
				set{ this.id = value; }
			}

			public abstract Rectangle Rectangle
			{
				get;
				set;
			}


			
			#endregion // Properties

			#region Methods
			public void LayoutControl( IHangingProtocolControl hpControl )
			{
				if ( hpControl != null )
				{
					if ( hpControl.HPVisible )
					{
						hpControl.Control.Show();
					}
					else
					{
						hpControl.Control.Hide();
					}
					hpControl.Control.Location = new System.Drawing.Point( this.Rectangle.X, this.Rectangle.Y );
					hpControl.Control.Size = new System.Drawing.Size( this.Rectangle.Width, this.Rectangle.Height );
				}
			}
			#endregion // Methods
		}
		/// <summary>
		/// Keeps its rectangle in a plain field that CalculateImageSlots assigns.
		/// </summary>
		public class ImageSlot : Slot
		{
			private Rectangle rectangle;


			#region Properties
			public override Rectangle Rectangle
			{
				get { return this.rectangle; }
				set { this.rectangle = value; }
			}
			#endregion // Properties
		}
		#endregion // Inner classes
		#region Inner Classes
		/// <summary>
		/// Holds distinct integers, and Add ignores duplicates. GetTop removes and returns the
		/// largest by a linear scan, or returns 0 when empty.
		/// </summary>
		private class SlotSizeHeap
		{
			private ArrayList heap = new ArrayList();
			public void Add( int size )
			{
				if ( this.heap.IndexOf( size ) < 0  )
				{
					this.heap.Add( size );
				}
			}
			public int GetTop()
			{
				if ( this.heap.Count == 0 )
				{
					return 0;
				}

				int iTop = 1;
				int largest = (int)this.heap[0];

				for ( ; iTop < this.heap.Count ; iTop++ )
				{
					if ( (int)this.heap[iTop] > largest )
					{
						largest = (int)this.heap[iTop];
					}	
				}				
				this.heap.Remove( largest );

				return largest;
			}
		}
		#endregion
	}
	#endregion // ImageSlotManager
}
