using Meltavex.PACS.Graphics.OpenGL2;

/// <summary>
/// How a pixel type goes to GL: the client format, the component type and the storage format.
/// </summary>
internal class PixelFormatInfo
{
    private readonly TextureFormat format;
    private readonly TextureType type;
    private readonly TextureInternalFormat internalFormat;

    public PixelFormatInfo(TextureFormat format, TextureType type, TextureInternalFormat internalFormat)
    {
        this.format = format;
        this.type = type;
        this.internalFormat = internalFormat;
    }

    public int GetFormat()
    {
        return (int)format;
    }

    public int GetDataType()
    {
        return (int)type;
    }

    public int GetInternalFormat()
    {
        return (int)internalFormat;
    }
}
