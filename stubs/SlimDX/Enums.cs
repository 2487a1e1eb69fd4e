// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// Each enum here declares only some of the library's members, so a value cast in from a member
    /// it lacks stays an unnamed number and ToString prints its digits.
    /// </summary>
    public enum Format { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22, A2B10G10R10 = 31, A16B16G16R16 = 36, L8 = 50, A8L8 = 51, L16 = 81, A16B16G16R16F = 113, A32B32G32R32F = 116, R8G8B8 = 20, R5G6B5 = 23, X1R5G5B5 = 24, A1R5G5B5 = 25, A4R4G4B4 = 26, R3G3B2 = 27, A8 = 28, A8R3G3B2 = 29, X4R4G4B4 = 30, A8B8G8R8 = 32, X8B8G8R8 = 33, G16R16 = 34, A2R10G10B10 = 35, A2W10V10U10 = 67 }
    [Flags] public enum Usage { None = 0, RenderTarget = 1, WriteOnly = 8, Dynamic = 0x200, QueryPostPixelShaderBlending = 0x800000 }
    public enum Pool { Default = 0, Managed = 1, SystemMemory = 2 }
    [Flags] public enum LockFlags { None = 0, ReadOnly = 16, Discard = 0x2000 }
    public enum RenderState { ZEnable = 7, FillMode = 8, AlphaBlendEnable = 27, SourceBlend = 19, DestinationBlend = 20, CullMode = 22, Lighting = 137, MultisampleAntialias = 161, ClipPlaneEnable = 152, BlendOperation = 171, BlendFactor = 193, AlphaTestEnable = 15 }
    public enum TransformState { View = 2, Projection = 3, World = 256 }
    public enum SamplerState { MagFilter = 5, MinFilter = 6, MipFilter = 7, MipMapLodBias = 8 }
    public enum BlendOperation { Add = 1, Subtract = 2, Minimum = 4, Maximum = 5 }
    public enum Blend { One = 2, SourceAlpha = 5, InverseSourceAlpha = 6, BlendFactor = 14 }
    public enum TextureFilter { None = 0, Point = 1, Linear = 2 }
    public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }
    [Flags] public enum VertexFormat { None = 0, Position = 2, PointSize = 0x20, Texture1 = 0x100, Diffuse = 0x40 }
    public enum MultisampleType { None = 0, NonMaskable = 1 }
    public enum DeviceType { Hardware = 1, Reference = 2 }
    [Flags] public enum CreateFlags { None = 0, Multithreaded = 4, SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40, PureDevice = 0x10 }
    [Flags] public enum ClearFlags { None = 0, Target = 1 }
    public enum SwapEffect { Discard = 1 }
    public enum PresentInterval { Default = 0, Immediate = unchecked((int)0x80000000), One = 1 }
    [Flags] public enum Present { None = 0 }
    public enum Cull { None = 1, Clockwise = 2, Counterclockwise = 3 }
    public enum FillMode { Wireframe = 2, Solid = 3 }
    [Flags] public enum ShaderFlags { None = 0, SkipValidation = 2, OptimizationLevel3 = 0x8000 }
    [Flags] public enum FX { None = 0, DoNotSaveState = 1 }
    [Flags] public enum Filter { None = 1, Point = 2, Linear = 3, Box = 5, Default = -1 }
    public enum ResourceType { Surface = 1, Texture = 3, VolumeTexture = 4 }
    public enum QueryType { Event = 8 }
    public enum Issue { End = 1 }
    [Flags] public enum FilterCaps { None = 0, MinPoint = 0x100, MinLinear = 0x200, MipPoint = 0x10000, MipLinear = 0x20000, MagPoint = 0x1000000, MagLinear = 0x2000000 }
    [Flags] public enum TextureCaps { None = 0, Pow2 = 2 }
    [Flags] public enum DeviceCaps { None = 0, HWTransformAndLight = 0x10000, PureDevice = 0x100000 }
    public enum IncludeType { Local = 0, System = 1 }
    [Flags] public enum SpriteFlags { None = 0, DoNotSaveState = 1, DoNotModifyRenderState = 2, ObjectSpace = 4, Billboard = 8, AlphaBlend = 16, SortTexture = 32 }
    public enum FontWeight { DoNotCare = 0, Normal = 400, Bold = 700 }
    public enum CharacterSet { Ansi = 0, Default = 1 }
    public enum Precision { Default = 0 }
    public enum FontQuality { Default = 0, ClearType = 5, ClearTypeNatural = 6 }
    [Flags] public enum PitchAndFamily { Default = 0 }
    [Flags] public enum DrawTextFormat { Top = 0, Left = 0, Center = 1, Right = 2, VerticalCenter = 4, Bottom = 8, WordBreak = 16, SingleLine = 32, NoClip = 256, CalculateRect = 1024 }
}
