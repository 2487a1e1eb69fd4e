using System;
using System.Drawing;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls.Resources.Bitmaps;
using Meltavex.Libraries.WindowsControls.Win32;

namespace Meltavex.Libraries.WindowsControls
{
    #region Enumerations
    /// <summary>
    /// Specifies valid edges for the <see cref="SizingEventArgs"/> class.
    /// </summary>
    public enum SizingEdge
    {
        /// <summary>
        /// Specifies the form bounds on the left edge.
        /// </summary>
        Left               = WMSZ.LEFT,

        /// <summary>
        /// Specifies the form bounds on the right edge.
        /// </summary>
        Right              = WMSZ.RIGHT,

        /// <summary>
        /// Specifies the form bounds on the top edge.
        /// </summary>
        Top                = WMSZ.TOP,

        /// <summary>
        /// Specifies the form bounds on the top-left corner.
        /// </summary>
        TopLeft            = WMSZ.TOPLEFT,

        /// <summary>
        /// Specifies the form bounds on the top-right corner.
        /// </summary>
        TopRight           = WMSZ.TOPRIGHT,

        /// <summary>
        /// Specifies the form bounds on the bottom edge.
        /// </summary>
        Bottom             = WMSZ.BOTTOM,

        /// <summary>
        /// Specifies the form bounds on the bottom left corner.
        /// </summary>
        BottomLeft         = WMSZ.BOTTOMLEFT,

        /// <summary>
        /// Specifies the form bounds on the bottom right corner.
        /// </summary>
        BottomRight        = WMSZ.BOTTOMRIGHT,

        /// <summary>
        /// Specifies the form bounds on the top and bottom edges.
        /// </summary>
        TopBottom          = WMSZ.TOP | WMSZ.BOTTOM,

        /// <summary>
        /// Specifies the form bounds on the left and right edges.
        /// </summary>
        LeftRight          = WMSZ.LEFT | WMSZ.RIGHT,

        /// <summary>
        /// Specifies the form bounds on the top and left edges.
        /// </summary>
        TopLeftBottom      = WMSZ.TOP | WMSZ.LEFT | WMSZ.BOTTOM,

        /// <summary>
        /// Specifies the form bounds on the top and right edges.
        /// </summary>
        TopRightBottom     = WMSZ.TOP | WMSZ.RIGHT | WMSZ.BOTTOM,

        /// <summary>
        /// Specifies the form bounds on the left, top, and right edges.
        /// </summary>
        TopLeftRight       = WMSZ.TOP | WMSZ.LEFT | WMSZ.RIGHT,

        /// <summary>
        /// Specifies the form bounds on the left, bottom, and right edges.
        /// </summary>
        BottomLeftRight    = WMSZ.BOTTOM | WMSZ.LEFT | WMSZ.RIGHT,

        /// <summary>
        /// Specifies the form bounds on the top, left, bottom, and right edges
        /// </summary>
        All                = WMSZ.TOP | WMSZ.LEFT | WMSZ.BOTTOM | WMSZ.RIGHT,

        /// <summary>
        /// Specifies no edge.
        /// </summary>
        None               = 0
    }
    #endregion

	/// <summary>
	/// Represents an styled window with a custom caption bar.
	/// </summary>
	/// <remarks>
	/// To shape your own appearance you can subclass this control and handle <see cref="OnPaint"/> and/or <see cref="OnPaintBackground"/>.
	/// </remarks>
	public class FormControl : UserControl
	{
        #region Event Members
        /// <summary>
        /// Occurs before the control is closed.
        /// </summary>
        public event FormClosingEventHandler ControlClosing;

        /// <summary>
        /// Occurs after the control is closed.
        /// </summary>
        public event FormClosedEventHandler ControlClosed;
        
        /// <summary>
        /// Occurs when the user clicked on the control while the control was not activated.
        /// </summary>
        public event EventHandler MouseActivate;

        /// <summary>
        /// Occurs while the user is changing the form size.
        /// </summary>
        /// <remarks>
        /// This event is only meaningful when <see cref="BorderStyle"/> is one of the following: <see cref="ControlBorderStyle.Sizable3D"/>, <see cref="ControlBorderStyle.SizableSingle"/>.
        /// </remarks>
        public event SizingEventHandler Sizing;
        #endregion

        #region Member Variables
        private static readonly int BORDER_WIDTH_SINGLE = 1;
        private static readonly int BORDER_WIDTH_3D     = 3;
        private static Image sm_MeltavexIcon = Meltavex.Libraries.WindowsControls.Resources.Bitmaps.Bitmaps.GetBitmap(Strings.MeltavexIcon);

		private ControlBorderStyle  m_BorderStyle      = ControlBorderStyle.Fixed3D;
		private Color               m_EnabledBorderColor   = SystemColors.ControlLight;
		private Color               m_DisabledBorderColor  = SystemColors.ControlLightLight;
        private CaptionBar          m_CaptionBar;
        private FormPanel           m_Panel = null;
        #endregion

        #region Contructors
        /// <summary>
        /// Initializes a new instance of the <c>FormControl</c> class.
        /// </summary>
		public FormControl()
		{
            // set internal padding
            Padding = new Padding(BorderWidth);

            // create client panel
            m_Panel = new FormPanel();
            // The inner panel forwards its paint events to this control's OnPaint and
            // OnPaintBackground, so subclasses that override those paint the client area.
            m_Panel.OnPaintHandler = new System.Windows.Forms.PaintEventHandler(this.FormPanel_OnPaint);
            m_Panel.OnPaintBackgroundHandler = new System.Windows.Forms.PaintEventHandler(this.FormPanel_OnPaintBackground);
            m_Panel.Dock = DockStyle.Fill;
            // The panel is added before the caption bar, and the order of adding docked controls
            // decides which one takes the space first.
            base.Controls.Add(m_Panel);

            // create caption bar
            m_CaptionBar = new CaptionBar();
            m_CaptionBar.Attach(this);
            base.Controls.Add(m_CaptionBar);

            m_CaptionBar.EnabledColor = Color.FromArgb(255, 50, 50, 50);
            m_CaptionBar.DisabledColor  = Color.FromArgb(255, 100, 100, 100);
            m_CaptionBar.EnabledTextColor = Color.White;
            m_CaptionBar.DisabledTextColor  = Color.FromArgb(255, 50, 50, 50);
            
            this.ResizeRedraw = true;

            Icon = sm_MeltavexIcon;
		}
		#endregion

        #region Properties
        /// <summary>
        /// Gets/sets the border style.
        /// </summary>
		public ControlBorderStyle BorderStyle
		{
			get
			{
				return m_BorderStyle;
			}
			set
			{
				if (m_BorderStyle != value)
				{
                    // Padding is reset only when the pixel width changes. For example, going from
                    // Fixed3D to Sizable3D keeps 3 pixels and leaves the layout as it is.
                    int prevBorderWidth = BorderWidth;

					m_BorderStyle = value;

                    int newBorderWidth = BorderWidth;
                    if (newBorderWidth != prevBorderWidth)
                    {
                        Padding = new Padding(newBorderWidth);
                    }
				}
			}
		}

        /// <summary>
        /// Gets the client area.
        /// </summary>
        new public Rectangle ClientRectangle
        {
            get
            {
                return m_Panel.ClientRectangle;
            }
        }

        /// <summary>
        /// Gets/sets the dimensions of the client area.
        /// </summary>
        new public Size ClientSize
        {
            get
            {
                return m_Panel.ClientSize;
            }
            set
            {
                m_Panel.ClientSize = value;
            }
        }

        /// <summary>
        /// Gets the collection of controls contained within the client area.
        /// </summary>
        /// <seealso cref="CaptionBarControls"/>
		new public ControlCollection Controls
		{
			get
			{
				return m_Panel.Controls;
			}
		}

        /// <summary>
        /// Gets the icon displayed in the control.
        /// </summary>
        public Image Icon
        {
            get
            {
                return m_CaptionBar.Icon;
            }
            set
            {
                m_CaptionBar.Icon = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control is current maximized.
        /// </summary>
        public bool Maximized
        {
            get
            {
                // A zero handle is checked before IsZoomed so the call is skipped for a window
                // with no handle.
                return (Handle.ToInt64() != 0) && Win32API.IsZoomed(Handle);
            }
        }

        /// <summary>
        /// Gets/sets a value that indicates whether the control is moveable.
        /// </summary>
        public bool Movable
        {
            get
            {
                return m_CaptionBar.Movable;
            }
            set
            {
                m_CaptionBar.Movable = value;
            }
        }

        /// <summary>
        /// Gets/sets the text shown in the control.
        /// </summary>
        public string Text
        {
            get
            {
                return m_CaptionBar.Text;
            }
            set
            {
                m_CaptionBar.Text = value;
                base.OnTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets/sets the enabled border color.
        /// </summary>
        /// <remarks>
        /// This property only applies when the <see cref="BorderStyle"/> is either <see cref="ControlBorderStyle.Sizable3D"/> or <see cref="ControlBorderStyle.SizableSingle"/>.
        /// </remarks>
        public Color EnabledBorderColor
        {
            get
            {
                return m_EnabledBorderColor;
            }
            set
            {
                if (m_EnabledBorderColor != value)
                {
                    m_EnabledBorderColor = value;

                    if (Enabled)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets the disabled border color.
        /// </summary>	
        /// <remarks>
        /// This property only applies when the <see cref="BorderStyle"/> is either <see cref="ControlBorderStyle.Sizable3D"/> or <see cref="ControlBorderStyle.SizableSingle"/>.
        /// </remarks>
		public Color DisabledBorderColor
		{
			get
			{
				return m_DisabledBorderColor;
			}
			set
			{
				if (m_DisabledBorderColor != value)
				{
					m_DisabledBorderColor = value;

					if (!Enabled)
					{
						Invalidate();
					}
				}
			}
		}

        /// <summary>
        /// Gets the ControlCollection associated with the caption bar.
        /// </summary>
        public ControlCollection CaptionBarControls
        {
            get
            {
                return m_CaptionBar.Controls;
            }
        }

        /// <summary>
        /// Adds a user command button to the caption bar.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        /// <param name="activeImage">The image to be displayed when the form is active.</param>
        /// <param name="inactiveImage">The image to be displayed when the form is inactive.</param>
        /// <param name="toolTip">The tool tip text of the button.</param>
        /// <param name="clickHandler">The handler called when the button is clicked.</param>
        /// <returns>The button that was added.</returns>
        public Button CaptionBarAddUserButton(string name, Image activeImage, Image inactiveImage, string toolTip, EventHandler clickHandler)
        {
            return m_CaptionBar.AddUserCommandButton(name, activeImage, inactiveImage, toolTip, clickHandler);
        }

        /// <summary>
        /// Removes a user command button from the caption bar.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        public void CaptionBarRemoveUserButton(string name)
        {
            m_CaptionBar.RemoveUserCommandButton(name);
        }

        /// <summary>
        /// Shows or hides a user command button of the caption bar.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        /// <param name="show">If true, the button is shown; otherwise it is hidden.</param>
        public void CaptionBarShowUserButton(string name, bool show)
        {
            m_CaptionBar.ShowUserCommandButton(name, show);
        }

        /// <summary>
        /// Enables or disables a user command button of the caption bar.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        /// <param name="enable">If true, the button is enabled; otherwise it is disabled.</param>
        public void CaptionBarEnableUserButton(string name, bool enable)
        {
            m_CaptionBar.EnableUserCommandButton(name, enable);
        }

        /// <summary>
        /// Gets/sets the caption bar enabled color.
        /// </summary>
        public Color CaptionBarEnableColor
        {
            get
            {
                return m_CaptionBar.EnabledColor;
            }
            set
            {
                m_CaptionBar.EnabledColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the caption bar disabled color.
        /// </summary>
        public Color CaptionBarDisabledColor
        {
            get
            {
                return m_CaptionBar.DisabledColor;
            }
            set
            {
                m_CaptionBar.DisabledColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the caption bar enabled gradient color.
        /// </summary>
        public Color CaptionBarEnabledGradientColor
        {
            get
            {
                return m_CaptionBar.EnabledGradientColor;
            }
            set
            {
                m_CaptionBar.EnabledGradientColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the caption bar disabled gradient color.
        /// </summary>
        public Color CaptionBarDisabledGradientColor
        {
            get
            {
                return m_CaptionBar.DisabledGradientColor;
            }
            set
            {
                m_CaptionBar.DisabledGradientColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the caption bar enable text color.
        /// </summary>
        public Color CaptionBarEnableTextColor
        {
            get
            {
                return m_CaptionBar.EnabledTextColor;
            }
            set
            {
                m_CaptionBar.EnabledTextColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the caption bar disabled text color.
        /// </summary>
        public Color CaptionBarDisabledTextColor
        {
            get
            {
                return m_CaptionBar.DisabledTextColor;
            }
            set
            {
                m_CaptionBar.DisabledTextColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the caption bar visual style.
        /// </summary>
        public CaptionBarVisualStyle CaptionBarVisualStyle
        {
            get
            {
                return m_CaptionBar.VisualStyle;
            }
            set
            {
                m_CaptionBar.VisualStyle = value;
            }
        }

        /// <summary>
        /// Gets/sets the height of the caption bar.
        /// </summary>
        public uint CaptionBarHeight
        {
            get
            {
                return (uint)m_CaptionBar.Height;
            }
            set
            {
                m_CaptionBar.Height = (int)value;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the caption bar is shown.
        /// </summary>
        public bool ShowCaptionBar
        {
            get
            {
                return m_CaptionBar.Visible;
            }
            set
            {
                m_CaptionBar.Visible = value;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the caption button is shown.
        /// </summary>
        public bool ShowCaptionButton
        {
            get
            {
                return m_CaptionBar.ShowCaptionButton;
            }
            set
            {
                // While the window menu is shown, the caption button can only be shown or enabled,
                // never hidden or disabled, because the menu is opened through that button.
                if (!m_CaptionBar.ShowWindowMenu || value)
                {
                    m_CaptionBar.ShowCaptionButton = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the caption button is enabled.
        /// </summary>
        public bool EnableCaptionButton
        {
            get
            {
                return m_CaptionBar.EnableCaptionButton;
            }
            set
            {
                if (!m_CaptionBar.ShowWindowMenu || value)
                {
                    m_CaptionBar.EnableCaptionButton = value;
                }
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the control panel is shown.
        /// </summary>
        public bool ShowControlPanel
        {
            get
            {
                return m_CaptionBar.ShowControlPanel;
            }
            set
            {
                m_CaptionBar.ShowControlPanel = value;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the close button is shown.
        /// </summary>
        public bool ShowCloseButton
        {
            get
            {
                return m_CaptionBar.ShowCloseButton;
            }
            set
            {
                m_CaptionBar.ShowCloseButton = value;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the close button is enabled.
        /// </summary>
        public bool EnableCloseButton
        {
            get
            {
                return m_CaptionBar.EnableCloseButton;
            }
            set
            {
                m_CaptionBar.EnableCloseButton = value;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the maximize button is shown.
        /// </summary>
        public bool ShowMaximizeButton
        {
            get
            {
                return m_CaptionBar.ShowMaximizeButton;
            }
            set
            {
                m_CaptionBar.ShowMaximizeButton = value;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the maximize button is enabled.
        /// </summary>
        public bool EnableMaximizeButton
        {
            get
            {
                return m_CaptionBar.EnableMaximizeButton;
            }
            set
            {
                m_CaptionBar.EnableMaximizeButton = value;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the caption button shows the window menu.
        /// </summary>
        /// <remarks>
        /// You can replace the contents of this menu by creating your own via <see cref="WindowMenu"/>, <see cref="ContextMenuStrip"/>.
        /// If this value is set to <b>true</b>, the caption button is automatically shown via <see cref="ShowCaptionButton"/>.
        /// </remarks>
        public bool ShowWindowMenu
        {
            get
            {
                return m_CaptionBar.ShowWindowMenu;
            }
            set
            {
                m_CaptionBar.ShowWindowMenu = value;

                // Showing the window menu forces the caption button to be visible so the menu can
                // be reached.
                if (value && !m_CaptionBar.ShowCaptionButton)
                {
                    ShowCaptionButton = true;
                }
            }
        }

        /// <summary>
        /// Gets the context menu to be shown when <see cref="ShowWindowMenu"/> is as set to <b>true</b>.
        /// </summary>
        public ContextMenuStrip WindowMenu
        {
            get
            {
                return m_CaptionBar.WindowMenu;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Closes the control.
        /// </summary>
        public void Close()
        {
            // Closing goes through WM_CLOSE so the ControlClosing handlers can still cancel it.
            Win32API.SendMessage(Handle, (uint)WindowMessage.Close, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Maximizes or restores the form.
        /// </summary>
        /// <param name="maximize">If true, the form is maximized; otherwise it is restored.</param>
        public void Maximize(bool maximize)
        {
            if (maximize)
            {
                if (!Maximized)
                {
                    Win32API.ShowWindow(Handle, ShowWindowCommand.ShowMaximized);
                }
            }
            else
            {
                if (Maximized)
                {
                    Win32API.ShowWindow(Handle, ShowWindowCommand.Restore);
                }
            }
        }

        /// <summary>
        /// Calculates a user control's position and size.
        /// </summary>
        /// <param name="x">The new left position of the control.</param>
        /// <param name="y">The new top position of the control</param>
        /// <param name="width">The new width of the control/</param>
        /// <param name="height">The new height of the control.</param>
        /// <param name="specified">A bitwise combination of BoundsSpecifiedValues values.</param>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Returns the <see cref="Text"/> property of the control.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
		#endregion

        private int BorderWidth
        {
            get
            {
                int borderWidth = 0;
                switch(BorderStyle)
                {
                    case ControlBorderStyle.Fixed3D:		
                    case ControlBorderStyle.Sizable3D:
                        borderWidth = BORDER_WIDTH_3D;
                        break;

                    case ControlBorderStyle.FixedSingle:
                    case ControlBorderStyle.SizableSingle:
                        borderWidth = BORDER_WIDTH_SINGLE;
                        break;
                }
                return borderWidth;
            }
        }

        private bool IsSizableBorderStyle
        {
            get
            {
                bool isSizable = false;
                switch (BorderStyle)
                {
                    case ControlBorderStyle.Sizable3D:
                    case ControlBorderStyle.SizableSingle:
                        isSizable = true;
                        break;
                }

                return isSizable;
            }
        }

        private Color BorderColor
        {
            get
            {
                if (!Enabled)
                {
                    return DisabledBorderColor;
                }
                
                return EnabledBorderColor;
            }
        }

        #region Overridden Methods
        /// <summary>
        /// Overridden.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            m_Panel.BackColor = this.BackColor;
        }

        /// <summary>
        /// Raises the EnabledChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            Invalidate();
        }

        /// <summary>
        /// When overridden in a derived class, raised the MouseActivate event.
        /// </summary>
        protected virtual void OnMouseActivate()
        {
            if (MouseActivate != null)
            {
                MouseActivate(this, EventArgs.Empty);
            }
        }

        private void FormPanel_OnPaint(object sender, PaintEventArgs e)
        {
            OnPaint(e);
        }

        private void FormPanel_OnPaintBackground(object sender, PaintEventArgs e)
        {
            OnPaintBackground(e);
        }

        /// <summary>
        /// When overridden in a derived class, raises the <see cref="Sizing"/> event.
        /// </summary>
        protected virtual void OnSizing(SizingEventArgs e)
        {
            if (Sizing != null)
            {
                Sizing(this, e);
            }
        }
        #endregion

        #region Windows Native I/O
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            uint msg = (uint)m.Msg;

            switch(msg)
            {
                // The frame and caption are painted while erasing the background, and returning 1
                // tells Windows the erase is done, so the default erase does not paint over the
                // border.
                case WindowMessage.EraseBkgnd:
					drawBorder(ref m);
                    
					// redraw caption bar
					if (m_CaptionBar.Visible)
					{
						m_CaptionBar.Refresh();
					}
					
					// erasure is done
					m.Result = (IntPtr)1;
                    return;

                case WindowMessage.MouseActivate:
                    OnMouseActivate();
                    break;

                // Border and caption are drawn during background erasure, and the client area is
                // painted by the inner panel. WM_PAINT still goes on to the base handler, which
                // validates the window: a message loop that is not Windows' (Mono's) repaints a
                // window that stays invalid without end, so the control never opened there.
                case WindowMessage.Paint:
                    break;

                // WParam 2 means the window was maximized, so the border padding is dropped to let
                // the panel fill the window; WParam 0 means it was restored, so the padding comes
                // back. The Padding.All check skips setting it again when it is already present.
                case WindowMessage.Size:
                    if ((int)m.WParam == 2)
                    {
                        Padding = new Padding(0);
                    }
                    else if ((int)m.WParam == 0)
                    {
                        if (Padding.All == 0)
                        {
                            Padding = new Padding(BorderWidth);
                        }
                    }
                    break;

                case WindowMessage.Sizing:
                    windowMessageSizing(ref m);
                    break;

                // A press on the caption area is reported to the control as a click, because the
                // caption hit test means no client mouse message will follow. LParam holds screen
                // coordinates and must be mapped to client coordinates first.
                case WindowMessage.NcLButtonDown:
                    if ((int)m.WParam == (int)HitTest.Caption)
                    {
                        Point snapPoint = new Point();
                        snapPoint.X = Macros.LOWWORD(m.LParam);
                        snapPoint.Y = Macros.HIWORD(m.LParam);
                        snapPoint = PointToClient(snapPoint);

                        OnClick(EventArgs.Empty);
                        OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, snapPoint.X, snapPoint.Y, 0));
                    }
                    break;

                // When the pointer is on a sizing border, the hit-test result has already been
                // stored in m.Result and the default handler must not overwrite it.
                case WindowMessage.NcHitTest:
                    if (ntHitTest(ref m))
                    {
                        return;
                    }
                    break;

                // The close path runs ControlClosing first. Unless it is cancelled, the window
                // handle is destroyed, ControlClosed is raised and the control is disposed, so no
                // member may be used after this point.
                case WindowMessage.Close:
                    bool close = true;
                    if (ControlClosing != null)
                    {
                        FormClosingEventArgs ea = new FormClosingEventArgs(CloseReason.UserClosing, false);
                        ControlClosing(this, ea);
                        if (ea.Cancel)
                        {
                            close = false;
                        }
                    }

                    if (close)
                    {
                        Win32API.DestroyWindow(Handle);
                        if (ControlClosed != null)
                        {
                            FormClosedEventArgs ea = new FormClosedEventArgs(CloseReason.UserClosing);
                            ControlClosed(this, ea);
                        }

                        Dispose();
                    }

                    // The message is fully handled here; base.WndProc is never called for
                    // WM_CLOSE.
                    m.Result = IntPtr.Zero;
                    return;
            }


            base.WndProc (ref m);
        }


        /// <summary>
        /// Paints the third dimensional border.
        /// </summary>
        /// <param name="m">The Windows message.</param>
        private void drawBorder(ref Message m)
        {
            // BeginPaint and EndPaint are always paired, even when no border is drawn, so the
            // update region is validated.
            PaintStruct ps = new PaintStruct();
            IntPtr dc = Win32API.BeginPaint(this.Handle, ref ps);

            // Draw the 3-d border.
            if (BorderStyle != ControlBorderStyle.None)
            {
                // No border is drawn while maximized, which matches the zero padding set for
                // WM_SIZE.
                if (!Win32API.IsZoomed(Handle))
                {
                    // Width and height are reduced by 1 because DrawLines includes the end pixel.
                    // Each pass then insets the rectangle by 1, giving one ring per pixel of
                    // BorderWidth.
                    Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);

                    if (dc != IntPtr.Zero)
                    {
                        using (Graphics g = Graphics.FromHdc(dc))
                        {
                            if (g != null)
                            {
                                // Ring colours: with a single border the only ring uses
                                // BorderColor. With a 3D border, rings 0 and 2 use the dark system
                                // colour and ring 1 uses BorderColor, giving a light line between
                                // two dark ones.
                                for (int cnt = 0; cnt < BorderWidth; ++cnt)
                                {
                                    Color penColor = Color.Black;
                                    if (cnt == 0)
                                    {
                                        if (BorderWidth == 1)
                                        {
                                            penColor = BorderColor;
                                        }
                                        else
                                        {
                                            penColor = Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
                                        }
                                    }
                                    else if (cnt == 1)
                                    {
                                        penColor = BorderColor;
                                    }
                                    else
                                    {
                                        penColor = Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
                                    }

                                    Pen pen = new Pen(penColor);
                                    Point[] lines = new Point[5];
                                    lines[0] = new Point(rect.X, rect.Y);
                                    lines[1] = new Point(rect.Right, rect.Y);
                                    lines[2] = new Point(rect.Right, rect.Bottom);
                                    lines[3] = new Point(rect.X, rect.Bottom);
                                    lines[4] = new Point(rect.X, rect.Y);     
                                    g.DrawLines(pen, lines);
                                    rect.Inflate(-1, -1);
                                }
                            }
                        }
                    }
                }
            }

            Win32API.EndPaint(this.Handle, ref ps);
            m.Result = IntPtr.Zero;
        }

        /// <summary>
        /// Handles WM_SIZING messages
        /// </summary>
        /// <param name="m">The Windows message.</param>
        unsafe private void windowMessageSizing(ref Message m)
        {
            // LParam of WM_SIZING points to the drag rectangle in screen coordinates; values
            // written back through this pointer become the size Windows applies, so a Sizing
            // handler can clamp or snap the size by changing ea.Rectangle.
            Rect* pRect = (Rect*)m.LParam;
            Rectangle rect = new Rectangle(pRect->left, pRect->top, pRect->right - pRect->left, pRect->bottom - pRect->top);

            // WParam carries the WMSZ edge code, which SizingEdge mirrors value for value, so the
            // cast keeps the edge unchanged.
            SizingEventArgs ea = new SizingEventArgs(rect, (SizingEdge)(int)m.WParam);
            OnSizing(ea);

            rect = ea.Rectangle;

            // All four sides are written back even when only one edge moves, so a handler that
            // shifts the whole rectangle also moves the window.
            pRect->left = rect.Left;
            pRect->top = rect.Top;
            pRect->bottom = rect.Bottom;
            pRect->right = rect.Right;
        }

        /// <summary>
        /// Handles WM_NCHITTEST messages.
        /// </summary>
        /// <param name="m">The Windows message.</param>
        /// <returns>True if resizing border is hit; otherwise false.</returns>
        private bool ntHitTest(ref Message m)
        {
            bool sizingBorderHit = false;
            
            // LParam packs screen X in the low word and Y in the high word; the point is converted
            // to client coordinates to match the edge rectangles below.
            Point point = new Point(Macros.LOWWORD(m.LParam), Macros.HIWORD(m.LParam));
            point = PointToClient(point);

            // Only sizable styles create sizing zones, and each zone is exactly BorderWidth pixels
            // thick: 3 for the 3D styles and 1 for the single styles.
            if (BorderStyle != ControlBorderStyle.None && IsSizableBorderStyle)
            {
                Rectangle leftEdge = new Rectangle();
                Rectangle topEdge = new Rectangle();
                Rectangle rightEdge = new Rectangle();
                Rectangle bottomEdge = new Rectangle();

                leftEdge.X = 0;
                leftEdge.Y = 0;
                leftEdge.Width = BorderWidth;
                leftEdge.Height = Size.Height;

                topEdge.X = 0;
                topEdge.Y = 0;
                topEdge.Width = Size.Width;
                topEdge.Height = BorderWidth;
                
                rightEdge.X = Size.Width - BorderWidth;
                rightEdge.Y = 0;
                rightEdge.Width = BorderWidth;
                rightEdge.Height = Size.Height;

                bottomEdge.X = 0;
                bottomEdge.Y = Size.Height - BorderWidth;
                bottomEdge.Width = Size.Width;
                bottomEdge.Height = BorderWidth;
                                    
                // Edges are tested in the order left, top, right, bottom, and a corner square of
                // BorderWidth by BorderWidth at each end of an edge returns the diagonal code.
                // Example with a 3D border on a 200x100 control: the point (1, 98) falls on the
                // left edge and in its bottom square, which starts at y 97, so the result is
                // BottomLeft.
                if (leftEdge.Contains(point))
                {
                    m.Result = (IntPtr)HitTest.Left;
                    
                    Rectangle rect = new Rectangle();
                    rect.X = leftEdge.X;
                    rect.Y = leftEdge.Y;
                    rect.Width = leftEdge.Width;
                    rect.Height = BorderWidth;

                    if (rect.Contains(point))
                    {
                        m.Result = (IntPtr)HitTest.TopLeft;
                    }
                    else
                    {
                        rect.Y = leftEdge.Bottom - rect.Height;
                        if (rect.Contains(point))
                        {
                            m.Result = (IntPtr)HitTest.BottomLeft;
                        }
                    }

                    sizingBorderHit = true;
                }

                else if (topEdge.Contains(point))
                {
                    m.Result = (IntPtr)HitTest.Top;

                    Rectangle rect = new Rectangle();
                    rect.X = topEdge.X;
                    rect.Y = topEdge.Y;
                    rect.Width = BorderWidth;
                    rect.Height = topEdge.Height;

                    if (rect.Contains(point))
                    {
                        m.Result = (IntPtr)HitTest.TopLeft;
                    }
                    else
                    {
                        rect.X = topEdge.Right - rect.Width; 
                        if (rect.Contains(point))
                        {
                            m.Result = (IntPtr)HitTest.TopRight;
                        }
                    }

                    sizingBorderHit = true;
                }

                else if (rightEdge.Contains(point))
                {
                    m.Result = (IntPtr)HitTest.Right;

                    Rectangle rect = new Rectangle();
                    rect.X = rightEdge.X;
                    rect.Y = rightEdge.Y;
                    rect.Width = rightEdge.Width;
                    rect.Height = BorderWidth;

                    if (rect.Contains(point))
                    {
                        m.Result = (IntPtr)HitTest.TopRight;
                    }
                    else
                    {
                        rect.Y = rightEdge.Bottom - rect.Height;
                        if (rect.Contains(point))
                        {
                            m.Result = (IntPtr)HitTest.BottomRight;
                        }
                    }

                    sizingBorderHit = true;
                }

                else if (bottomEdge.Contains(point))
                {
                    m.Result = (IntPtr)HitTest.Bottom;
                    
                    Rectangle rect = new Rectangle();
                    rect.X = bottomEdge.X;
                    rect.Y = bottomEdge.Y;
                    rect.Width = BorderWidth;
                    rect.Height = bottomEdge.Height;

                    if (rect.Contains(point))
                    {
                        m.Result = (IntPtr)HitTest.BottomLeft;
                    }
                    else
                    {
                        rect.X = bottomEdge.Right - rect.Width;
                        if (rect.Contains(point))
                        {
                            m.Result = (IntPtr)HitTest.BottomRight;
                        }
                    }

                    sizingBorderHit = true;
                }
            }

            return sizingBorderHit;
        }
        #endregion
    }

    #region SizingEventArgs
    /// <summary>
    /// Provides data for <c>Meltavex.Libraries.WindowsControls.FormControl.Sizing</c> event.
    /// </summary>
    public class SizingEventArgs : EventArgs
    {
        private SizingEdge m_SizingEdge;
        private Rectangle m_Rectangle;

        /// <summary>
        /// Initializes a new instance of the <c>SizingEventArgs</c> class.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="edge"></param>
        public SizingEventArgs(Rectangle rectangle, SizingEdge edge)
        {
            Rectangle = rectangle;
            SizingEdge = edge;
        }

        /// <summary>
        /// Gets the edge being resized.
        /// </summary>
        public SizingEdge SizingEdge
        {
            get
            {
                return m_SizingEdge;
            }
            private set
            {
                m_SizingEdge = value;
            }
        }

        /// <summary>
        /// Gets or sets the width and height of the form.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                return m_Rectangle;
            }
            set
            {
                m_Rectangle = value;
            }
        }
    }
    #endregion
}
