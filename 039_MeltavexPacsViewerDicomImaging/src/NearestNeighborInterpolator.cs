using System;
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// A simple interpolator class that simply returns the pixel value closest
    /// (in distance terms) from the input image.
    /// </summary>
    internal class NearestNeighborInterpolator : Interpolator
    {
        /// <summary>
        /// Source column for each output column, rebuilt by SetMaps on every call.
        /// </summary>
        private int[] xMap;
        /// <summary>
        /// Source row for each output row.
        /// </summary>
        private int[] yMap;
    
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        internal NearestNeighborInterpolator()
        {
        }

        /// <summary>
        /// Perform the interpolation for an 8-bit image that is being subsampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SubSample8(byte[]image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
            Work8(image, imageSize, srcRect, newImageSize, newImage);
        }

        /// <summary>
        /// Perform the interpolation for an 8-bit image that is being supersampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SuperSample8(byte[] image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
            Work8(image, imageSize, srcRect, newImageSize, newImage);
        }

        /// <summary>
        /// Perform the interpolation for a 16-bit image that is being subsampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SubSample16(byte[]image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
            Work16(image, imageSize, srcRect, newImageSize, newImage);
        }
        
        /// <summary>
        /// Perform the interpolation for a 16 bit image that is being supersampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SuperSample16(byte[] image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
            Work16(image, imageSize, srcRect, newImageSize, newImage);
        }
        
        /// <summary>
        /// Perform the interpolation for an 24-bit image that is being subsampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SubSample24(byte[]image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
            Work24(image, imageSize, srcRect, newImageSize, newImage);
        }
        
        /// <summary>
        /// Perform the interpolation for an 24-bit image that is being supersampled.
        /// </summary>
        /// <param name="image">The image buffer containing the pixels.</param>
        /// <param name="imageSize">The dimensions of the image buffer.</param>
        /// <param name="srcRect">The area in the <paramref name="image"/> that is to be scaled.</param>
        /// <param name="newImageSize">The dimensions of the image that is to be created from scaling the <paramref name="image"/>.</param>
        /// <param name="newImage">The pointer to the unmanaged memory block where the scaled image is to be placed.</param>
        protected override void SuperSample24(byte[] image,Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage, bool signed)
        {
            Work24(image, imageSize, srcRect, newImageSize, newImage);
        }
        
        /// <summary>
        /// Function that loops through the entire destination area (i.e. the new image) and copies the
        /// appropriate pixels from the source (i.e. the current image) calculating which pixel to be
        /// stored based upon the specified rectangle in the source that is desired to be put into the
        /// specified rectangle in the destination.  Assumes that the pixels are in 8-bit monochrome format
        /// and that the destination is the same size as the source.
        /// </summary>
        /// <param name="image">The source image bitmap.</param>
        /// <param name="imageSize">The size of the source image.</param>
        /// <param name="srcRect">The area that is to be copied from the source image.</param>
        /// <param name="newImageSize">The size of the destination image.</param>
        /// <param name="newImage">The pointer to the pixels that are in the destination image.</param>
        unsafe private void Work8(byte[] image, Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage)
        {
            // The destination is written row by row with no padding, so newImage must hold
            // Width*Height bytes.
            int i, j;
            SetMaps(srcRect,newImageSize);

            byte* pNew = (byte*) newImage;
            byte* pNewPtr = pNew;

            for (i=0; i<newImageSize.Height; i++)
            {
                int y = yMap[i];
                for (j=0; j<newImageSize.Width; j++)
                    *pNewPtr++ = image[y*imageSize.Width+xMap[j]];
            }
        }

        /// <summary>
        /// Function that loops through the entire destination area (i.e. the new image) and copies the
        /// appropriate pixels from the source (i.e. the current image) calculating which pixel to be
        /// stored based upon the specified rectangle in the source that is desired to be put into the
        /// specified rectangle in the destination.  Assumes that the pixels are in 16-bit monochrome format
        /// and that the destination is the same size as the source.
        /// </summary>
        /// <param name="image">The source image bitmap.</param>
        /// <param name="imageSize">The size of the source image.</param>
        /// <param name="srcRect">The area that is to be copied from the source image.</param>
        /// <param name="newImageSize">The size of the destination image.</param>
        /// <param name="newImage">The pointer to the pixels that are in the destination image.</param>
        unsafe private void Work16(byte[] image, Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage)
        {
            int i, j;
            SetMaps(srcRect,newImageSize);

            // Pinned so the byte array can be read as 16-bit pixels; the source length must be
            // 2*Width*Height bytes.
            fixed (byte* pSrc = image) {
                ushort* pSrcPtr = (ushort*) pSrc;
                ushort* pNew = (ushort*) newImage;
                ushort* pNewPtr = pNew;

                for (i=0; i<newImageSize.Height; i++)
                {
                    int y = yMap[i];
                    for (j=0; j<newImageSize.Width; j++)
                        *pNewPtr++ = pSrcPtr[y*imageSize.Width+xMap[j]];
                }
            }
        }

        /// <summary>
        /// Function that loops through the entire destination area (i.e. the new image) and copies the
        /// appropriate pixels from the source (i.e. the current image) calculating which pixel to be
        /// stored based upon the specified rectangle in the source that is desired to be put into the
        /// specified rectangle in the destination.  Assumes that the pixels are in 24-bit color format
        /// and that the destination is the same size as the source.
        /// </summary>
        /// <param name="image">The source image bitmap.</param>
        /// <param name="imageSize">The size of the source image.</param>
        /// <param name="srcRect">The area that is to be copied from the source image.</param>
        /// <param name="newImageSize">The size of the destination image.</param>
        /// <param name="newImage">The pointer to the pixels that are in the destination image.</param>
        unsafe private void Work24(byte[] image, Size imageSize,Rectangle srcRect,Size newImageSize, IntPtr newImage)
        {
            int i, j;
            SetMaps(srcRect,newImageSize);
            byte* pNew = (byte*) newImage;
            byte* pNewPtr = pNew;

            for (i=0; i<newImageSize.Height; i++)
            {
                int y = yMap[i];
                for (j=0; j<newImageSize.Width; j++)
                {
                    // Each pixel is 3 bytes, so the column offset and the row stride are both
                    // multiplied by 3.
                    int index = xMap[j]*3;

                    *pNewPtr++ = image[y*imageSize.Width*3+index];
                    *pNewPtr++ = image[y*imageSize.Width*3+index+1];
                    *pNewPtr++ = image[y*imageSize.Width*3+index+2];
                }
            }
        }

        private void SetMaps(Rectangle srcRect, Size newImageSize)
        {
            int i;
            // Using Width-1 keeps the highest index below srcRect.Right. For Width=100 and a new
            // width of 200, scale is 0.495 and the last index is X+98.
            float scale = (float)(srcRect.Width-1)/newImageSize.Width;

            xMap = new int[newImageSize.Width];
            for (i=0; i<newImageSize.Width; i++)
                xMap[i] = (int) (i*scale)+srcRect.X;

            scale = (float)(srcRect.Height-1)/newImageSize.Height;
            yMap = new int[newImageSize.Height];
            for (i=0; i<newImageSize.Height; i++)
                yMap[i] = (int) (i*scale)+srcRect.Y;
        }
    }
}
