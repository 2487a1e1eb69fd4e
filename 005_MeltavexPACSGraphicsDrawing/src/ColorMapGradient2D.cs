/*
 * Builds two-dimensional gradients: several rows of 256 blue, green, red, alpha entries stored one
 * after another, with the row count in _height so Width still comes out as 256. Each property
 * returns a new instance.
 */
using System.Reflection;

namespace Meltavex.PACS.Graphics.Drawing {
    public class ColorMapGradient2D : ColorMapGradient {

        #region Predefined Gradients
        /// <summary>
        /// Three opaque rows: row 0 ramps blue, row 1 ramps gray, row 2 ramps red. The base class
        /// Sample reads only row 0.
        /// </summary>
        public static ColorMapGradient2D Flow2D
        {
            get
            {
                ColorMapGradient2D colormap = new ColorMapGradient2D();
                colormap._height = 3;
                byte[] cm_data = new byte[256 * 4 * colormap._height];

                for (int i = 0; i < 256; i++)
                {
                    cm_data[4 * i] = (byte)i;
                    cm_data[4 * i + 3] = 255;

                    cm_data[4 * (i + 256)] = (byte)i;
                    cm_data[4 * (i + 256) + 1] = (byte)i;
                    cm_data[4 * (i + 256) + 2] = (byte)i;
                    cm_data[4 * (i + 256) + 3] = 255;

                    cm_data[4 * (i + 512) + 2] = (byte)i;
                    cm_data[4 * (i + 512) + 3] = 255;
                }
                colormap._values = cm_data;
                colormap.Name = Strings.Flow2d;
                return colormap;
            }
        }

        /// <summary>
        /// Row i takes the hue and saturation of the fmri.lut4 resource sampled at i / 255; along
        /// the row the HSV value rises from 0 to 1 in 256 steps with alpha 1, giving a 256 by 256
        /// table.
        /// </summary>
        public static ColorMapGradient2D FMRI
        {
            get
            {
                ColorMapGradient2D colormap = new ColorMapGradient2D();
                ColorMapGradient temp = ColorMapGradient.FromResource("fmri", "Meltavex.PACS.Graphics.Drawing.Resources.fmri.lut4", Assembly.GetExecutingAssembly());
                colormap._height = 256;
                byte[] cm_data = new byte[256 * 4 * colormap._height];
                PixelStream ps = new PixelStream(new System.IO.MemoryStream(cm_data), 256, 256, PixelType.ARGB);

                for (int i = 0; i < colormap._height; i++)
                {
                    Vector4 basecolor = PixelValue.ToHSVA(temp.Sample((float)i / 255));
                    for (int j = 0; j < colormap._height; j++)
                    {
                        PixelValue pv = PixelValue.FromHSVA(new Vector4(basecolor.X, basecolor.Y, (float)j / 255, 1));
                        ps.SetPixelValue(pv, j, i);
                    }
                }
                colormap._values = cm_data;
                colormap.Name = Strings.Fmrii;
                return colormap;
            }
        }

        #endregion
    }
}
