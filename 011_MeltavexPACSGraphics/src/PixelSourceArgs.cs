/*
 * Event argument that carries the IPixelSource for PixelDistributer's ready event; the constructor
 * sets it and the property exposes it read-only.
 */
using System;

namespace Meltavex.PACS.Graphics
{
    public class PixelSourceArgs : EventArgs
    {
        #region Private Fields 
        private IPixelSource _pixelSource;  // The pixel source
        #endregion

        #region Public Properties 
        public PixelSourceArgs(IPixelSource pixelSource)
        {
            _pixelSource = pixelSource;
        }

        public IPixelSource PixelSource
        {
            get
            {
                return _pixelSource;
            }
        }
        #endregion 
    }
}
