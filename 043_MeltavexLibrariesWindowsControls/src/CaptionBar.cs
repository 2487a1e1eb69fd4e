/*
 * Custom-painted title strip docked to the top of a FormControl. Its square child buttons are made
 * by CreateButton and tracked either in fields or, for user commands, in a dictionary keyed by
 * name. Right-docked buttons keep their own show flag in Tag, and ShowControlPanel combines that
 * flag with the panel switch to decide visibility. Attach must be called before close, maximize or
 * dragging do anything, since each of them checks for an owner. OnPaint fills the background flat
 * or as a horizontal gradient, then places the icon and text after the caption button when that
 * button is visible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls.Resources.Bitmaps;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Caption bar of a FormControl: icon, text, a caption button that opens the window menu, and
    /// on the right the user command buttons, maximize/restore and close. Colours follow the
    /// owner's Enabled state; dragging the bar moves the owner when Movable is set.
    /// </summary>
    public class CaptionBar : Control
    {
        /// <summary>
        /// Set only by Attach. While it is null, the close and maximize buttons do nothing,
        /// dragging never starts and the bar paints in its enabled colours.
        /// </summary>
        private FormControl owner;
        private Image icon;
        private bool movable = true;
        private bool showWindowMenu;
        private bool showControlPanel = true;
        private ContextMenuStrip windowMenu;
        /// <summary>
        /// Mouse position in the bar's own coordinates when the left button went down; OnMouseMove
        /// measures each move against it.
        /// </summary>
        private Point dragStart;
        private bool dragging;
        private Color enabledColor = SystemColors.ActiveCaption;
        private Color disabledColor = SystemColors.InactiveCaption;
        private Color enabledGradientColor = SystemColors.GradientActiveCaption;
        private Color disabledGradientColor = SystemColors.GradientInactiveCaption;
        private Color enabledTextColor = SystemColors.ActiveCaptionText;
        private Color disabledTextColor = SystemColors.InactiveCaptionText;
        private CaptionBarVisualStyle visualStyle = CaptionBarVisualStyle.Flat;
        private readonly CaptionBarButton captionButton;
        private readonly CaptionBarButton closeButton;
        private readonly CaptionBarButton maximizeButton;
        /// <summary>
        /// Right-docked command buttons added by AddUserCommandButton, keyed by the name given
        /// there. The named Show, Enable and Remove methods look buttons up here and ignore unknown
        /// names.
        /// </summary>
        private readonly Dictionary<string, CaptionBarButton> userButtons = new Dictionary<string, CaptionBarButton>();
        private readonly ToolTip toolTip = new ToolTip();


        public CaptionBar()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            this.Dock = DockStyle.Top;
            // Height is set before any button is created because CreateButton makes each button as
            // wide as the bar is high, giving 24 by 24 buttons.
            this.Height = 24;

            this.captionButton = this.CreateButton(DockStyle.Left);
            // Hidden by default, so the icon is drawn directly by OnPaint until ShowCaptionButton
            // turns the button on.
            this.captionButton.Visible = false;
            this.captionButton.Click += new EventHandler(this.captionButton_Click);

            this.closeButton = this.CreateButton(DockStyle.Right);
            this.closeButton.EnabledImage = Bitmaps.GetBitmap(Strings.CaptionBarCloseButtonImage);
            this.closeButton.DisabledImage = Bitmaps.GetBitmap(Strings.CaptionBarDisabledCloseButtonImage);
            this.toolTip.SetToolTip(this.closeButton, Strings.R_CaptionBarCloseButtonToolTip);
            this.closeButton.Click += new EventHandler(this.closeButton_Click);

            this.maximizeButton = this.CreateButton(DockStyle.Right);
            this.maximizeButton.Click += new EventHandler(this.maximizeButton_Click);
            // Starts with the maximize image and tooltip, matching a window that is not maximized.
            this.UpdateMaximizeButton(false);
        }


        /// <summary>
        /// Ties the bar to the FormControl it captions.
        /// </summary>
        public void Attach(FormControl formControl)
        {
            this.owner = formControl;
            // Colours in OnPaint depend on the owner's Enabled state, so the bar repaints whenever
            // that state changes.
            this.owner.EnabledChanged += delegate { this.Invalidate(); };
        }


        public Image Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
                // The same image goes to the caption button, which shows it when visible; OnPaint
                // draws the field itself only while that button is hidden.
                this.captionButton.EnabledImage = value;
                this.Invalidate();
            }
        }


        public bool Movable
        {
            get
            {
                return this.movable;
            }
            set
            {
                this.movable = value;
            }
        }


        public Color EnabledColor
        {
            get { return this.enabledColor; }
            set { this.enabledColor = value; this.Invalidate(); }
        }


        public Color DisabledColor
        {
            get { return this.disabledColor; }
            set { this.disabledColor = value; this.Invalidate(); }
        }


        public Color EnabledGradientColor
        {
            get { return this.enabledGradientColor; }
            set { this.enabledGradientColor = value; this.Invalidate(); }
        }


        public Color DisabledGradientColor
        {
            get { return this.disabledGradientColor; }
            set { this.disabledGradientColor = value; this.Invalidate(); }
        }


        public Color EnabledTextColor
        {
            get { return this.enabledTextColor; }
            set { this.enabledTextColor = value; this.Invalidate(); }
        }


        public Color DisabledTextColor
        {
            get { return this.disabledTextColor; }
            set { this.disabledTextColor = value; this.Invalidate(); }
        }


        public CaptionBarVisualStyle VisualStyle
        {
            get { return this.visualStyle; }
            set { this.visualStyle = value; this.Invalidate(); }
        }


        public bool ShowCaptionButton
        {
            get { return this.captionButton.Visible; }
            set { this.captionButton.Visible = value; this.Invalidate(); }
        }


        public bool EnableCaptionButton
        {
            get { return this.captionButton.Enabled; }
            set { this.captionButton.Enabled = value; }
        }


        /// <summary>
        /// Shows or hides the buttons on the right: user commands, maximize and close.
        /// </summary>
        public bool ShowControlPanel
        {
            get
            {
                return this.showControlPanel;
            }
            set
            {
                this.showControlPanel = value;
                foreach (Control control in this.Controls)
                {
                    // The caption button is docked left, so only the right-hand buttons are
                    // touched. A button whose Tag holds false was hidden on its own and stays
                    // hidden when the panel is shown again; one without a bool Tag counts as
                    // wanting to be shown.
                    if (control != this.captionButton && control.Dock == DockStyle.Right)
                    {
                        control.Visible = value && !(control.Tag is bool && !(bool)control.Tag);
                    }
                }
            }
        }


        public bool ShowCloseButton
        {
            get { return this.IsShown(this.closeButton); }
            set { this.SetShown(this.closeButton, value); }
        }


        public bool EnableCloseButton
        {
            get { return this.closeButton.Enabled; }
            set { this.closeButton.Enabled = value; }
        }


        public bool ShowMaximizeButton
        {
            get { return this.IsShown(this.maximizeButton); }
            set { this.SetShown(this.maximizeButton, value); }
        }


        public bool EnableMaximizeButton
        {
            get { return this.maximizeButton.Enabled; }
            set { this.maximizeButton.Enabled = value; }
        }


        public bool ShowWindowMenu
        {
            get
            {
                return this.showWindowMenu;
            }
            set
            {
                this.showWindowMenu = value;
            }
        }


        /// <summary>
        /// Menu the caption button opens while ShowWindowMenu is set.
        /// </summary>
        public ContextMenuStrip WindowMenu
        {
            get
            {
                if (this.windowMenu == null)
                {
                    this.windowMenu = new ContextMenuStrip();
                    // Built on first use with a single close item that runs the same handler as
                    // the close button.
                    this.windowMenu.Items.Add(Strings.R_CaptionBarCloseButtonToolTip, null, this.closeButton_Click);
                }
                return this.windowMenu;
            }
        }


        public Button AddUserCommandButton(string name, Image activeImage, Image inactiveImage, string toolTip, EventHandler clickHandler)
        {
            CaptionBarButton button = this.CreateButton(DockStyle.Right);
            button.Name = name;
            button.EnabledImage = activeImage;
            button.DisabledImage = inactiveImage;
            // The new button follows the current panel state and has no Tag yet, so IsShown
            // reports it as shown.
            button.Visible = this.showControlPanel;
            this.toolTip.SetToolTip(button, toolTip);
            if (clickHandler != null)
            {
                button.Click += clickHandler;
            }
            this.userButtons[name] = button;
            return button;
        }


        public void RemoveUserCommandButton(string name)
        {
            CaptionBarButton button;
            if (this.userButtons.TryGetValue(name, out button))
            {
                this.userButtons.Remove(name);
                // The button is taken out of Controls before it is disposed, so the bar no longer
                // lays it out.
                this.Controls.Remove(button);
                button.Dispose();
            }
        }


        public void ShowUserCommandButton(string name, bool show)
        {
            CaptionBarButton button;
            if (this.userButtons.TryGetValue(name, out button))
            {
                this.SetShown(button, show);
            }
        }


        public void EnableUserCommandButton(string name, bool enable)
        {
            CaptionBarButton button;
            if (this.userButtons.TryGetValue(name, out button))
            {
                button.Enabled = enable;
            }
        }


        private CaptionBarButton CreateButton(DockStyle dock)
        {
            CaptionBarButton button = new CaptionBarButton();
            button.Dock = dock;
            // Buttons are square, as wide as the bar's height at the moment they are created;
            // later height changes do not alter that width.
            button.Width = this.Height;
            button.BackColor = Color.Transparent;
            this.Controls.Add(button);
            return button;
        }


        /// <summary>
        /// A right-hand button's own wish to be shown is kept in its Tag, so ShowControlPanel can
        /// hide and restore it.
        /// </summary>
        private bool IsShown(Control button)
        {
            return !(button.Tag is bool) || (bool)button.Tag;
        }


        private void SetShown(Control button, bool show)
        {
            button.Tag = show;
            // The wish is kept even while the panel hides the button, so showing the panel again
            // restores it.
            button.Visible = show && this.showControlPanel;
        }


        private void UpdateMaximizeButton(bool maximized)
        {
            // Picks the restore images and tooltip when maximized is true and the maximize ones
            // otherwise.
            this.maximizeButton.EnabledImage = Bitmaps.GetBitmap(maximized ? Strings.CaptionBarRestoreButtonImage : Strings.CaptionBarMaximizeButtonImage);
            this.maximizeButton.DisabledImage = Bitmaps.GetBitmap(maximized ? Strings.CaptionBarDisabledRestoreButtonImage : Strings.CaptionBarDisabledMaximizeButtonImage);
            this.toolTip.SetToolTip(this.maximizeButton, maximized ? Strings.R_CaptionBarRestoreButtonToolTip : Strings.R_CaptionBarMaximizeButtonToolTip);
        }


        private void captionButton_Click(object sender, EventArgs e)
        {
            // Without ShowWindowMenu the caption button is clickable but does nothing. The menu
            // opens just under the bar's left edge.
            if (this.showWindowMenu)
            {
                this.WindowMenu.Show(this, new Point(0, this.Height));
            }
        }


        private void closeButton_Click(object sender, EventArgs e)
        {
            if (this.owner != null)
            {
                this.owner.Close();
            }
        }


        private void maximizeButton_Click(object sender, EventArgs e)
        {
            if (this.owner != null)
            {
                // The new state is computed from the owner and passed both to the owner and to the
                // button images, so the icon shows the action that is now available.
                bool maximize = !this.owner.Maximized;
                this.owner.Maximize(maximize);
                this.UpdateMaximizeButton(maximize);
            }
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Dragging only starts with the left button, with Movable set and an owner attached,
            // which is why OnMouseMove can use owner without a null check.
            if (e.Button == MouseButtons.Left && this.movable && this.owner != null)
            {
                this.dragging = true;
                this.dragStart = e.Location;
            }
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.dragging)
            {
                // Moves the owner by the offset of the pointer from the press point. Example:
                // pressed at (10,5) with the pointer now at (15,7), the owner moves 5 right and 2
                // down; since the bar moves with it, the pointer is again at (10,5) in bar
                // coordinates.
                this.owner.Location = new Point(this.owner.Left + e.X - this.dragStart.X, this.owner.Top + e.Y - this.dragStart.Y);
            }
        }


        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release of any mouse button ends a drag.
            this.dragging = false;
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            // With no owner attached, the bar is painted as enabled.
            bool enabled = this.owner == null || this.owner.Enabled;
            Color back = enabled ? this.enabledColor : this.disabledColor;
            Rectangle bounds = this.ClientRectangle;
            // An empty client rectangle cannot back a LinearGradientBrush, so painting stops here
            // when the bar has no area.
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            if (this.visualStyle == CaptionBarVisualStyle.Gradient)
            {
                Color gradient = enabled ? this.enabledGradientColor : this.disabledGradientColor;
                using (Brush brush = new LinearGradientBrush(bounds, back, gradient, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
            }
            else
            {
                using (Brush brush = new SolidBrush(back))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
            }

            int left = 2;
            if (this.captionButton.Visible)
            {
                left = this.captionButton.Right + 2;
            }
            else if (this.icon != null)
            {
                // The icon is a square inset by 2 pixels: with a bar height of 24 it is drawn 20
                // by 20 at (2,2), and the text starts at 26.
                int size = bounds.Height - 4;
                e.Graphics.DrawImage(this.icon, new Rectangle(left, 2, size, size));
                left += size + 4;
            }
            // The width is clamped to 0 so a narrow bar never produces a negative text rectangle.
            // The text is cut with an ellipsis when it runs out of room.
            Rectangle textBounds = new Rectangle(left, 0, Math.Max(0, bounds.Width - left), bounds.Height);
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, textBounds, enabled ? this.enabledTextColor : this.disabledTextColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }


        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The caption text is painted by OnPaint rather than by a child control, so a text
            // change needs an explicit repaint.
            this.Invalidate();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tooltip and the lazily created menu are not child controls, so they are
                // disposed here; the buttons go with Controls in base.Dispose.
                this.toolTip.Dispose();
                if (this.windowMenu != null)
                {
                    this.windowMenu.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
