/*
 * A plain list type for DummyRegionHighlighting items, adding no members.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class DummyHighlightCollection : List<DummyRegionHighlighting>
    {
    }
}
