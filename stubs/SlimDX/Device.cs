// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// Records render states, transforms and targets; draws nothing.
    /// </summary>
    public class Device : ComObject
    {
        private readonly Dictionary<RenderState, int> _renderStates = new Dictionary<RenderState, int>();
        private readonly Dictionary<TransformState, Matrix> _transforms = new Dictionary<TransformState, Matrix>();
        private readonly Dictionary<SamplerState, float> _samplerStates = new Dictionary<SamplerState, float>();
        private readonly Surface[] _renderTargets = new Surface[4];
        private PresentParameters _presentParameters;

        public Device(Direct3D direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle, CreateFlags createFlags, params PresentParameters[] presentParameters)
        {
            Capabilities = direct3D.GetDeviceCaps(adapter, deviceType);
            Reset(presentParameters);
        }

        public Capabilities Capabilities { get; private set; }
        public Viewport Viewport { get; set; }
        public VertexFormat VertexFormat { get; set; }

        /// <summary>
        /// Bytes of texture memory the stand-in reports: 512 MB.
        /// </summary>
        public long AvailableTextureMemory { get { return 512L * 1024 * 1024; } }

        public Result SetRenderState(RenderState state, int value) { _renderStates[state] = value; return ResultCode.Success; }
        public Result SetRenderState(RenderState state, bool value) { return SetRenderState(state, value ? 1 : 0); }
        public Result SetRenderState<T>(RenderState state, T value) where T : struct, IConvertible { return SetRenderState(state, value.ToInt32(null)); }

        /// <summary>
        /// A render state never set reads 0 here, whereas Direct3D 9 gives its default value, which
        /// for many states is not 0.
        /// </summary>
        public int GetRenderState(RenderState state) { int v; return _renderStates.TryGetValue(state, out v) ? v : 0; }

        public Result SetTransform(TransformState state, Matrix value) { _transforms[state] = value; return ResultCode.Success; }
        public Result SetClipPlane(int index, Plane plane) { return ResultCode.Success; }

        /// <summary>
        /// The sampler index is ignored, so one value per state is shared by all samplers, unlike
        /// Direct3D 9, which keeps sampler states per sampler.
        /// </summary>
        public Result SetSamplerState(int sampler, SamplerState state, float value) { _samplerStates[state] = value; return ResultCode.Success; }
        public Result SetSamplerState(int sampler, SamplerState state, TextureFilter value) { return SetSamplerState(sampler, state, (float)value); }
        public T GetSamplerState<T>(int sampler, SamplerState state) where T : struct
        {
            float v;
            return (T)Convert.ChangeType(_samplerStates.TryGetValue(state, out v) ? v : 0f, typeof(T));
        }

        public Result Clear(ClearFlags flags, int color, float z, int stencil) { return ResultCode.Success; }
        public Result Clear(ClearFlags flags, Color4 color, float z, int stencil) { return ResultCode.Success; }
        public Result BeginScene() { return ResultCode.Success; }
        public Result EndScene() { return ResultCode.Success; }
        public Result Present() { return ResultCode.Success; }
        public Result TestCooperativeLevel() { return ResultCode.Success; }

        public Result Reset(params PresentParameters[] presentParameters)
        {
            _presentParameters = presentParameters != null && presentParameters.Length > 0 ? presentParameters[0] : new PresentParameters();
            _renderTargets[0] = new Surface(Math.Max(1, _presentParameters.BackBufferWidth), Math.Max(1, _presentParameters.BackBufferHeight), _presentParameters.BackBufferFormat);
            return ResultCode.Success;
        }

        public Surface GetRenderTarget(int index) { return _renderTargets[index]; }
        public Result SetRenderTarget(int index, Surface target) { _renderTargets[index] = target; return ResultCode.Success; }
        public Surface GetBackBuffer(int swapChain, int index) { return _renderTargets[0]; }
        /// <summary>
        /// Copies nothing into the destination, where Direct3D 9 copies the render target's pixels
        /// into it. StretchRectangle and ColorFill below likewise leave their surfaces unchanged.
        /// </summary>
        public Result GetRenderTargetData(Surface renderTarget, Surface destination) { return ResultCode.Success; }

        public Result StretchRectangle(Surface source, Surface destination, TextureFilter filter) { return ResultCode.Success; }
        public Result StretchRectangle(Surface source, Rectangle sourceRectangle, Surface destination, Rectangle destinationRectangle, TextureFilter filter) { return ResultCode.Success; }

        public Result SetStreamSource(int stream, VertexBuffer buffer, int offset, int stride) { return ResultCode.Success; }
        public Result DrawPrimitives(PrimitiveType type, int startVertex, int primitiveCount) { return ResultCode.Success; }
        public Result DrawUserPrimitives<T>(PrimitiveType type, int startIndex, int primitiveCount, T[] data) where T : struct { return ResultCode.Success; }
        public Result DrawUserPrimitives<T>(PrimitiveType type, int primitiveCount, T[] data) where T : struct { return DrawUserPrimitives(type, 0, primitiveCount, data); }

        public Result ColorFill(Surface surface, Rectangle rectangle, Color4 color) { return ResultCode.Success; }

        /// <summary>
        /// Copies every level of a texture into another of the same layout.
        /// </summary>
        public Result UpdateTexture(BaseTexture sourceTexture, BaseTexture destinationTexture)
        {
            var source = sourceTexture as Texture;
            var destination = destinationTexture as Texture;
            if (source != null && destination != null)
                source.CopyTo(destination);
            return ResultCode.Success;
        }
    }

    public class SwapChain : ComObject
    {
        private readonly Surface _backBuffer;

        public SwapChain(Device device, PresentParameters presentParameters)
        {
            PresentParameters = presentParameters;
            _backBuffer = new Surface(Math.Max(1, presentParameters.BackBufferWidth), Math.Max(1, presentParameters.BackBufferHeight), presentParameters.BackBufferFormat);
        }

        public PresentParameters PresentParameters { get; private set; }
        public Surface GetBackBuffer(int index) { return _backBuffer; }
        public Result Present(Present flags) { return ResultCode.Success; }
        public Result Present(Present flags, Rectangle sourceRectangle, Rectangle destinationRectangle, IntPtr windowOverride) { return ResultCode.Success; }
        public Result Present(Present flags, Rectangle sourceRectangle, Rectangle destinationRectangle, IntPtr windowOverride, Region region) { return ResultCode.Success; }
    }

    /// <summary>
    /// The GPU is the CPU here, so every query is complete at once.
    /// </summary>
    public class Query : ComObject
    {
        public Query(Device device, QueryType type) { }
        public Result Issue(Issue flags) { return ResultCode.Success; }
        /// <summary>
        /// Returns true at once without waiting, where Direct3D 9 may report that the query's data
        /// is not yet available.
        /// </summary>
        public T GetData<T>(bool flush) where T : struct { return (T)(object)true; }
    }

    public static class Performance
    {
        public static int SetMarker(Color4 color, string name) { return 0; }
    }
}
