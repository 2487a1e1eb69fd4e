/*
 * Event arguments that pair a ToolStrip item collection with a drawing container, so a handler
 * gets both together.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class MenuArgs : EventArgs
    {
        private ToolStripItemCollection _items;
        private IDrawingContainer _container;

        public ToolStripItemCollection ToolStripItems { get { return this._items; } }
        public IDrawingContainer DrawingContainer { get { return this._container; } }

        public MenuArgs(ToolStripItemCollection items, IDrawingContainer container)
        {
            this._items = items;
            this._container = container;
        }
    }
}
