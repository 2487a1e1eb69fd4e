/*
 * Resizes a group of tiled image-box controls when one of them is dragged by an edge or corner,
 * moving the shared boundary line while keeping every control on it at least a minimum size.
 * ResizeControl clips the requested rectangle to the client area and, for each side the sizing
 * edge includes that is not on the client border, calls ResizeAdjacentControls. That collects
 * every control touching the same boundary line through a breadth-first walk, works out one
 * clamped amount for the whole group, and applies it so controls on one side of the line grow
 * while those on the other side shrink by the same amount. Edges count as touching within a
 * tolerance of 5 pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Helpers
{
    public class ImageBoxControlSizingHelper
    {
        /// <summary>
        /// Pairs a control with which of its own edges lies on the boundary being moved; the
        /// primary control is tagged with the dragged edge, and neighbours across the line are
        /// tagged with the opposite edge.
        /// </summary>
        protected struct AdjacentControlInformation
        {
            public Control Control;

            public SizingEdge AdjacencyEdge;
        }

        /// <summary>
        /// Pixel tolerance for treating two edges as coincident, so gaps or overlaps of up to 5
        /// pixels between neighbouring boxes still count as touching.
        /// </summary>
        private static readonly uint ControlProximityMarginOfError = 5;

        public void ResizeControl(Control ibc, IList<Control> imageBoxes, Rectangle desiredRect, SizingEdge edge, Rectangle clientRectangle, uint minimumChildHeight, uint minimumChildWidth)
        {
            // A request lying wholly outside the client area is ignored; otherwise it is clipped
            // to that area, so no boundary can be dragged past the container.
            if (!desiredRect.IntersectsWith(clientRectangle))
            {
                return;
            }

            desiredRect.Intersect(clientRectangle);

            // Cannot resize first ImageBox on west, north, or corners
            if (edge == SizingEdge.Left || edge == SizingEdge.TopLeft || edge == SizingEdge.BottomLeft)
            {
                // A side already on the client border has no neighbour to trade space with, so it
                // is skipped; a corner drag handles each of its two sides in turn with the same
                // desired rectangle.
                if (!EdgeIsAdjacentToClientEdge(ibc, SizingEdge.Left, clientRectangle))
                {
                    ResizeAdjacentControls(imageBoxes, ibc, SizingEdge.Left, desiredRect, minimumChildHeight, minimumChildWidth);
                }
            }

            if (edge == SizingEdge.Top || edge == SizingEdge.TopLeft || edge == SizingEdge.TopRight)
            {
                if (!EdgeIsAdjacentToClientEdge(ibc, SizingEdge.Top, clientRectangle))
                {
                    ResizeAdjacentControls(imageBoxes, ibc, SizingEdge.Top, desiredRect, minimumChildHeight, minimumChildWidth);
                }
            }

            // Cannot resize last ImageBox on east, south, or corners
            if (edge == SizingEdge.Right || edge == SizingEdge.TopRight || edge == SizingEdge.BottomRight)
            {
                if (!EdgeIsAdjacentToClientEdge(ibc, SizingEdge.Right, clientRectangle))
                {
                    ResizeAdjacentControls(imageBoxes, ibc, SizingEdge.Right, desiredRect, minimumChildHeight, minimumChildWidth);
                }
            }

            if (edge == SizingEdge.Bottom || edge == SizingEdge.BottomLeft || edge == SizingEdge.BottomRight)
            {
                if (!EdgeIsAdjacentToClientEdge(ibc, SizingEdge.Bottom, clientRectangle))
                {
                    ResizeAdjacentControls(imageBoxes, ibc, SizingEdge.Bottom, desiredRect, minimumChildHeight, minimumChildWidth);
                }
            }
        }

        /// <summary>
        /// Compares one side of the control with the same side of the client rectangle within the
        /// tolerance; a corner edge matches no case and returns false.
        /// </summary>
        private bool EdgeIsAdjacentToClientEdge(Control ibc, SizingEdge edge, Rectangle clientRectangle)
        {
            switch (edge)
            {
                case SizingEdge.Top:
                    return this.ValuesEqualOrWithinTolerance(ibc.Top, clientRectangle.Top);
                case SizingEdge.Bottom:
                    return this.ValuesEqualOrWithinTolerance(ibc.Bottom, clientRectangle.Bottom);
                case SizingEdge.Left:
                    return this.ValuesEqualOrWithinTolerance(ibc.Left, clientRectangle.Left);
                case SizingEdge.Right:
                    return this.ValuesEqualOrWithinTolerance(ibc.Right, clientRectangle.Right);
            }

            return false;
        }

        /// <summary>
        /// Controls tagged with the dragged edge, including the primary, receive +amount and those
        /// across the line receive -amount; ResizeBounds turns both into movement of the same
        /// shared line.
        /// </summary>
        private void ResizeAdjacentControls(IList<Control> imageBoxes, Control primaryControl, SizingEdge edge, Rectangle desiredRect, uint minimumChildHeight, uint minimumChildWidth)
        {
            var adjacentControls = FindAllAdjacentControls(imageBoxes, primaryControl, edge);

            var amount = this.DetermineAmountToSize(primaryControl, edge, desiredRect, minimumChildHeight, minimumChildWidth, adjacentControls);

            // Zero means either no size change was asked for or a control on the line is already
            // at its minimum, so nothing is moved.
            if (amount == 0)
            {
                return;
            }

            foreach (var adjacentControl in adjacentControls)
            {
                if (adjacentControl.AdjacencyEdge == edge)
                {
                    ResizeBounds(adjacentControl, amount);
                }
                else
                {
                    ResizeBounds(adjacentControl, -amount);
                }
            }
        }

        /// <summary>
        /// Takes the desired minus the current size of the primary along the dragged axis, then
        /// checks every control on the line against the minimum; any that would drop below it caps
        /// the amount at its size above the minimum, with the drag's sign restored. E.g. Right
        /// edge: primary width 200, desired 260, amount 60; a right neighbour 100 wide with minimum
        /// 50 would end at 40, so amount becomes (100 - 50) * 1 = 50, the primary grows to 250 and
        /// the neighbour shrinks to 50.
        /// </summary>
        protected int DetermineAmountToSize(Control primaryControl, SizingEdge edge, Rectangle desiredRect, uint minimumChildHeight, uint minimumChildWidth, List<AdjacentControlInformation> adjacentControls)
        {
            int amount = 0;

            int sizeDirection;
            switch (edge)
            {
                case SizingEdge.Bottom:
                case SizingEdge.Top:
                    amount = desiredRect.Height - primaryControl.Bounds.Height;
                    if (amount == 0)
                    {
                        return 0;
                    }

                    // The sign is taken once here so that a capped amount, which is built from a
                    // control's spare size, can be given back the drag direction.
                    sizeDirection = (amount < 0) ? -1 : 1;

                    foreach (var adjacentControl in adjacentControls)
                    {
                        if (adjacentControl.AdjacencyEdge == edge)
                        {
                            // Controls on the dragged side change by +amount and are checked here;
                            // controls across the line change by -amount and are checked in the
                            // else branch.
                            if (adjacentControl.Control.Bounds.Height + amount < (int)minimumChildHeight)
                            {
                                amount = adjacentControl.Control.Bounds.Height - (int)minimumChildHeight;
                                amount *= sizeDirection;
                            }
                        }
                        else
                        {
                            if (adjacentControl.Control.Bounds.Height - amount < (int)minimumChildHeight)
                            {
                                amount = adjacentControl.Control.Bounds.Height - (int)minimumChildHeight;
                                amount *= sizeDirection;
                            }
                        }
                    }

                    break;

                case SizingEdge.Left:
                case SizingEdge.Right:
                    // Same capping as the vertical case, applied to widths for Left and Right
                    // drags.
                    amount = desiredRect.Width - primaryControl.Bounds.Width;
                    if (amount == 0)
                    {
                        return 0;
                    }

                    sizeDirection = (amount < 0) ? -1 : 1;

                    foreach (var adjacentControl in adjacentControls)
                    {
                        if (adjacentControl.AdjacencyEdge == edge)
                        {
                            if (adjacentControl.Control.Bounds.Width + amount < (int)minimumChildWidth)
                            {
                                amount = adjacentControl.Control.Bounds.Width - (int)minimumChildWidth;
                                amount *= sizeDirection;
                            }
                        }
                        else
                        {
                            if (adjacentControl.Control.Bounds.Width - amount < (int)minimumChildWidth)
                            {
                                amount = adjacentControl.Control.Bounds.Width - (int)minimumChildWidth;
                                amount *= sizeDirection;
                            }
                        }
                    }

                    break;
            }

            return amount;
        }

        /// <summary>
        /// Top and Left tags move the origin by -amount and grow the size by amount, so the
        /// control's far side stays fixed; Bottom and Right tags change only the size. E.g. a
        /// Left-tagged neighbour at X 200, width 100, given -50, ends at X 250, width 50, with its
        /// right side still at 300.
        /// </summary>
        private void ResizeBounds(AdjacentControlInformation adjacentControl, int amount)
        {
            var bounds = adjacentControl.Control.Bounds;
            switch (adjacentControl.AdjacencyEdge)
            {
                case SizingEdge.Top:
                    bounds.Y -= amount;
                    bounds.Height += amount;
                    break;
                case SizingEdge.Bottom:
                    bounds.Height += amount;
                    break;
                case SizingEdge.Left:
                    bounds.X -= amount;
                    bounds.Width += amount;
                    break;
                case SizingEdge.Right:
                    bounds.Width += amount;
                    break;
                default:
                    break;
            }

            // Bounds returns a Rectangle value, so the edited copy has to be assigned back for the
            // control to move.
            adjacentControl.Control.Bounds = bounds;
        }

        /// <summary>
        /// Works through a queue starting with the primary: for each control taken out, every box
        /// not yet listed whose facing side lies within tolerance of the tested side, and which
        /// overlaps it along the other axis, is added with the opposite edge and queued in turn.
        /// Because the tags alternate, the walk covers both sides of one line; e.g. from a primary
        /// tagged Right it finds Left-tagged boxes across the line, then Right-tagged boxes that
        /// share that line beside the primary.
        /// </summary>
        protected List<AdjacentControlInformation> FindAllAdjacentControls(IList<Control> imageBoxes, Control primaryControl, SizingEdge edge)
        {
            var primaryControlInformation = new AdjacentControlInformation {Control = primaryControl, AdjacencyEdge = edge};
            var controlsToCheck = new List<AdjacentControlInformation> { primaryControlInformation };
            var adjacentControlList = new List<AdjacentControlInformation> { primaryControlInformation };
            while (controlsToCheck.Any())
            {
                var controlInfoBeingTested = controlsToCheck.First();
                // Boxes already listed, including the primary, are filtered out as the enumeration
                // runs, so each control is added at most once and the queue eventually empties.
                var testImageBoxes = imageBoxes.Where(imageBox => adjacentControlList.All(adjacentControlInfo => adjacentControlInfo.Control != imageBox));

                foreach (var imageBox in testImageBoxes)
                {
                    var valuesAreEqual = false;
                    SizingEdge? adjacentFoundEdge = null;
                    switch (controlInfoBeingTested.AdjacencyEdge)
                    {
                        case SizingEdge.Top:
                            valuesAreEqual = ValuesEqualOrWithinTolerance(imageBox.Bottom, controlInfoBeingTested.Control.Top)
                                             && DoPerpendicularEdgesOverlap(imageBox.Left, imageBox.Right, controlInfoBeingTested.Control.Left, controlInfoBeingTested.Control.Right);
                            adjacentFoundEdge = SizingEdge.Bottom;
                            break;
                        case SizingEdge.Bottom:
                            valuesAreEqual = ValuesEqualOrWithinTolerance(imageBox.Top, controlInfoBeingTested.Control.Bottom)
                                             && DoPerpendicularEdgesOverlap(imageBox.Left, imageBox.Right, controlInfoBeingTested.Control.Left, controlInfoBeingTested.Control.Right);
                            adjacentFoundEdge = SizingEdge.Top;
                            break;
                        case SizingEdge.Right:
                            valuesAreEqual = ValuesEqualOrWithinTolerance(imageBox.Left, controlInfoBeingTested.Control.Right)
                                             && DoPerpendicularEdgesOverlap(imageBox.Top, imageBox.Bottom, controlInfoBeingTested.Control.Top, controlInfoBeingTested.Control.Bottom);
                            adjacentFoundEdge = SizingEdge.Left;
                            break;
                        case SizingEdge.Left:
                            valuesAreEqual = ValuesEqualOrWithinTolerance(imageBox.Right, controlInfoBeingTested.Control.Left)
                                             && DoPerpendicularEdgesOverlap(imageBox.Top, imageBox.Bottom, controlInfoBeingTested.Control.Top, controlInfoBeingTested.Control.Bottom);
                            adjacentFoundEdge = SizingEdge.Right;
                            break;
                    }

                    if (valuesAreEqual && adjacentFoundEdge.HasValue)
                    {
                        var adjacentInformation = new AdjacentControlInformation { Control = imageBox, AdjacencyEdge = adjacentFoundEdge.Value };
                        adjacentControlList.Add(adjacentInformation);
                        controlsToCheck.Add(adjacentInformation);
                    }
                }

                controlsToCheck.Remove(controlInfoBeingTested);
            }

            return adjacentControlList;
        }

        /// <summary>
        /// Both spans are treated as half-open, so boxes that only meet end to end do not overlap:
        /// spans 0-100 and 100-200 fail all four tests, while 0-100 and 50-150 pass the first.
        /// </summary>
        private bool DoPerpendicularEdgesOverlap(int control1LowerEdge, int control1HigherEdge, int control2LowerEdge, int control2HigherEdge)
        {
            if (control1LowerEdge <= control2LowerEdge && control2LowerEdge < control1HigherEdge)
            {
                return true;
            }

            if (control1LowerEdge < control2HigherEdge && control2HigherEdge <= control1HigherEdge)
            {
                return true;
            }

            if (control2LowerEdge <= control1LowerEdge && control1LowerEdge < control2HigherEdge)
            {
                return true;
            }

            if (control2LowerEdge < control1HigherEdge && control1HigherEdge <= control2HigherEdge)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Absolute difference within the margin; e.g. 103 and 100 match, 106 and 100 do not.
        /// </summary>
        private bool ValuesEqualOrWithinTolerance(int val1, int val2)
        {
            return Math.Abs(val1 - val2) <= ControlProximityMarginOfError;
        }
    }
}
