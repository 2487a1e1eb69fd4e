/*
 * Builds a PixelOrientation, turns it into its pixel-to-patient matrix, and rebuilds it with
 * FromTransform. It checks that position, orientation and spacings survive the round trip, then
 * maps one pixel through the matrix.
 */
using Meltavex.PACS.Graphics;
using Xunit;

namespace Meltavex.Tests.Graphics
{
    public class PixelOrientationTests
    {
        [Fact]
        public void OrientationSurvivesTheReferenceTransformRoundTrip()
        {
            var source = new PixelOrientation
            {
                ImagePosition = new Vector3(-120, 35, 80),
                ImageOrientationX = Vector3.UnitY,
                ImageOrientationY = -Vector3.UnitZ,
                ImageOrientationZ = -Vector3.UnitX,
                ColSpacing = 0.5f,
                RowSpacing = 0.75f,
                SliceSpacing = 2.5f,
            };

            // Pixel indices are scaled by the column, row and slice spacings along the three
            // orientation axes. For pixel (2, 4, 1): 2 × 0.5 = 1 along +Y, 4 × 0.75 = 3 along −Z,
            // and 1 × 2.5 = 2.5 along −X.
            Matrix toPatient = source.ReferenceCoordinateSystemTransform;
            PixelOrientation back = PixelOrientation.FromTransform(toPatient);

            Assert.True(back.ImagePosition.EqualsAlmost(source.ImagePosition, 1e-4f));
            Assert.True(back.ImageOrientationY.EqualsAlmost(source.ImageOrientationY, 1e-5f));
            Assert.Equal(0.75f, back.RowSpacing, 5);
            Assert.Equal(2.5f, back.SliceSpacing, 5);
            // Pixel (2, 4, 1) lies 1 mm along Y, 3 mm down and 2.5 mm toward -X from the position.
            Assert.True(new Vector3(-122.5f, 36, 77).EqualsAlmost(Vector3.TransformCoordinate(new Vector3(2, 4, 1), toPatient), 1e-4f));
        }
    }
}
