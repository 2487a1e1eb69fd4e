/*
 * Provides OpenGL-backed renderers and GPU resources for windows and render-target textures. The
 * first construction, or the first after every provider has been disposed, builds static state:
 * each graphics card is matched to its displays by PnP id, a hidden 1x1 control and OpenGlRenderer
 * are created per screen, the contexts are chained with wglShareLists, and their capabilities are
 * intersected into _Caps. GetRenderer binds a cached per-window device context to the context of
 * the right screen and wraps it in a Renderer. A static provider count drives teardown: each
 * instance releases its own device contexts, and the last one disposes the shared per-screen
 * contexts. The factory methods build vertex lists and textures sized against the shared
 * capabilities.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Hardware;
using Tao.OpenGl;
using Tao.Platform.Windows;

namespace Meltavex.PACS.Graphics.OpenGL2
{
    /// <summary>
    /// Represents a Graphics Provider utilizing Tao's OpenGL implementation, version 2.0.
    /// </summary>
    public class GraphicsProvider : GraphicsProviderBase
    {
        private bool   _FirstRendererRequest = true;
        /// <summary>
        /// Device name of the screen whose context is preferred; set by the constructor and
        /// overwritten by every GetRenderer(IntPtr) call with the window's screen.
        /// </summary>
        private string _ScreenId;
        /// <summary>
        /// Lower bound for the memory budget passed to Divide in CreateTextures3D.
        /// </summary>
        private uint   _videoMemory = 128;
        /// <summary>
        /// Cache for MaxFramebufferMemory; 0 means not yet computed, so a computed 0 is recomputed
        /// on each read.
        /// </summary>
        private uint   _framebufferMemory;
        private GraphicsCard _MostMemoryCard;
        /// <summary>
        /// Window handle to the device context obtained for it; owned by this instance and released
        /// in DisposeManaged.
        /// </summary>
        private Dictionary<IntPtr, IntPtr> _Hdcs;
        private static GlLoader _NativeBinder;

        private static List<GraphicsCard> _GraphicsCards;
        /// <summary>
        /// Number of live providers, changed with Interlocked; reaching 0 triggers disposal of the
        /// shared contexts.
        /// </summary>
        private static long _ProvidersCount;

        /// <summary>
        /// One renderer per screen, shared by all instances; null before the first construction and
        /// after the last disposal, which is what triggers a fresh OneTimeInitialization.
        /// </summary>
        private static Dictionary<Screen, OpenGlRenderer> _Contexts;
        /// <summary>
        /// Capabilities supported by every screen's context, intersected at initialization.
        /// </summary>
        private static GraphicsCaps _Caps;
        
        /// <summary>
        /// Initializes a new GraphicsProvider instance.
        /// </summary>
        /// <param name="software">Whether the software OpenGL implementation is bound.</param>
        public GraphicsProvider(bool software = false)
        {

            // The count is raised before initialization so this instance is already included when
            // a later disposal checks for zero.
            long count = Interlocked.Increment(ref _ProvidersCount);

            // LOG
            Trace.WriteLine("OpenGL GraphicsProvider was added. Total: " + count);

            // Static initializations, only happen once.
            if (_Contexts == null)
            {
                // The software binaries are bound and Gl's entry points reloaded before
                // OneTimeInitialization, so the per-screen contexts created there use the software
                // implementation.
                if (software && _NativeBinder == null)
                {
                    // Bind Opengl System Binaries
                    GlLoader.BindSoftwareGl();
                    Gl.ReloadFunctions();                    
                }
                OneTimeInitialization();
            }

            _Hdcs = new Dictionary<IntPtr, IntPtr>();
        }

        /// <summary>
        /// screenId is later resolved with Display.ScreenFromId; if it names no known screen,
        /// context lookup falls back to the window's screen.
        /// </summary>
        public GraphicsProvider(string screenId, bool software = false)
            : this(software)
        {         
            _ScreenId = screenId;
        }

        private static void OneTimeInitialization()
        {            
            _GraphicsCards = GraphicsCard.FromRuntime();
            OpenGlRenderer mainContext;

            // Match everything together
            if (_GraphicsCards != null)
            {
                // Each display is attached to at most one card, the first whose PnpId starts with
                // the display's PnpId; displays with an empty PnpId stay unattached.
                foreach (Display display in Display.FromRuntime())
                {
                    foreach (GraphicsCard gpu in _GraphicsCards)
                    {
                        if ( !string.IsNullOrEmpty(display.PnpId) && gpu.PnpId.StartsWith(display.PnpId) )
                        {
                            gpu.Displays.Add(display);
                            break;
                        }
                    }
                }
            }

            _Contexts = new Dictionary<Screen, OpenGlRenderer>();
            foreach (Screen screen in Screen.AllScreens)
            {
                // The 1x1 control sits one pixel inside the screen's top-left corner so its
                // window, and the context created for it, belong to that screen.
                Control control = new Control("", screen.Bounds.X + 1, screen.Bounds.Y + 1, 1, 1);
                OpenGlRenderer context = new OpenGlRenderer(control);
                _Contexts.Add(screen, context); 
            }

            // Calling MakeCurrent and ShareLists should be better to minimize context switching.
            Wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);

            // Ask all the contexts to share lists            
            mainContext = null;

            // Contexts are chained pairwise: with screens A, B and C this shares A with B, then B
            // with C, so all end up in one share group; a failed share throws from the last Win32
            // error.
            foreach (OpenGlRenderer context in _Contexts.Values)
            {
                if (mainContext == null)
                {
                    mainContext = context;
                }
                else if (Wgl.wglShareLists(mainContext.renderContext, context.renderContext))
                {
                    mainContext = context;
                }
                else
                {
                    System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
                }
            }

            // Intersect capabilities
            foreach (OpenGlRenderer context in _Contexts.Values)
            {
                // The first context seeds the caps; each later one narrows them, so textures built
                // from _Caps fit every screen.
                if (_Caps == null)
                {
                    _Caps = context.GetCaps();
                }
                else
                {
                    _Caps = GraphicsCaps.Intersect(_Caps, context.GetCaps());
                }
            }

            // setup default available video memory for render targets, 
            // requests are made from this point forward.
            
            GraphicsRuntime.InitialVideoMemory = 512;
        }

        /// <summary>
        /// Gets the device context for a window on first request, sets the pixel format of the
        /// window's screen context on it once, and returns the cached handle on later calls.
        /// </summary>
        private IntPtr RequestHDC(IntPtr Hwnd)
        {
            // Create on the fly.
            if (!_Hdcs.ContainsKey(Hwnd))
            {
                IntPtr tempHdc = OpenGlRenderer.GetDeviceContext(Hwnd);

                // Verify the pixel format
                GetContext(Hwnd).SetPixelFormat(tempHdc);

                // Save So it may be released
                _Hdcs.Add(Hwnd, tempHdc);
            }
            return _Hdcs[Hwnd];
        }

        /// <summary>
        /// Prefers the context of the screen named by _ScreenId; otherwise uses the screen holding
        /// the window, and the dictionary indexer throws KeyNotFoundException if that screen is not
        /// a key.
        /// </summary>
        private OpenGlRenderer GetContext(IntPtr Hwnd)
        {
            // First approach
            if (!string.IsNullOrEmpty(_ScreenId))
            {
                Screen screen = Display.ScreenFromId(_ScreenId);
                if (screen != null && _Contexts.ContainsKey(screen))
                {
                    return _Contexts[screen];
                }
            }

            // Second approach.
            return _Contexts[Screen.FromHandle(Hwnd)];
        }

        /// <summary>
        /// Chooses the context for offscreen rendering: the _ScreenId screen when it resolves, else
        /// the screen on the card with the most memory, else the primary screen when no card
        /// matched any screen.
        /// </summary>
        private IDriverRenderer GetRenderTargetContext()
        {
            uint memory;
            Screen screen;

            if (!string.IsNullOrEmpty(_ScreenId))
            {
                Screen idScreen = Display.ScreenFromId(_ScreenId);
                if (idScreen != null && _Contexts.ContainsKey(idScreen))
                {
                    if (_FirstRendererRequest)
                    {
                        _FirstRendererRequest = false;
                    }
                    return _Contexts[idScreen];
                }
            }

            screen = FindMaxVideoManAmongSurroundingDisplays(out memory);
            if (screen == null)
            {
                return _Contexts[Screen.PrimaryScreen];
            }

            return _Contexts[screen];
        }

        /// <summary>
        /// Scans every screen against every card with attached displays; a card counts for a screen
        /// only when one of its displays has exactly the same bounds. Because the test is strictly
        /// greater, ties keep the earlier screen: cards of 256, 512 and 512 on screens S1, S2 and
        /// S3 give S2 and 512. With no cards or no matching bounds it returns null and 0.
        /// </summary>
        private static Screen FindMaxVideoManAmongSurroundingDisplays( out uint nDisplay )
        {
            Screen newScreen = null;
            nDisplay = 0u;

            if ( _GraphicsCards != null )
            {
                Screen[] array = Screen.AllScreens;

                for ( int i = 0; i < array.Length; i++ )
                {
                    Screen screen;
                    screen = array[i];

                    foreach ( GraphicsCard gc in _GraphicsCards )
                    {
                        if ( gc.Displays != null )
                        {
                            if ( gc.Displays.Find( d => d.Bounds == screen.Bounds ) != null && nDisplay < gc.Memory )
                            {
                                nDisplay = gc.Memory;
                                newScreen = screen;
                            }
                        }
                    }
                }
            }

            return newScreen;
        }

        /// <summary>
        /// Gets an object able to create device dependant resources,
        /// renderers, vertex btffers and others for a rendering device.
        /// In this case that device is a window with the handle Hwnd.
        /// </summary>
        /// <param name="Hwnd">Target window handle.</param>
        /// <returns>IRenderer created from an underlying Driver.</returns>
        public override IRenderer GetRenderer( IntPtr Hwnd )
        {
             // The window's device context is made current before the viewport is set, so the size
             // applies to this window's surface.
             OpenGlRenderer ctx = GetContext(Hwnd);
             ctx.MakeCurrent(RequestHDC(Hwnd));
             
            // The handle must belong to a Windows Forms control, since its size is read right
            // away.
            Control win = Control.FromHandle(Hwnd);
            ctx.SurfaceHeight = win.Height;
            ctx.Viewport = new Viewport(0, 0, win.Width, win.Height);

            // Recording the window's screen makes later context choices and MaxFramebufferMemory
            // prefer that screen.
            _ScreenId = Util.CleanupNullTermString(Screen.FromHandle(Hwnd).DeviceName);

            ctx.GraphicsProvider = this;

            return new Renderer(ctx);
        }

        /// <summary>
        /// Gets an object able to create device dependant resources,
        /// renderers, vertex btffers and others for a rendering device.
        /// In this case the device is a texture target.
        /// </summary>
        /// <param name="renderTarget">Target texture.</param>
        /// <returns>IRenderer created from an underlying Driver.</returns>
        public override IRenderer GetRenderer( ITexture2D renderTarget )
        {
            // The target is expected to be this provider's Texture2D; other ITexture2D
            // implementations yield null here.
            Texture2D renderTargetTex = renderTarget as Texture2D;

            OpenGlRenderer ctx = GetRenderTargetContext() as OpenGlRenderer;
            // The device context is taken from the hidden per-screen control, so it is cached
            // under that control's handle in _Hdcs.
            ctx.MakeCurrent(RequestHDC(ctx.OwnerControl.Handle));

            ctx.SurfaceHeight = renderTargetTex.FindBoundIndex();
            ctx.Viewport = new Viewport(0, 0, renderTargetTex.GetMagFilter(), renderTargetTex.FindBoundIndex());
            ctx.SetRenderTarget(renderTargetTex);

            ctx.GraphicsProvider = this;

            return new Renderer(ctx);
        }

        /// <summary>
        /// Order matters: shared contexts are disposed only when this was the last provider, and
        /// _Contexts is nulled so the next constructor reinitializes. This instance's device
        /// contexts are always released, then the base cleanup runs, then the native binder is
        /// disposed if present.
        /// </summary>
        protected override void DisposeManaged()
        {
            long count = Interlocked.Decrement(ref _ProvidersCount);
            // LOG
            Trace.WriteLine("Rem OpenGL GraphicsProviders: " + count);

            if (count == 0 && _Contexts != null)
            {
                foreach (Screen screen in _Contexts.Keys)
                {
                    _Contexts[screen].Dispose();
                }
                _Contexts.Clear();
                _Contexts = null;
            }
           
            if (_Hdcs != null)
            {
                foreach (IntPtr ptr in _Hdcs.Keys)
                {
                    User.ReleaseDC(ptr, _Hdcs[ptr]);
                }
                _Hdcs.Clear();
                _Hdcs = null;
            }

            base.DisposeManaged();

            if (count == 0 && _NativeBinder != null)
            {
                _NativeBinder.Dispose();
                _NativeBinder = null;
            }
        }

        // Resource descriptions
        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceDescription.Description>"/>
        /// </summary>
        public override string Description
        {
            // Keeps only the first whitespace-separated token of GL_VERSION, so "2.1.2 Vendor"
            // becomes "OpenGL 2.1.2".
            get { return "OpenGL " + Gl.glGetString(Gl.GL_VERSION).Split()[0]; }
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceDescription.AvailableTextureMemory>"/>
        /// </summary>
        public override long AvailableTextureMemory
        {
            get
            {
                // 1024 MB times 1024 times 1024 gives 1073741824, computed in long arithmetic.
                return AvailableTextureMemoryMB * 1024 * 1024;
            }
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceDescription.AvailableTextureMemoryMB>"/>
        /// </summary>
        public override long AvailableTextureMemoryMB
        {
            get
            {
                return 1024;
            }            
        }

        /// <summary>
        /// Halves the memory of the card showing the _ScreenId screen and divides twice by 1024:
        /// 536870912 becomes 268435456, then 256. That screen-specific result is returned uncached;
        /// only the fallback, the largest card found among the screens, is stored in
        /// _framebufferMemory. It returns 0 when no cards are known.
        /// </summary>
        private uint MaxFramebufferMemory
        {
            get
            {
                if (_framebufferMemory > 0)
                {
                    return _framebufferMemory;
                }

                uint factor = 2;

                if (_GraphicsCards != null)
                {
                    uint result;

                    if (!string.IsNullOrEmpty(_ScreenId))
                    {
                        Screen screen = Display.ScreenFromId(_ScreenId);
                        foreach (GraphicsCard gpu in _GraphicsCards)
                        {
                            if (gpu.Displays != null)
                            {
                                if (gpu.Displays.Find(d => d.Bounds == screen.Bounds) != null)
                                {
                                    return gpu.Memory / factor / 1024 / 1024;
                                }
                            }
                        }
                    }

                    FindMaxVideoManAmongSurroundingDisplays(out result);
                    _framebufferMemory = result / factor / 1024 / 1024;

                    return _framebufferMemory;
                }

                return 0;
            }
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceDescription.GraphicsCaps>"/>
        /// </summary>
        public override GraphicsCaps GraphicsCaps
        {
            get { return _Caps; }
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceFactory.CreateVertexList3D(Meltavex.Graphics.DrawingType)"/>
        /// </summary>
        public override IVertexList3D CreateVertexList3D( DrawingType type )
        {
            // The drawing type is set before the list is handed out, so callers get a list ready
            // for that primitive type.
            VertexList3D vList = new VertexList3D();
            vList.SetDrawingType( type );

            return vList;
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceFactory.CreateVertexList4D(Meltavex.Graphics.DrawingType)"/>
        /// </summary>
        public override IVertexList4D CreateVertexList4D( DrawingType type )
        {
            IVertexAttribute vList = new IVertexAttribute();
            vList.SetDrawingType( type );

            return vList;
        }

        public override IVertexList6D CreateVertexList6D(DrawingType type)
        {
            VertexList6D vList = new VertexList6D();
            vList.SetDrawingType(type);
            
            return vList;
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceFactory.CreateSingleTexture2D(Meltavex.Graphics.PixelRegion, System.Int32)"/>
        /// </summary>
        public override ITexture2D CreateSingleTexture2D( PixelRegion block, int levelCount)
        {
            // A single texture takes the whole region, without splitting it against the caps.
            return new Texture2D(block, _Caps, levelCount);
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceFactory.CreateTextures2D(Meltavex.Graphics.PixelRegion, System.Int32)"/>
        /// </summary>
        public override IEnumerable<ITexture2D> CreateTextures2D( PixelRegion block, int levelCount )
        {
            List<ITexture2D> textures = new List<ITexture2D>();

            // Divide splits the region into pieces that fit the shared capabilities, and each
            // piece becomes its own texture.
            foreach( PixelRegion blk in block.Divide(_Caps))
            {
                textures.Add( new Texture2D( blk, _Caps, levelCount) );
            }

            return textures;
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceFactory.CreateSingleTexture3D(Meltavex.Graphics.PixelRegion, System.Int32)"/>
        /// </summary>
        public override ITexture3D CreateSingleTexture3D( PixelRegion block, int levelCount )
        {
            return new VolumeTexture( block, _Caps, levelCount );
        }

        /// <summary>
        /// <see cref="Meltavex.Graphics.IResourceFactory.CreateTextures3D(Meltavex.Graphics.PixelRegion, System.Int32)"/>
        /// </summary>
        public override IEnumerable<ITexture3D> CreateTextures3D( PixelRegion block, int levelCount )
        {
            List<ITexture3D> textures = new List<ITexture3D>();
            // The budget never drops below _videoMemory: a FreeVideoMemory of 64 yields 128, while
            // 300 stays 300.
            uint params2 = System.Math.Max(GraphicsRuntime.FreeVideoMemory, _videoMemory);
                                
            foreach ( PixelRegion blk in ((params2 > 0) ? block.Divide(GraphicsCaps, params2) : block.Divide(GraphicsCaps)) )
            {
                textures.Add( new VolumeTexture( blk, _Caps, levelCount) );
            }

            return textures;
        }

        /// <summary>
        /// Presents through the context chosen for the window, so the same screen rules as
        /// GetRenderer apply.
        /// </summary>
        public override void Present( IntPtr Hwnd )
        {
            GetContext(Hwnd).PresentFrame();
        }

        // The wrapper is a class that is used for .NET to interact with an
        // unmanaged implementation, OpenGL in this case.
        // For example, this GraphicsProvider would be the native wrapper implementation
        // and OpenGL the unmanaged implementation.
        /// <summary>
        /// <see cref="GraphicsProviderBase.WrapperName>"/>
        /// </summary>
        public override string WrapperName
        {
            get 
            {
                // Names the assembly holding the Tao Gl binding, the managed side of the OpenGL
                // calls.
                return Assembly.GetAssembly(typeof(Gl)).GetName().Name;
            }
        }

        /// <summary>
        /// <see cref="GraphicsProviderBase.WrapperVersion>"/>
        /// </summary>
        public override string WrapperVersion
        {
            get 
            {
                return Assembly.GetAssembly(typeof(Gl)).GetName().Version.ToString();
            }
        }

        /// <summary>
        /// <see cref="GraphicsProviderBase.UnmanagedName>"/>
        /// </summary>
        public override string UnmanagedName
        {
            // Reads the vendor string from the driver of the context current on this thread.
            get { return Gl.glGetString(Gl.GL_VENDOR) + " OpenGL"; }
        }

        /// <summary>
        /// <see cref="GraphicsProviderBase.UnmanagedVersion>"/>
        /// </summary>
        public override string UnmanagedVersion
        {
            get { return Gl.glGetString(Gl.GL_VERSION); }
        }

        /// <summary>
        /// Computed on first read from the static card list and then cached for this instance.
        /// </summary>
        private GraphicsCard GraphicsCardWithMostMemory
        {
            get
            {
                if (_MostMemoryCard == null)
                {
                    _MostMemoryCard = Util.GetGfxCardWithMostMemory(_GraphicsCards);
                }
                return _MostMemoryCard;
            }
        }
    }
}
