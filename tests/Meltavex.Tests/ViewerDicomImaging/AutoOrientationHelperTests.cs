/*
 * Checks the steps AutoOrientationHelper returns to make an image show given patient directions at
 * its right and bottom edges. It uses an axial orientation built in memory. Giving opposite
 * directions for the two edges is expected to throw ArgumentException.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Pacs.ViewerDicomImaging;
using Xunit;
using Step = Meltavex.Pacs.ViewerDicomImaging.AutoOrientationHelper.OrientationStep;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.ViewerDicomImaging
{
    public class AutoOrientationHelperTests
    {
        // An axial image: rows run to the patient's left, columns to posterior.
        private static DicomFile AxialImage()
        {
            var file = new DicomFile();
            var element = new Element(Tags.ImageOrientationPatient, VR.DS);
            // Only element is kept, so the test relies on the initializer's setters writing the
            // six direction cosines into it.
            new ImageOrientationPatientIOD(element) { RowX = 1, RowY = 0, RowZ = 0, ColumnX = 0, ColumnY = 1, ColumnZ = 0 };
            file.DataSet.Add(element);
            return file;
        }

        [Fact]
        public void MirroredTargetNeedsOnlyAFlip()
        {
            var steps = AutoOrientationHelper.Instance.GetOrientationSteps(AxialImage(), 'R', 'P').ToArray();

            Assert.Equal(new[] { Step.FlipAroundVerticalAxis }, steps);
        }

        [Fact]
        public void QuarterTurnTargetRotatesLeftOnce()
        {
            // Rotating left moves the bottom edge (posterior) to the right, and moves the left
            // edge (the patient's right) to the bottom.
            var steps = AutoOrientationHelper.Instance.GetOrientationSteps(AxialImage(), 'P', 'R').ToArray();

            Assert.Equal(new[] { Step.RotateLeft }, steps);
        }

        [Fact]
        public void OppositeRightAndBottomAreRefused()
        {
            Assert.Throws<ArgumentException>(() => AutoOrientationHelper.Instance.GetOrientationSteps(AxialImage(), 'L', 'R'));
        }
    }
}
