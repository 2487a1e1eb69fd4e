/*
 * Carries one series through a run: fit inputs, time-sorted source images, and the result texture
 * with its write destination.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    class ToftsWorkItem
    {
        public float R10;
        public float r1;
        public float a1;
        public float a2;
        public float m1;
        public float m2;
        public float D;

        public List<Image3DModel> Images;
        public ITexture3D Texture;
        public IPixelDestination Result;
    }
}
