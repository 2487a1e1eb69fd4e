/*
 * Per display set viewing state: the zoom quadrant rectangles already viewed, kept in a list the
 * constructor creates empty, plus the total number of quadrants.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.Pacs.MammographyStudyPresenter.Commands
{
    class StudySessionDisplaySetState
    {
        public StudySessionDisplaySetState()
        {
            ViewedZoomQuadrants = new List<Rectangle>();
        }

        public List<Rectangle> ViewedZoomQuadrants { get; private set; }

        public int TotalZoomQuadrants { get; set; }
    }
}
