using System;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Symmetries applied to a 3x3x3 neighborhood; the flags combine.
    /// </summary>
    [Flags]
    public enum NeighborTransform
    {
        None = 0,
        TransposeXY = 1,
        TransposeXZ = 2,
        ReflectY = 4,
        ReflectZ = 8,
    }
}
