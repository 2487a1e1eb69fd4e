/*
 * Carries image bytes with a separate byte count, source and data rectangles, an image size and an
 * interpolation flag.
 */
namespace Meltavex.Libraries.Dicom {
   using System.Drawing;

   public class DisplayImage {

      public int ImageDataSize;

      public byte[] ImageData;

      public System.Drawing.Rectangle SourceRect;

      public System.Drawing.Rectangle DataRect;

      public System.Drawing.Size ImageSize;

      public bool InterpolationChanged;


   }
}
