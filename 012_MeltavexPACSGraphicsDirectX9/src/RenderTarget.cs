/*
 * Owns a swap chain and the first back buffer taken from it at construction. On disposal it
 * releases the buffer before the chain.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
   class RenderTarget : ObjectBase
   {
      SwapChain   _swapChain;
      Surface     _backBuffer;

      internal SwapChain  SwapChain     { get { return _swapChain; } }
      internal Surface    BackBuffer    { get { return _backBuffer; } }
      /// <summary>
      /// Read from the back buffer, so it is valid only until disposal sets the buffer to null.
      /// </summary>
      internal SurfaceDescription Description { get { return _backBuffer.Description; } }

      internal RenderTarget(SwapChain swapChain)
      {
         _swapChain     = swapChain;
         _backBuffer    = swapChain.GetBackBuffer(0);
      }

      protected override void DisposeManaged()
      {
         if (_backBuffer != null)
         {
            _backBuffer.Dispose();
            _backBuffer = null;
         }

         if (_swapChain != null)
         {
            _swapChain.Dispose();
            _swapChain = null;
         }

         base.DisposeManaged();
      }
   }
}
