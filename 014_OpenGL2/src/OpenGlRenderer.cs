/*
 * Binds OpenGL rendering to a Windows Forms control through WGL and exposes fixed-function state
 * switches, matrix transforms, blending modes, clip planes, render-target switching and a cache of
 * effects. The constructor gets the control's device context, picks a pixel format, creates the GL
 * context and makes it current. When a sample count above zero is set, it first tries a
 * multisample format found through a hidden temporary window. Every later GL call assumes that
 * context is current. World and view matrices are multiplied into GL's modelview matrix, while
 * projection goes to GL_PROJECTION. Effects are created on first request, cached by effect type
 * and technique number, and disposed with the renderer.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;
using Tao.OpenGl;
using Tao.Platform.Windows;
using PIXELFORMATDESCRIPTOR = Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR;

using Control = System.Windows.Forms.Control;

#endregion

/// <summary>
/// Renderer for one owner control; the single render context created in the constructor serves all
/// drawing, matrix and effect calls below.
/// </summary>
internal class OpenGlRenderer : GraphicsObject, IDriverRenderer
{
    /// <summary>
    /// Control whose window handle supplied deviceContext; set once, in CreateContext.
    /// </summary>
    internal Control OwnerControl;

    private PIXELFORMATDESCRIPTOR pixelFormatDescriptor;
    private int pixelFormat;
    private Viewport viewport;

    /// <summary>
    /// Height of the drawing surface in pixels, used by the Viewport setter to turn top-left based
    /// coordinates into GL's bottom-left origin; it is not assigned in this class.
    /// </summary>
    internal int SurfaceHeight;
    /// <summary>
    /// Requested sample count; CreateContext lowers it until a multisample format is found, so
    /// after construction it holds the count that was achieved.
    /// </summary>
    private int multiSampleCount;
    GraphicsCaps caps;
    private IGraphicsProvider graphicsProvider;
    private IRendererParams settings;

    /// <summary>
    /// Capabilities are loaded lazily on the first call and cached for later calls.
    /// </summary>
    internal GraphicsCaps GetCaps()
    {
        if (caps == null)
            LoadCaps();
        return caps;
    }

    private int GetMultiSampleCount() { return multiSampleCount; }

    /// <summary>
    /// Ignored once a render context exists, because the pixel format has already been chosen by
    /// then; negative values are ignored as well.
    /// </summary>
    private void SetMultiSampleCount(int value)
    {
        if (renderContext == IntPtr.Zero)
        {
            if (value < 0) return;
            multiSampleCount = value;
        }
    }

    /// <summary>
    /// deviceContext is the owner window's DC; activeDeviceContext is whatever DC MakeCurrent last
    /// bound successfully, and it is the one PresentFrame swaps; renderContext is the one GL
    /// context.
    /// </summary>
    internal IntPtr deviceContext = IntPtr.Zero;
    internal IntPtr activeDeviceContext = IntPtr.Zero;
    internal IntPtr renderContext = IntPtr.Zero;

    /// <summary>
    /// Cached copies let each setter skip GL calls when the matrix has not changed.
    /// </summary>
    private Matrix worldTransform = Matrix.Identity; // World matrix
    private Matrix viewTransform = Matrix.Identity; // View matrix
    private Matrix projectionTransform = Matrix.Identity; // Projection matrix


    /// <summary>
    /// Effect instances keyed by technique number plus effect type, filled by GetOrCreateEffect and
    /// disposed in DisposeManaged.
    /// </summary>
    private Dictionary<EffectKey, EffectBase> effects = new Dictionary<EffectKey, EffectBase>();

    /// <summary>
    /// The context is built right away, so the owner control must be able to create its window
    /// handle here.
    /// </summary>
    public OpenGlRenderer(Control owner)
    {
        CreateContext(owner);
    }

    public IGraphicsProvider GraphicsProvider
    {
        get { return graphicsProvider; }
        internal set { graphicsProvider = value; }
    }

    /// <summary>
    /// The steps must run in this order: get the DC, choose and set a pixel format, create the
    /// context, make it current, then set initial GL state.
    /// </summary>
    private void CreateContext(Control control)
    {
        if (deviceContext != IntPtr.Zero) return; // Avoid double initialization.

        OwnerControl = control;

        // Reading Handle makes Windows Forms create the window if needed; GetDeviceContext throws
        // if no DC comes back.
        deviceContext = GetDeviceContext(OwnerControl.Handle);

        {
            // Requests a double-buffered, 32-bit RGBA window format with no alpha, depth, stencil,
            // accumulation or auxiliary buffers; the zeroed fields leave those choices to the
            // driver.
            pixelFormatDescriptor = new PIXELFORMATDESCRIPTOR();
            // Windows requires nSize to hold the structure's own size.
            pixelFormatDescriptor.nSize = (short) Marshal.SizeOf(pixelFormatDescriptor);
            pixelFormatDescriptor.nVersion = 1;
            pixelFormatDescriptor.dwFlags = Gdi.PFD_DRAW_TO_WINDOW | Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_DOUBLEBUFFER;
            pixelFormatDescriptor.iPixelType = Gdi.PFD_TYPE_RGBA;
            pixelFormatDescriptor.cColorBits = 32;
            pixelFormatDescriptor.cRedBits = 0;
            pixelFormatDescriptor.cRedShift = 0;
            pixelFormatDescriptor.cGreenBits = 0;
            pixelFormatDescriptor.cGreenShift = 0;
            pixelFormatDescriptor.cBlueBits = 0;
            pixelFormatDescriptor.cBlueShift = 0;
            pixelFormatDescriptor.cAlphaBits = 0;
            pixelFormatDescriptor.cAlphaShift = 0;
            pixelFormatDescriptor.cAccumBits = 0;
            pixelFormatDescriptor.cAccumRedBits = 0;
            pixelFormatDescriptor.cAccumGreenBits = 0;
            pixelFormatDescriptor.cAccumBlueBits = 0;
            pixelFormatDescriptor.cAccumAlphaBits = 0;
            pixelFormatDescriptor.cDepthBits = 0;
            pixelFormatDescriptor.cStencilBits = 0;
            pixelFormatDescriptor.cAuxBuffers = 0;
            pixelFormatDescriptor.iLayerType = Gdi.PFD_MAIN_PLANE;
            pixelFormatDescriptor.bReserved = 0;
            pixelFormatDescriptor.dwLayerMask = 0;
            pixelFormatDescriptor.dwVisibleMask = 0;
            pixelFormatDescriptor.dwDamageMask = 0;

            // Lowers the sample count one step at a time until an ARB format is found. For
            // example, with 4 requested and only 2 supported, it tries 4, then 3, then 2, and
            // stops with multiSampleCount at 2. After the count reaches 0, the loop condition
            // still runs one final attempt with 0 samples.
            if (GetMultiSampleCount() > 0)
            {
                while ((pixelFormat = ChooseMultiSamplePixelFormat(ref pixelFormatDescriptor)) == 0 && GetMultiSampleCount() > 0)
                {
                    multiSampleCount--;
                }
            }

            if (deviceContext == IntPtr.Zero)
            {
                throw new ApplicationException("Cannot create an OpenGL device context.");
            }

            // A format from the ARB search is applied directly; otherwise the GDI chooser matches
            // the descriptor, and SetPixelFormat throws if it cannot be applied.
            if (pixelFormat != 0)
                Wgl.wglSetPixelFormat(deviceContext, pixelFormat, ref pixelFormatDescriptor);
            else
            {
                pixelFormat = Gdi.ChoosePixelFormat(deviceContext, ref pixelFormatDescriptor);
                if (pixelFormat == 0)
                {
                    throw new ApplicationException("Can not find a suitable PixelFormat.");
                }
                SetPixelFormat(deviceContext);
            }

            // wglCreateContext needs the pixel format already set on the DC.
            renderContext = Wgl.wglCreateContext(deviceContext);
            if (renderContext == IntPtr.Zero)
            {
                throw new ApplicationException("Can not create a GL rendering context.");
            }


            MakeCurrent(deviceContext);

            using (Process p = Process.GetCurrentProcess())
            {
                // Passing -1 for both sizes asks Windows to trim the process working set.
                Kernel.SetProcessWorkingSetSize(p.Handle, -1, -1);
            }

            // Loads identity into modelview and then projection to match the cached fields;
            // GL_PROJECTION is left as the active matrix mode.
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            LoadMatrix(Matrix.Identity);

            Gl.glMatrixMode(Gl.GL_PROJECTION);
            LoadMatrix(Matrix.Identity);

            Gl.glShadeModel(Gl.GL_SMOOTH);
        }
    }

    /// <summary>
    /// Makes the owner DC current first so that CapsFactory queries this renderer's context.
    /// </summary>
    private void LoadCaps()
    {
        MakeCurrent(deviceContext);
        caps = CapsFactory.Create();
    }


    internal static IntPtr GetDeviceContext(IntPtr windowHandle)
    {
        IntPtr dc = User.GetDC(windowHandle);
        if (dc == IntPtr.Zero) throw new ApplicationException("Can not create a OpenGL device context.");

        return dc;
    }

    /// <summary>
    /// Applies the stored pixelFormat and descriptor to the given DC; on failure it throws with the
    /// chosen format number.
    /// </summary>
    internal void SetPixelFormat(IntPtr ptr)
    {
        if (!Gdi.SetPixelFormat(ptr, pixelFormat, ref pixelFormatDescriptor))
        {
            throw new ApplicationException(string.Format("Can not set the chosen PixelFormat.  Chosen PixelFormat was {0}.", pixelFormat));
        }
    }

    /// <summary>
    /// Releases any current context first and only records activeDeviceContext when binding
    /// succeeds; on failure it throws with the Win32 last error.
    /// </summary>
    internal void MakeCurrent(IntPtr ptr)
    {
        Wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);

        if (!Wgl.wglMakeCurrent(ptr, renderContext))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        activeDeviceContext = ptr;
    }

    /// <summary>
    /// wglChoosePixelFormatARB is an extension entry point that can only be loaded while some GL
    /// context is current, so this sets up a basic context on a hidden temporary form. It then
    /// reloads the Wgl delegates and asks for one matching multisample format. It returns that
    /// format, or 0 on no match, a missing entry point or a null reference, and releases the
    /// temporary context, DC and form in finally.
    /// </summary>
    private int ChooseMultiSamplePixelFormat(ref PIXELFORMATDESCRIPTOR data)
    {
        Form form = null;
        IntPtr dc = IntPtr.Zero;
        IntPtr ptr2 = IntPtr.Zero;
        int num = 0;
        try
        {
            // A separate window is used because a window's pixel format can be set only once, so
            // probing on the owner control would fix its format.
            form = new Form();
            form.Visible = false;
            dc = User.GetDC(form.Handle);
            Gdi.SetPixelFormat(dc, Gdi.ChoosePixelFormat(dc, ref data), ref data);
            ptr2 = Wgl.wglCreateContext(dc);
            Wgl.wglMakeCurrent(dc, ptr2);
            // Reflects over the wrapper's private delegate fields and loads each one by name,
            // skipping any the driver does not export, so the ARB function is available.
            FieldInfo[] fields = typeof (Wgl).GetNestedType("Delegates", BindingFlags.NonPublic | BindingFlags.Static).GetFields(BindingFlags.NonPublic | BindingFlags.Static);
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo info = fields[i];
                try
                {
                    Wgl.Load(info.Name);
                }
                catch (Exception)
                {
                }
            }
            Wgl.ReloadFunctions();
            // The float attribute list holds only its zero terminator.
            float[] pfAttribFList = new float[] {0, 0};
            // Key/value pairs ending in 0,0; they mirror the descriptor, add full hardware
            // acceleration and one sample buffer, and use the current sample count.
            int[] piAttribIList = new int[] {
                                                Wgl.WGL_DRAW_TO_WINDOW_ARB, 1, Wgl.WGL_SUPPORT_OPENGL_ARB, 1, Wgl.WGL_ACCELERATION_ARB, Wgl.WGL_FULL_ACCELERATION_ARB, Wgl.WGL_COLOR_BITS_ARB, 32,
                                                Wgl.WGL_ALPHA_BITS_ARB, 0, Wgl.WGL_DEPTH_BITS_ARB, 0, Wgl.WGL_STENCIL_BITS_ARB, 0, Wgl.WGL_DOUBLE_BUFFER_ARB, 1,
                                                Wgl.WGL_SAMPLE_BUFFERS_ARB, 1, Wgl.WGL_SAMPLES_ARB, GetMultiSampleCount(), 0, 0
                                            };
            int[] piFormats = new int[] {num};
            int[] numFormats = new int[1];
            // Asks for at most one format; a failed call or zero matches gives 0.
            if (!Wgl.wglChoosePixelFormatARB(dc, piAttribIList, pfAttribFList, 1, piFormats, numFormats) || (numFormats[0] < 1))
            {
                num = 0;
            }
            else
                num = piFormats[0];
            return num;
        }
        catch (EntryPointNotFoundException)
        {
        }
        catch (NullReferenceException)
        {
        }
        finally
        {
            Wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
            Wgl.wglDeleteContext(ptr2);
            User.ReleaseDC(form.Handle, dc);
            form.Dispose();
        }
        return 0;
    }

    #region Renderer and project transformations

    /// <summary>
    /// Loads into whichever matrix mode is current, so callers must select the mode first.
    /// </summary>
    private void LoadMatrix(Matrix value)
    {
        Gl.glLoadMatrixf(value.ToArray());
    }

    /// <summary>
    /// Applies to both front and back faces: lines for wireframe, filled polygons otherwise.
    /// </summary>
    public void SetWireframe(bool value)
    {
        if (value)
        {
            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_LINE);
        }
        else
        {
            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
        }
    }

    public void SetBlending(bool value)
    {
        if (value)
            Gl.glEnable(Gl.GL_BLEND);
        else
            Gl.glDisable(Gl.GL_BLEND);
    }

    public void SetMultiSampling(bool value)
    {
        if (value)
            Gl.glEnable(Gl.GL_MULTISAMPLE_ARB);
        else
            Gl.glDisable(Gl.GL_MULTISAMPLE_ARB);
    }

    public void SetLighting(bool value)
    {
        if (value)
            Gl.glEnable(Gl.GL_LIGHTING);
        else
            Gl.glDisable(Gl.GL_LIGHTING);
    }

    public void SetCulling(bool value)
    {
        if (value)
            Gl.glEnable(Gl.GL_CULL_FACE);
        else
            Gl.glDisable(Gl.GL_CULL_FACE);
    }

    #endregion


    public Matrix GetWorldTransform()
    {
        return worldTransform;
    }

    /// <summary>
    /// Recomposes modelview as world*view and leaves GL_MODELVIEW active; an equal matrix causes no
    /// GL call.
    /// </summary>
    public void SetWorldTransform(Matrix value)
    {
        if (worldTransform != value)
        {
            worldTransform = value;
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            LoadMatrix(worldTransform*viewTransform);
        }
    }

    public Matrix GetViewTransform()
    {
        return viewTransform;
    }

    /// <summary>
    /// Same composition as SetWorldTransform, so changing either matrix refreshes the whole
    /// modelview.
    /// </summary>
    public void SetViewTransform(Matrix value)
    {
        if (viewTransform != value)
        {
            viewTransform = value;
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            LoadMatrix(worldTransform*viewTransform);
        }
    }

    public Matrix GetProjectionTransform()
    {
        return projectionTransform;
    }

    /// <summary>
    /// Leaves GL_PROJECTION as the active matrix mode after loading the matrix.
    /// </summary>
    public void SetProjectionTransform(Matrix value)
    {
        if (projectionTransform != value)
        {
            projectionTransform = value;
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            base.CheckGlError();
            LoadMatrix(projectionTransform);
        }
    }

    // Drawing api.

    public Viewport Viewport
    {
        get { return viewport; }
        set
        {
            viewport = value;

            // Flips Y to GL's bottom-left origin. Example: SurfaceHeight 600 with Y 100 and Height
            // 200 gives y = 600 - 200 - 100 = 300.
            int y = SurfaceHeight - value.Height - value.Y;
            Gl.glViewport(value.X, y, value.Width, value.Height);
        }
    }


    /// <summary>
    /// Blending is enabled first, and only None disables it again. Min and Max set just the
    /// equation, since GL ignores blend factors for those equations. BlendFactor keeps the current
    /// equation and function; ApplyBlending sends that case to SetBlendFactor instead.
    /// </summary>
    public void SetBlendingTechnique(BlendingTechnique value)
    {
        Gl.glEnable(Gl.GL_BLEND);

        switch (value)
        {
            case BlendingTechnique.None:
                Gl.glDisable(Gl.GL_BLEND);
                break;
            case BlendingTechnique.Min:
                Gl.glBlendEquation(Gl.GL_MIN);
                break;
            case BlendingTechnique.Max:
                Gl.glBlendEquation(Gl.GL_MAX);
                break;
            case BlendingTechnique.Add:
                Gl.glBlendEquation(Gl.GL_FUNC_ADD);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
                break;
            case BlendingTechnique.Text:
                Gl.glBlendEquation(Gl.GL_FUNC_ADD);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                break;
            case BlendingTechnique.Average:
            case BlendingTechnique.VR:
                Gl.glBlendEquation(Gl.GL_FUNC_ADD);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                // Average and VR also reset the current vertex color to opaque white, unlike Text.
                Gl.glColor4f(1, 1, 1, 1);
                break;
            case BlendingTechnique.BlendFactor:
                break;
        }
    }

    /// <summary>
    /// Result = src*f + dst. Example: f 0.5, src 0.8 and dst 0.2 give 0.4 + 0.2 = 0.6.
    /// </summary>
    public void SetBlendFactor(float f)
    {
        Gl.glEnable(Gl.GL_BLEND);
        Gl.glBlendEquation(Gl.GL_FUNC_ADD);
        Gl.glBlendFunc(Gl.GL_CONSTANT_COLOR, Gl.GL_ONE);
        Gl.glBlendColor(f, f, f, f);
    }

    public void SetZBuffer(bool value)
    {
    }

    /// <summary>
    /// A null list disables all six planes. Otherwise identity is loaded inside a push/pop pair, so
    /// GL takes each plane, after transforming it by m1, unchanged rather than through the current
    /// modelview.
    /// </summary>
    public void SetClipPlanes(IEnumerable<Plane> planes, Matrix m1, Matrix m2)
    {
        if (planes == null)
        {
            DisableClipPlanes();
            return;
        }
        Gl.glMatrixMode(Gl.GL_MODELVIEW);
        Gl.glPushMatrix();
        {
            Gl.glLoadIdentity();
            int index = 0;
            foreach (Plane value in planes)
            {
                // Only the first six planes, indices 0 to 5, are used; the rest are ignored.
                if (index > 5) break;
                Plane p = Plane.Transform(value, m1);
                Gl.glClipPlane(Gl.GL_CLIP_PLANE0 + index, new double[] {p.Normal.X, p.Normal.Y, p.Normal.Z, p.D});
                Gl.glEnable(Gl.GL_CLIP_PLANE0 + index);
                index++;
            }
        }
        // Restores the world*view modelview that was pushed above.
        Gl.glPopMatrix();
    }

    public void DisableClipPlanes()
    {
        for (int index = 0; index < 6; ++index)
            Gl.glDisable(Gl.GL_CLIP_PLANE0 + index);
    }

    public void BeginScene()
    {
    }

    /// <summary>
    /// Clears only the color buffer; the pixel format requested no depth or stencil bits.
    /// </summary>
    public void Clear(PixelValue color)
    {
        Gl.glClearColor(color.R, color.G, color.B, color.A);
        Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
    }

    public void EndScene()
    {
    }

    /// <summary>
    /// Swaps the DC last made current, then glFinish blocks until GL has finished its work.
    /// </summary>
    public void PresentFrame()
    {
        Gdi.SwapBuffers(activeDeviceContext);
        Gl.glFinish();
    }

    public void Flush()
    {
        Gl.glFlush();
    }

    public void Flush(bool isBlocking)
    {
        if (isBlocking)
        {
            Gl.glFinish();
        }
        else
        {
            Gl.glFlush();
        }
    }

    #region Filters (2D + Math)

    /// <summary>
    /// Saves the viewport, sizes it to the texture's padded width and height (the values Texture2D
    /// returns from GetMagFilter and FindBoundIndex), and binds its framebuffer, creating it if
    /// needed. It must be paired with RestoreRenderTarget; any other ITexture2D throws.
    /// </summary>
    public void SetRenderTarget(ITexture2D surface)
    {
        Texture2D texture = surface as Texture2D;
        if (texture != null)
        {
            Gl.glPushAttrib(Gl.GL_VIEWPORT_BIT);
            Gl.glViewport(0, 0, texture.GetMagFilter(), texture.FindBoundIndex());
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, texture.GetFramebuffer());
        }
        else
        {
            throw new Exception("Is not a Texture2D.");
        }
    }

    /// <summary>
    /// Pops the saved viewport and binds the default framebuffer 0, so nested targets are not
    /// restored.
    /// </summary>
    public void RestoreRenderTarget()
    {
        Gl.glPopAttrib();
        Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
    }

    #endregion

    #region GetEffect2D and GetEffectMath2D

    /// <summary>
    /// Converts the technique to an int and keys the cache on that number plus the effect type. A
    /// new effect is initialized with this renderer, the number and the technique's enum type. Both
    /// new and cached effects are returned with pass 0 active. Example: GetEffect2D with a
    /// technique whose value is 3 uses key (3, Effect2D).
    /// </summary>
    protected TEffect GetOrCreateEffect<TEffect, T1>(T1 value) where TEffect: EffectBase, new() where T1: IConvertible
    {
        int num = Convert.ToInt32(value);
        EffectKey key = new EffectKey(num, typeof (TEffect));
        if (!effects.ContainsKey(key))
        {
            TEffect local = Activator.CreateInstance<TEffect>();
            local.Initialize(this, num, typeof (T1));
            local.UsePass(0);
            effects.Add(key, local);
        }
        TEffect local2 = (TEffect) effects[key];
        local2.UsePass(0);
        return local2;
    }

    public IEffect2D GetEffect2D(EffectTechnique2D technique)
    {
        return GetOrCreateEffect<Effect2D, EffectTechnique2D>(technique);
    }

    public IEffectMath2D GetEffectMath2D(EffectTechniqueMath2D technique)
    {
        return GetOrCreateEffect<EffectMath2D, EffectTechniqueMath2D>(technique);
    }

    public IEffectMath3D GetEffectMath3D(EffectTechniqueMath3D technique)
    {
        return GetOrCreateEffect<EffectMath3D, EffectTechniqueMath3D>(technique);
    }

    /// <summary>
    /// Dots and Simple have no techniques, so each type gets a single cached instance under
    /// EffectTechniqueNone.None.
    /// </summary>
    public IEffectDots GetEffectDots()
    {
        return GetOrCreateEffect<EffectDots, EffectTechniqueNone>(EffectTechniqueNone.None);
    }

    public IEffectSimple GetEffectSimple()
    {
        return GetOrCreateEffect<EffectSimple, EffectTechniqueNone>(EffectTechniqueNone.None);
    }

    public IEffect3D GetEffect3D(EffectTechnique3D technique)
    {
        return GetOrCreateEffect<Effect3D, EffectTechnique3D>(technique);
    }

    public IEffectText GetEffectText(EffectTechniqueText technique)
    {
        return GetOrCreateEffect<EffectText, EffectTechniqueText>(technique);
    }

    #endregion
        /// <summary>
        /// Null is ignored; otherwise every setting is applied, because no old settings are passed,
        /// and a clone is stored.
        /// </summary>
        internal IRendererParams Settings
        {
            set
            {
                if (value != null)
                {
                    ApplySettings(null, value);
                    settings = value.Clone(true);
                }
            }
        }

    /// <summary>
    /// With no old settings every setter runs; otherwise only the settings that differ are applied.
    /// Matrix setters also compare with their cached fields, so an unchanged matrix causes no GL
    /// call either way.
    /// </summary>
    private void ApplySettings(IRendererParams oldsettings, IRendererParams newsettings)
    {
        if (oldsettings == null || oldsettings.Culling != newsettings.Culling)
            SetCulling(newsettings.Culling);
        if (oldsettings == null || oldsettings.MultiSampling != newsettings.MultiSampling)
            SetMultiSampling(newsettings.MultiSampling);
        if (oldsettings == null || oldsettings.Wireframe != newsettings.Wireframe)
            SetWireframe(newsettings.Wireframe);
        if (oldsettings == null || oldsettings.ZBuffer != newsettings.ZBuffer)
            SetZBuffer(newsettings.ZBuffer);
        if (oldsettings == null || oldsettings.ProjectionTransform != newsettings.ProjectionTransform)
            SetProjectionTransform(newsettings.ProjectionTransform);
        if (oldsettings == null || oldsettings.ViewTransform != newsettings.ViewTransform)
            SetViewTransform(newsettings.ViewTransform);
        if (oldsettings == null || oldsettings.WorldTransform != newsettings.WorldTransform)
            SetWorldTransform(newsettings.WorldTransform);
    }

    /// <summary>
    /// The BlendFactor technique takes the value's BlendFactor; every other technique goes to
    /// SetBlendingTechnique.
    /// </summary>
    internal void ApplyBlending(IBlendingParams value)
    {
        if (value.BlendingTechnique == BlendingTechnique.BlendFactor)
        {
            SetBlendFactor(value.BlendFactor);
        }
        else
        {
            SetBlendingTechnique(value.BlendingTechnique);
        }
    }

    /// <summary>
    /// Disposes every cached effect and empties the cache before base cleanup.
    /// </summary>
    protected override void DisposeManaged()
    {
        if (effects != null)
        {
            foreach (EffectBase value in effects.Values)
            {
                value.Dispose();
            }
            effects.Clear();
        }

        base.DisposeManaged();
    }

    #region Nested Type: EffectKey

    /// <summary>
    /// Relies on default struct equality and hashing over both fields, so the same number under two
    /// effect types gives two separate entries.
    /// </summary>
    private struct EffectKey
    {
        public int Flags;
        public Type ObjectType;

        public EffectKey(int flags, Type type)
        {
            Flags = flags;
            ObjectType = type;
        }
    }

    #endregion
}
