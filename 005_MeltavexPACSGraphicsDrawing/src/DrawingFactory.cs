/*
 * Creates the two kinds of 3D layout container behind the IContainer3D interface:
 * Create3DContainer builds a LayoutPanel and CreateFusionContainer builds a LayoutPanelFusion,
 * each bound to the given graphics provider.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using Meltavex.PACS.Graphics;
    using Meltavex.PACS.Graphics.Drawing.Controls;
    // =========================================================================
    //  F A C T O R Y
    // =========================================================================
    public static class DrawingFactory
    {
        static public IContainer3D Create3DContainer(IGraphicsProvider graphics)
        {
            IContainer3D container = new LayoutPanel(graphics);
            return container;
        }
        static public IContainer3D CreateFusionContainer(IGraphicsProvider graphics)
        {
            IContainer3D container = new LayoutPanelFusion(graphics);
            return container;
        }
    }
}
