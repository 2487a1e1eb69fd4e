namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// The pixel formats of textures, regions and streams. Channel orders name the components from
    /// the high bits down; Float is one 32-bit float channel.
    /// </summary>
    public enum PixelType
    {
        Unknown = 0,
        Bit,
        UnsignedByte,
        UnsignedShort,
        SignedShort,
        A8L8,
        RGB,
        ARGB,
        ABGR,
        ARGB10,
        ABGR10,
        ABGR16,
        ABGR16F,
        ABGR32F,
        Float,
    }
}
