/*
 * Wraps a Direct3D 9 device for the renderer interface. It keeps the world, view and projection
 * matrices both in fields and on the device, and turns blending, culling, clipping and other
 * switches into render states. It also handles scene calls, presentation, reset and temporary
 * render targets. Effects are created on first request and cached by technique value and effect
 * type. OnLostDevice and OnResetDevice pass device loss and reset to each cached effect before the
 * event subscribers hear of it. A single static Direct3D object is created lazily and shared by
 * every instance; disposing a renderer disposes its effects, that shared object and the device.
 */
using System;
using System.Collections.Generic;
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
   internal class DriverRenderer : ObjectBase, IDriverRenderer
   {
      private Device            _device;

      // support for temporary render target usage
      private Surface           _savedRenderTarget;
      private Viewport          _savedViewport;
      internal RenderTarget     _deviceRenderTarget;
      /// <summary>
      /// Held as object and cast back in the Direct3D getter and DisposeManaged. Because it is
      /// static, one instance serves all renderers, and the next Direct3D access after disposal
      /// creates a new one.
      /// </summary>
      private static object     _direct3D;

      /// <summary>
      /// Cache key for effects. Struct equality compares both fields, so the same technique value
      /// with a different effect type is a separate cache entry.
      /// </summary>
      private struct EffectToken
      {
         public int  Flags;
         public Type Type;
         public EffectToken(int flags, Type type) { Flags = flags; Type = type; }
      }

      public event EventHandler LostDevice;
      public event EventHandler ResetDevice;

      /// <summary>
      /// These start as identity and mirror the last matrices handed to the device through the
      /// transform setters.
      /// </summary>
      private Matrix _worldTransform        = Matrix.Identity;
      private Matrix _viewTransform         = Matrix.Identity;
      private Matrix _projectionTransform   = Matrix.Identity;

      // Effect list
      private Dictionary<EffectToken, EffectBase> _effectList =
         new Dictionary<EffectToken, EffectBase>();

      internal DriverRenderer(Device device)
      {
         if (device == null)
         {
            throw new ArgumentNullException("device");
         }

         this._device = device;
      }

      public IGraphicsProvider GraphicsProvider { get; internal set; }

      public Matrix WorldViewProj
      {
         get
         {
            // With SlimDX row vectors the world matrix is applied first, then view, then
            // projection. The product is built from the cached fields, not read back from the
            // device.
            return _worldTransform * FlipZAxis(_viewTransform) * _projectionTransform;
         }
      }

      internal Device Device { get { return _device; } }

      /// <summary>
      /// Returns the matrix as given; the ViewTransform setter and WorldViewProj both pass the view
      /// matrix through it.
      /// </summary>
      private Matrix FlipZAxis(Matrix m)
      {
         return m;
      }

      // Anyone who needs to know when the device is lost wants to know
      internal void OnLostDevice()
      {
         // Effects hear of the loss before LostDevice subscribers do.
         foreach (EffectBase effect in _effectList.Values)
         {
            effect.OnLostDevice();
         }

         if (LostDevice != null)
         {
            LostDevice(this, new EventArgs());
         }
      }

      internal void OnResetDevice()
      {
         // Effects are reset before ResetDevice subscribers run, so handlers can use them again.
         foreach (EffectBase effect in _effectList.Values)
         {
            effect.OnResetDevice();
         }

         if (ResetDevice != null)
         {
            ResetDevice(this, new EventArgs());
         }
      }

      public uint AvailableTextureMemoryMB
      {
         // Shifting right by 20 divides by 1,048,576, turning the device's byte count into whole
         // megabytes rounded down; for example, 268,435,456 bytes gives 256.
         get { return (uint)((uint)_device.AvailableTextureMemory >> 20); }
      }

      protected override void DisposeManaged()
      {
         // Every cached effect is disposed, then the cache is emptied so a later pass finds
         // nothing left to dispose.
         if (_effectList != null)
         {
            foreach (EffectBase effect in _effectList.Values)
            {
               (effect as ObjectBase).Dispose();
            }
            _effectList.Clear();
         }

         // The Direct3D object is static, so this disposes it for every renderer. Setting the
         // field to null lets the Direct3D getter build a fresh one.
         if (_direct3D != null && _direct3D is Direct3D && !(_direct3D as Direct3D).Disposed)
         {
            (_direct3D as Direct3D).Dispose();
            _direct3D = null;
         }

         if (_device != null && !_device.Disposed)
         {
            _device.Dispose();
            _device = null;
         }

         base.DisposeManaged();
      }

      public bool Wireframe
      {
         set { _device.SetRenderState(RenderState.FillMode, value ? FillMode.Wireframe : FillMode.Solid); }
      }

      public bool AlphaBlendEnable
      {
         set { _device.SetRenderState(RenderState.AlphaBlendEnable, value); }
      }

      public bool MultiSampling
      {
         set { _device.SetRenderState(RenderState.MultisampleAntialias, value); }
      }

      public bool Lighting
      {
         set { _device.SetRenderState(RenderState.Lighting, value); }
      }

      public bool Culling
      {
         set
         {
            // When enabled, triangles whose vertices appear clockwise on screen are culled;
            // otherwise no triangles are culled.
            Cull cullMode = value ? Cull.Clockwise : Cull.None;
            _device.SetRenderState(RenderState.CullMode, cullMode);
         }
      }

      public Matrix WorldTransform
      {
         get { return _worldTransform; }
         set
         {
            _worldTransform = value;
            // The device receives the converted matrix, while the field keeps the value as given
            // for the getter and for WorldViewProj.
            _device.SetTransform(TransformState.World, Convert(value));
         }
      }

      public Matrix ViewTransform
      {
         get { return _viewTransform; }
         set
         {
            _viewTransform = value;
            Matrix view = FlipZAxis(value);
            _device.SetTransform(TransformState.View, Convert(view));
         }
      }

      public Matrix ProjectionTransform
      {
         get { return _projectionTransform; }
         set
         {
            _projectionTransform = value;
            _device.SetTransform(TransformState.Projection, Convert(value));
         }
      }

      public Viewport Viewport
      {
         get { return Convert(_device.Viewport); }
         set { _device.Viewport = Convert(value); }
      }

      public BlendingTechnique BlendingTechnique
      {
         set
         {
            // Blending is switched on first, so every case except None leaves it enabled; None
            // switches it back off.
            _device.SetRenderState(RenderState.AlphaBlendEnable, true);
            switch (value)
            {
               case BlendingTechnique.None:
                  _device.SetRenderState(RenderState.AlphaBlendEnable, false);
                  break;
               // Max and Min change only the operation and keep whatever source and destination
               // blend factors are already set on the device.
               case BlendingTechnique.Max:
                  _device.SetRenderState(RenderState.BlendOperation, BlendOperation.Maximum);
                  break;
               case BlendingTechnique.Min:
                  _device.SetRenderState(RenderState.BlendOperation, BlendOperation.Minimum);
                  break;
               case BlendingTechnique.Add:
                  _device.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
                  // Source and destination are added at full weight, so colours accumulate.
                  _device.SetRenderState(RenderState.SourceBlend, Blend.One);    // 2
                  _device.SetRenderState(RenderState.DestinationBlend, Blend.One); // 2
                  break;
               case BlendingTechnique.Average:
               // Average, VR and Text share one setting: source times alpha plus
               // destination times one minus alpha.
               case BlendingTechnique.VR:
               case BlendingTechnique.Text:
                  _device.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
                  _device.SetRenderState(RenderState.SourceBlend, Blend.SourceAlpha);    // 5
                  _device.SetRenderState(RenderState.DestinationBlend, Blend.InverseSourceAlpha); // 6
                  break;
            }
         }
      }

      public float BlendFactor
      {
         set
         {
            // Replaces any BlendingTechnique setup: the result becomes source times a constant
            // factor plus the whole destination. The same value goes to all four channels, so 0.5
            // weights the source red, green, blue and alpha alike by one half.
            _device.SetRenderState(RenderState.AlphaBlendEnable, true);
            _device.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
            _device.SetRenderState(RenderState.BlendFactor, PixelValue.FromFloat(value, value, value, value).ToArgb());
            _device.SetRenderState(RenderState.SourceBlend, Blend.BlendFactor);   // 14
            _device.SetRenderState(RenderState.DestinationBlend, Blend.One);  // 2
         }
      }

      public bool ZBuffer
      {
         set { _device.SetRenderState(RenderState.ZEnable, value); }
      }

      public void SetClippingPlanes(IEnumerable<Plane> planes, Matrix viewTransform, Matrix projTransform)
      {
         // See: http://www.gamedev.net/reference/articles/article869.asp
         // World space -> view space -> proj space

         if (planes == null)
         {
            _device.SetRenderState(RenderState.ClipPlaneEnable, 0);  // Disable clip planes
            return;
         }

         // First disable all clip planes
         _device.SetRenderState(RenderState.ClipPlaneEnable, 0);

         int planeIndex = 0;

         // Each plane is transformed by the view and projection matrices passed in, not by the
         // renderer's stored transforms, and goes into the next device slot starting at 0. After
         // three planes planeIndex is 3, so the mask is (1 << 3) - 1 = 7, enabling slots 0, 1 and
         // 2.
         foreach (Plane plane in planes)
         {
            var projSpacePlane = Plane.Transform(plane, viewTransform * projTransform);
            _device.SetClipPlane(planeIndex++, Convert(projSpacePlane));
         }

         // Then, reenable clipping for planes with bits set in mask
         _device.SetRenderState(RenderState.ClipPlaneEnable, (1 << planeIndex) - 1);
      }

      public void ClearClippingPlanes()
      {
         _device.SetRenderState(RenderState.ClipPlaneEnable, 0);
      }

      public void BeginScene()
      {
         _device.BeginScene();
      }

      public void Clear(PixelValue color)
      {
         // Only the colour target is cleared. The depth value 1.0 and stencil 0 are passed but
         // have no effect, because ClearFlags.Target alone is set.
         _device.Clear(ClearFlags.Target, color.ToArgb(), 1.0f, 0);
      }

      public void EndScene()
      {
         _device.EndScene();
      }

      public void Present()
      {
         _device.Present();
      }

      public Result Reset(PresentParameters presentParams)
      {
         // Passes the device's Result back. OnLostDevice and OnResetDevice are not called here.
         return _device.Reset(presentParams);
      }

      /// <summary>
      /// Flush the rendering pipeline. Ensure that all rendering commands have been flushed
      /// to device. This is an asynchronous operation, although it is blocking
      /// (i.e., this returns only after the device is ready for additional commands)
      /// </summary>
      public void Flush()
      {
         // An event query issued at End signals once the commands queued before it are done. The
         // loop spins on GetData, with flushing requested, until it returns true, so the calling
         // thread is held until then.
         using (Query q = new Query(_device, QueryType.Event))
         {
            q.Issue(Issue.End);
            while (!q.GetData<bool>(true));
         }
      }

      /// <summary>
      /// Flush the rendering pipeline. The method always blocks, whatever the value
      /// of isBlocking.
      /// </summary>
      public void Flush(bool isBlocking)
      {
         Flush();
      }

      public void SetRenderTarget(ITexture2D surface)
      {
         // Cast to this driver's Texture2D. Its Surface getter turns the texture into a render
         // target if it is not one yet.
         var texture = surface as Texture2D;

         // ***
         // To get the back buffer surface we can either:
         // (a) Get it from the swap chain via swapChain.GetBackBuffer(0);
         // (b) Get it from the device via _device.GetBackBuffer(0, 0);
         // Unfortunately, the d3d accelerated print engine was drawing improperly (image looked
         // washed out, or pixelated) once we had switched to a surface rendered in the back
         // buffer and wanted to switch back.
         // We will therefore reference the original surface (i.e., _savedRenderTarget).
         this._savedRenderTarget = _device.GetRenderTarget(0);
         // Only one target and viewport are saved. A second SetRenderTarget before
         // RestoreRenderTarget overwrites them, so the temporary target becomes the one saved.
         this._savedViewport = Convert(_device.Viewport);
         this._device.SetRenderTarget(0, texture.Surface);
         // The viewport covers the texture's pixel region, which can differ from the allocated
         // texture size set by the caps.
         this._device.Viewport = new SlimDX.Direct3D9.Viewport(0, 0, texture.PixelRegion.Width, texture.PixelRegion.Height);
      }

      public void RestoreRenderTarget()
      {
         // Does nothing before any SetRenderTarget call. The saved values are not cleared, so
         // calling it again restores the same target.
         if (_savedRenderTarget != null)
         {
            this._device.SetRenderTarget(0, _savedRenderTarget);
            this._device.Viewport = Convert(_savedViewport);
         }
      }

      protected T GetEffect<T, U>(U technique) where T : EffectBase, new() where U : IConvertible
      {
         // The technique enum becomes an int key together with the effect type. The first request
         // creates the effect, loads it with those flags and selects the RenderUber technique;
         // later requests with the same pair get that cached instance.
         int flags     = System.Convert.ToInt32(technique);
         var token     = new EffectToken(flags, typeof(T));

         if (!_effectList.ContainsKey(token))
         {
            var effect = new T();
            effect.LoadContent(this, flags, typeof(U));
            effect.SetTechnique("RenderUber");
            _effectList.Add(token, effect);
         }

         return (T)_effectList[token];
      }

      public IEffect2D GetEffect2D(EffectTechnique2D technique)
      {
         return GetEffect<Effect2D, EffectTechnique2D>(technique);
      }

      public IEffectMath2D GetEffectMath2D(EffectTechniqueMath2D technique)
      {
         return GetEffect<EffectMath2D, EffectTechniqueMath2D>(technique);
      }

      public IEffectMath3D GetEffectMath3D(EffectTechniqueMath3D technique)
      {
         return GetEffect<EffectMath3D, EffectTechniqueMath3D>(technique);
      }

      public IEffectSimple GetEffectSimple()
      {
         // Effects without techniques all use EffectTechniqueNone.None and are told apart only by
         // effect type.
         return GetEffect<EffectSimple, EffectTechniqueNone>(EffectTechniqueNone.None);
      }

      public IEffectDots GetEffectDots()
      {
         return GetEffect<EffectDots, EffectTechniqueNone>(EffectTechniqueNone.None);
      }

      public IEffect3D GetEffect3D(EffectTechnique3D technique)
      {
         return GetEffect<Effect3D, EffectTechnique3D>(technique);
      }

      public IEffectText GetEffectText(EffectTechniqueText technique)
      {
         return GetEffect<EffectText, EffectTechniqueText>(technique);
      }

      // Note that this property can not be inside the GraphicsResource section
      // because it needs to be visible within the GraphicsProvider constructor, well before
      // any derived graphics resources can try to access it
      internal static Direct3D Direct3D
      {
         get
         {
            if (_direct3D == null)
            {
               _direct3D = new Direct3D();
            }

            return _direct3D as Direct3D;
         }
      }

      /// <summary>
      /// Asks Win32 for the adapter's monitor rectangle, then returns the first Windows Forms
      /// screen whose bounds, shrunk by one pixel on each side, lie inside it. For example, a
      /// 1920×1080 screen at the origin is tested as 1918×1078 at (1,1). Returns null if
      /// GetMonitorInfo fails or no screen matches.
      /// </summary>
      public static System.Windows.Forms.Screen ScreenFromAdapterInformation(AdapterInformation adapterInfo)
      {
         System.Windows.Forms.Screen screen = null;
         var info = new Meltavex.PACS.Graphics.Win32.MONITORINFO();
         // GetMonitorInfo requires cbSize to hold the structure length before the call.
         info.cbSize = Meltavex.PACS.Graphics.Win32.MONITORINFO.Length;
         if (Meltavex.PACS.Graphics.Win32.NativeMethods.GetMonitorInfo(adapterInfo.Monitor, ref info))
         {
            var boundsRect = info.rcMonitor.ToRectangle();
            foreach(var thisScreen in System.Windows.Forms.Screen.AllScreens)
            {
               var r = thisScreen.Bounds;
               r.Inflate(-1, -1);
               if (boundsRect.Contains(r)) 
               {
                  screen = thisScreen;
                  break;
               }
            }
         }
         return screen;
      }
   }
}
