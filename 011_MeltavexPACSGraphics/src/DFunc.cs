/*
 * Lists eight values, DCT1f through DCT4n, numbered 0 to 7.
 */
namespace Meltavex.PACS.Graphics
{
    public enum DFunc
    {
        DCT1f = 0,
        DCT2f = 1,
        DCT3f = 2,
        DCT4f = 3,
        DCT1n = 4,
        DCT2n = 5,
        DCT3n = 6,
        DCT4n = 7,
    }
}
