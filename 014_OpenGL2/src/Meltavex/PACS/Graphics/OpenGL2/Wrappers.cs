/*
 * Typed copies of Win32 and OpenGL constants, so callers pass named values and cast them to int or
 * uint at the native call. TextureBase.GetPixelFormat combines the texture enums into format, data
 * type and internal format triples, which are used for uploading and reading back images.
 */
using System;

namespace Meltavex.PACS.Graphics.OpenGL2
{
    /// <summary>
    /// Marked [Flags]: each member is a single bit, so options combine with bitwise OR, and NONE
    /// means no option.
    /// </summary>
    [Flags]
    internal enum LoadLibraryFlags : uint
    {
        NONE                                  = 0,
        DONT_RESOLVE_DLL_REFERENCES           = 0x00000001,
        LOAD_LIBRARY_AS_DATAFILE              = 0x00000002,
        LOAD_WITH_ALTERED_SEARCH_PATH         = 0x00000008,
        LOAD_IGNORE_CODE_AUTHZ_LEVEL          = 0x00000010,
        LOAD_LIBRARY_AS_IMAGE_RESOURCE        = 0x00000020,
        LOAD_LIBRARY_AS_DATAFILE_EXCLUSIVE    = 0x00000040,
    }

    /// <summary>
    /// Describes how pixel components are laid out in client memory; this is the format argument of
    /// glTexImage3D and glGetTexImage. BGR and BGRA reverse the color order of RGB and RGBA.
    /// </summary>
    internal enum TextureFormat
    {
        GL_COLOR_INDEX                        = 0x1900,
        GL_RED                                = 0x1903,
        GL_GREEN                              = 0x1904,
        GL_BLUE                               = 0x1905,
        GL_ALPHA                              = 0x1906,
        GL_RGB                                = 0x1907,
        GL_BGR                                = 0x80E0,
        GL_RGBA                               = 0x1908,
        GL_BGRA                               = 0x80E1,
        GL_LUMINANCE                          = 0x1909,
        GL_LUMINANCE_ALPHA                    = 0x190A,
    }

    /// <summary>
    /// The storage format GL keeps on the GPU, which is the internalformat argument of
    /// glTexImage3D. Sized entries such as GL_LUMINANCE16 fix the number of bits per component.
    /// </summary>
    internal enum TextureInternalFormat
    {
        /// <summary>
        /// Unsized entries such as GL_ALPHA, GL_LUMINANCE, GL_RGB and GL_RGBA reuse the
        /// TextureFormat token values, because GL uses one token for both roles and leaves the bit
        /// depth to the driver.
        /// </summary>
        GL_ALPHA                              = 0x1906,
        GL_ALPHA4                             = 0x803B,
        GL_ALPHA8                             = 0x803C,
        GL_ALPHA12                            = 0x803D,
        GL_ALPHA16                            = 0x803E,
        GL_COMPRESSED_ALPHA                   = 0x84E9,
        GL_COMPRESSED_LUMINANCE               = 0x84EA,
        GL_COMPRESSED_LUMINANCE_ALPHA         = 0x84EB,
        GL_COMPRESSED_INTENSITY               = 0x84EC,
        GL_COMPRESSED_RGB                     = 0x84ED,
        GL_COMPRESSED_RGBA                    = 0x84EE,
        GL_DEPTH_COMPONENT                    = 0x1902,
        GL_DEPTH_COMPONENT16                  = 0x81A5,
        GL_DEPTH_COMPONENT24                  = 0x81A6,
        GL_DEPTH_COMPONENT32                  = 0x81A7,
        GL_LUMINANCE                          = 0x1909,
        GL_LUMINANCE4                         = 0x803F,
        GL_LUMINANCE8                         = 0x8040,
        GL_LUMINANCE12                        = 0x8041,
        GL_LUMINANCE16                        = 0x8042,
        GL_LUMINANCE_ALPHA                    = 0x190A,
        GL_LUMINANCE4_ALPHA4                  = 0x8043,
        GL_LUMINANCE6_ALPHA2                  = 0x8044,
        GL_LUMINANCE8_ALPHA8                  = 0x8045,
        GL_LUMINANCE12_ALPHA4                 = 0x8046,
        GL_LUMINANCE12_ALPHA12                = 0x8047,
        GL_LUMINANCE16_ALPHA16                = 0x8048,
        GL_INTENSITY                          = 0x8049,
        GL_INTENSITY4                         = 0x804A,
        GL_INTENSITY8                         = 0x804B,
        GL_INTENSITY12                        = 0x804C,
        GL_INTENSITY16                        = 0x804D,
        GL_R3_G3_B2                           = 0x2A10,
        GL_RGB                                = 0x1907,
        GL_RGB4                               = 0x804F,
        GL_RGB5                               = 0x8050,
        GL_RGB8                               = 0x8051,
        GL_RGB10                              = 0x8052,
        GL_RGB12                              = 0x8053,
        GL_RGB16                              = 0x8054,
        GL_RGBA                               = 0x1908,
        GL_RGBA2                              = 0x8055,
        GL_RGBA4                              = 0x8056,
        GL_RGB5_A1                            = 0x8057,
        GL_RGBA8                              = 0x8058,
        GL_RGB10_A2                           = 0x8059,
        GL_RGBA12                             = 0x805A,
        GL_RGBA16                             = 0x805B,
        /// <summary>
        /// The S-prefixed entries store sRGB-encoded colors, which GL converts to linear values
        /// when sampling.
        /// </summary>
        GL_SLUMINANCE                         = 0x8C46,
        GL_SLUMINANCE8                        = 0x8C47,
        GL_SLUMINANCE_ALPHA                   = 0x8C44,
        GL_SLUMINANCE8_ALPHA8                 = 0x8C45,
        GL_SRGB                               = 0x8C40,
        GL_SRGB8                              = 0x8C41,
        GL_SRGB_ALPHA                         = 0x8C42,
        GL_SRGB8_ALPHA8                       = 0x8C43,
        /// <summary>
        /// Floating-point formats from the ARB float-texture extension, with 16-bit half floats or
        /// 32-bit floats per RGBA component.
        /// </summary>
        GL_RGBA16F_ARB                        = 0x881A,
        GL_RGBA32F_ARB                        = 0x8814,
    }

    /// <summary>
    /// The data type of each component, or of a packed pixel, in client memory; this is the type
    /// argument of glTexImage3D and glGetTexImage.
    /// </summary>
    internal enum TextureType
    {
        GL_UNSIGNED_BYTE                      = 0x1401,
        GL_BYTE                               = 0x1400,
        GL_BITMAP                             = 0x1A00,
        GL_UNSIGNED_SHORT                     = 0x1403,
        GL_SHORT                              = 0x1402,
        GL_UNSIGNED_INT                       = 0x1405,
        GL_INT                                = 0x1404,
        GL_FLOAT                              = 0x1406,
        /// <summary>
        /// Packed types hold a whole pixel in one byte, short or int, and the digits give the bits
        /// per component. The REV variants put the first component in the lowest bits.
        /// </summary>
        GL_UNSIGNED_BYTE_3_3_2                = 0x8032,
        GL_UNSIGNED_BYTE_2_3_3_REV            = 0x8362,
        GL_UNSIGNED_SHORT_5_6_5               = 0x8363,
        GL_UNSIGNED_SHORT_5_6_5_REV           = 0x8364,
        GL_UNSIGNED_SHORT_4_4_4_4             = 0x8033,
        GL_UNSIGNED_SHORT_4_4_4_4_REV         = 0x8365,
        GL_UNSIGNED_SHORT_5_5_5_1             = 0x8034,
        GL_UNSIGNED_SHORT_1_5_5_5_REV         = 0x8366,
        GL_UNSIGNED_INT_8_8_8_8               = 0x8035,
        GL_UNSIGNED_INT_8_8_8_8_REV           = 0x8367,
        GL_UNSIGNED_INT_10_10_10_2            = 0x8036,
        GL_UNSIGNED_INT_2_10_10_10_REV        = 0x8368,
        /// <summary>
        /// Holds 16-bit floats per component; GetPixelFormat pairs it with GL_RGBA16F_ARB for
        /// ABGR16F, giving 8 bytes per pixel.
        /// </summary>
        GL_HALF_FLOAT                         = 0x140B,
    }
}
