/*
 * A label that shows the camera's spline curve text and opens a right-click menu that subscribers
 * fill. The camera's LabelChanged event drives the text; a right click builds a fresh menu, raises
 * MenuOpening with its items, then shows it at the cursor.
 */
using System;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing;


namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class Label2DClickable : Label2D
    {
        ICameraCurve _camera;
        public event EventHandler<MenuArgs> MenuOpening;
        protected virtual void OnMenuOpening(MenuArgs e)
        {
            if (MenuOpening != null)
            {
                MenuOpening(this, e);
            }
        }
        public Label2DClickable(ICameraCurve camera, IGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
            _camera = camera;
            // Text only updates when the camera raises this event; a null SplineCurve shows
            // "None".
            _camera.LabelChanged += (a, b) =>
            {
                Text = (_camera.SplineCurve == null? "None" : _camera.SplineCurve.Text);
            };
        }

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Exceptions from handlers or from showing the menu are logged, not rethrown.
			try {
				if (e.Button == System.Windows.Forms.MouseButtons.Right)
				{
					var menu = new Meltavex.PACS.Graphics.Drawing.Controls.DisposingContextMenuStrip();
					// Handlers must add their entries to menu.Items here, before the menu is
					// shown.
					OnMenuOpening(new MenuArgs(menu.Items, null));
					menu.ShowMenu(System.Windows.Forms.Cursor.Position);
				}
			} catch (Exception ex) {
				GraphicsLogging.LogError (ex);
			}
		}
    }
}
