/*
 * Reads a mammography CAD structured report once, at construction, and then draws its markers and
 * a summary legend on each paint. The constructor walks the top-level content sequence. Image
 * library sections fill a map from generated content ids to referenced SOP instance UIDs, and CAD
 * sections build a tree of SRFinding objects whose geometries resolve their image through that
 * map. Draw asks each top-level finding whether it matches a displayed dataset UID, lets each
 * match draw itself scaled to the screen, and counts matches by finding type. It then finishes
 * with a legend centered along the bottom of the client area.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Instrumentation;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Resources;
using DCTag = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// This class renders mammo Computer Aided Detection and Diagnosis Structure Report IODs
    /// </summary>
    internal class MammoCADSRRenderer : IDatasetRenderer
    {
        /// <summary>
        /// Owned by the renderer after construction; Dispose releases it.
        /// </summary>
        private MammographyCADSRIOD _mammoCADSRiod;
        private Logging _log;
        /// <summary>
        /// Kinds of top-level content item that ParseContentSequence acts on; an item left
        /// Undefined is only logged.
        /// </summary>
        private enum SupportedDicomCodeTypes { Undefined, ImageLibrary, CADProcessingAndFindings };
        /// <summary>
        /// Shared signature of ProcessSingleImageFinding and ProcessCompositeFinding. The parsers
        /// pick the handler while scanning an item and call it once the item's nested content is
        /// known; true means the finding gained presentation content.
        /// </summary>
        delegate bool ProcessFindingDelegate(Element contentSequence, SRFinding finding);
        /// <summary>
        /// Maps the ids built in ProcessImageLibrary to referenced SOP instance UIDs.
        /// ParseReferencedImage resolves geometry references through it, so an image library must
        /// be parsed before the findings that point into it, or their geometries are dropped.
        /// </summary>
        private Dictionary<string, string> _referencedImageUIDs = new Dictionary<string, string>();
        /// <summary>
        /// Top-level findings built by ProcessCADFindings and iterated by Draw; nested findings
        /// hang off each entry's Findings list.
        /// </summary>
        private List<SRFinding> _cadSSRFindings = new List<SRFinding>();
        private LabelFontManager _labelFontManager;

        //A simple class to enumerate through the string data within an element sequence
        private class ElementValueEnumerable : IEnumerable
        {
            private Element _e;

            public ElementValueEnumerable(Element e)
            {
                _e = e;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _e.GetValueEnumerator();
            }
        }

        /// <summary>
        /// All parsing happens here, so a report that fails a check throws from the constructor
        /// instead of being drawn later.
        /// </summary>
        public MammoCADSRRenderer(MammographyCADSRIOD mammoCADSRiod, Logging log)
        {
            _log = log;
            _mammoCADSRiod = mammoCADSRiod;

            //Check title for invalid IOD
            if (!_mammoCADSRiod.SRDocumentContentModule.DocumentContentMacro.ContainerMacro.ContentTemplateSequence.TemplateIdentifier.Contains("4000"))
            {
                // Rejects any report whose content template identifier does not contain "4000",
                // before any parsing is done.
                throw new Exception(Strings.R_MammoCADSRRenderer0001);
            }

            // The root content sequence is parsed with id "1"; that id seeds the keys of every
            // image library found at the top level.
            Element root = ((SQIOD)_mammoCADSRiod.SRDocumentContentModule.DocumentRelationshipMacro.ContentSequence).BaseElement;
            ParseContentSequence(root, "1");

            // The font manager and legend bitmaps are created only after parsing succeeds.
            _labelFontManager = new LabelFontManager();
            _hidden = Bitmaps.GetBitmap("Hidden.png");
            _visible = Bitmaps.GetBitmap("Visible.png");

        }


        /// <summary>
        /// Disposes the report passed to the constructor, so callers must not use that report after
        /// disposing the renderer.
        /// </summary>
        public void Dispose()
        {
            if (_mammoCADSRiod != null)
            {
                _mammoCADSRiod.Dispose();
            }
        }

        /// <summary>
        /// Renders 
        /// </summary>
        public void Draw(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, List<string> datasetUIDs, int frame, FindingPartType partToDisplay)
        {
            int massCount, calcClusterCount;
            massCount = calcClusterCount = 0;

            // Marker size in device pixels for the current horizontal DPI: 0.1 inch at 96 DPI
            // gives 9.6, rounded to 10. This sizes the square and triangle markers.
            int pixelsToInchRatio = (int)Math.Round(_markerInchSize * g.DPI.X);

            // A finding that matches several displayed UIDs is drawn and counted once per matching
            // UID.
            foreach (string datasetUID in datasetUIDs)
            {
                foreach (SRFinding finding in _cadSSRFindings)
                {
                    // MatchingUIDs builds a new list on each call, and for a composite finding it
                    // walks the whole subtree.
                    if (finding.MatchingUIDs.Contains(datasetUID))
                    {
                        finding.Draw(g, destRect, imageRect, datasetUID, partToDisplay, pixelsToInchRatio);
                        // BreastDensity findings are tallied into the mass count and CalcCluster
                        // findings into the calcification count; other finding types are drawn but
                        // not counted.
                        if (finding.FindingType == FindingType.BreastDensity)
                            massCount++;
                        else if (finding.FindingType == FindingType.CalcCluster)
                            calcClusterCount++;
                    }
                }
            }

            //draw legend
            DrawLegend(g, clientRect, destRect, partToDisplay, massCount, calcClusterCount);
        }

        /// <summary>
        /// Draws a legend for the CadSR on the bottom of the image.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="clientRect"></param>
        /// <param name="destRect"></param>
        /// <param name="partToDisplay"></param>
        /// <param name="masses"></param>
        /// <param name="calcifications"></param>
        private void DrawLegend(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, FindingPartType partToDisplay, int masses, int calcifications)
        {
            // Outline symbols (a square beside the mass count, a triangle beside the calcification
            // count) appear only when the Mass flag is set in partToDisplay.
            bool drawOutline = ((partToDisplay & FindingPartType.Mass) == FindingPartType.Mass);
            float spacer = 10;
            string massString = string.Format(Strings.R_MammoCADSRRenderer0002, masses);
            string calcString = string.Format(Strings.R_MammoCADSRRenderer0003, calcifications);
            // Width-to-height ratio of the eye bitmap, used to size the icon to the text height.
            float ratio = _visible.Size.Width / _visible.Size.Height;

            Font font;
            // Cloned so the shrinking loop below can dispose and replace the font without touching
            // the manager's shared instance.
            font = (Font)_labelFontManager.FontCollection[ImageLabel.LabelFontSize.MEDIUM].Clone();

            //Come up with a total size for drawn legend
            //Calculate the width of the overlay image
            SizeF sizeMasses, sizeCalcs, imageSize;
            int outlineLength = 0;
            float totalSize = destRect.Width + 1;
            // lastSize holds the previous pass's width so the loop can detect that shrinking no
            // longer changes the measurement.
            float lastSize = totalSize;

            //If the total size is wider than the width of the image
            //on the screen, shrink the font
            do
            {
                // Each pass measures both labels with the current font; the icon is as tall as the
                // mass text and as wide as that height times the bitmap ratio.
                sizeMasses = g.MeasureString(massString, font);
                sizeCalcs = g.MeasureString(calcString, font);
                imageSize = new SizeF(sizeMasses.Height * ratio, sizeMasses.Height);

                // Each outline symbol is 4 pixels shorter than the text height, so 20-pixel text
                // gives 16-pixel symbols. Each symbol adds its length plus a spacer to the total.
                outlineLength = drawOutline ? (int)sizeMasses.Height - 4 : 0;
                totalSize = imageSize.Width + sizeMasses.Width + sizeCalcs.Width;

                //longest needs to dynamically include the outline size and padding
                totalSize += spacer * 2;
                if (drawOutline)
                {
                    totalSize += outlineLength * 2;
                    totalSize += spacer * 2;
                }
                // Too wide for the image on screen: the font size and spacer are multiplied by 0.9
                // and the legend is measured again, so a 12-point font becomes 10.8 and then 9.72
                // points.
                if (totalSize > destRect.Width)
                {
                    // If a smaller font gives exactly the same width, further shrinking will not
                    // help. The loop stops, and the legend is drawn wider than the image.
                    if (totalSize == lastSize)
                        break;

                    lastSize = totalSize;
                    Font oldFont = font;
                    font = new Font(oldFont.FontFamily, oldFont.Size * 0.9f);
                    oldFont.Dispose();
                    spacer *= 0.9f;
                }
            } while (totalSize > destRect.Width);//if the total size is too wide for the image, then retry to get a smaller sized legend



            //Calculate a drawing point for the entire legend
            PointF baseLoc = new PointF(clientRect.Width / 2f - totalSize / 2f, clientRect.Y + clientRect.Height - (sizeMasses.Height + 30));

            // The hidden-eye bitmap signals that no finding parts are displayed; any other flag
            // combination shows the visible-eye bitmap.
            Bitmap overlay = partToDisplay == FindingPartType.None ? _hidden : _visible;

            //Origin and TranslatePoint are used to calculate the translated-and-scaled point
            //where points are drawn on the thumbnail
            Point p2 = new Point((int)baseLoc.X, (int)baseLoc.Y);
            // Scale that maps the bitmap onto the icon width found in the loop; the matrix moves
            // it to the legend's start point and then applies that scale.
            float scale2 = imageSize.Width / overlay.Size.Width;
            Matrix xForm2 = new Matrix();
            xForm2.Translate(p2.X, p2.Y);
            xForm2.Scale(scale2, scale2);
            Size size2 = new Size((int)Math.Round(imageSize.Width), (int)Math.Round(imageSize.Height));

            // The source rectangle is the whole bitmap, and the destination is the icon box at the
            // legend origin.
            DrawImageParameters drawInput = new DrawImageParameters(
              overlay, new Rectangle(p2, size2),
                new Rectangle(new Point(0, 0), overlay.Size),
                GraphicsUnit.Pixel, xForm2,
                null, null);

            g.DrawOverlayImage(drawInput);

            // Items are laid out left to right by advancing baseLoc.X: icon, optional square, mass
            // text, optional triangle, then calcification text, with a spacer before each text.
            baseLoc.X += size2.Width;
            if (drawOutline)
            {
                // The symbol helpers draw around a center point, so X moves to the symbol's center
                // and Y drops half its height. Y is restored afterwards and X steps past the
                // symbol's right half.
                baseLoc.X += spacer + outlineLength / 2f;
                baseLoc.Y += outlineLength / 2f;
                SpatialCoordinate.DrawOutlinedSquareAroundCenter(g, baseLoc, outlineLength);
                baseLoc.Y -= outlineLength / 2f;
                baseLoc.X += outlineLength / 2f;
            }
            baseLoc.X += spacer;
            g.DrawString(massString, font, Brushes.White, baseLoc);

            baseLoc.X += sizeMasses.Width;
            if (drawOutline)
            {
                // Same centering steps as for the square, now placed after the mass text.
                baseLoc.X += spacer + outlineLength / 2f;
                baseLoc.Y += outlineLength / 2f;
                SpatialCoordinate.DrawOutlinedTriangleAroundCenter(g, baseLoc, outlineLength);
                baseLoc.Y -= outlineLength / 2f;
                baseLoc.X += outlineLength / 2f;
            }
            baseLoc.X += spacer;
            g.DrawString(calcString, font, Brushes.White, baseLoc);
        }



        #region Data Parsing

        /// <summary>
        /// Parses a Content Sequence element. Invoked recursively when required.
        /// </summary>
        private void ParseContentSequence(Element element, string contentId)
        {
            // Content sequence is made up of Items.
            // Each item is an Element List.
            // These lists are separated because items are given the additional header information of an
            // element with a VR of SQ and a Tag of (0x0040, 0x0040) with a VL of -1. Value converts to 65535
            int imageSectionItemCount = 0;
            // Only a sequence element has items to walk; anything else is rejected with an
            // ApplicationException.
            if (element.VR != VR.SQ)
            {
                throw new ApplicationException(Strings.R_MammoCADSRRenderer0004);
            }
            // imageSectionItemCount counts nested content sequences across every item at this
            // level, not only image libraries. The id of the library found in the Nth such item is
            // therefore built from contentId and N.
            for (int i = 0; i < element.SequenceItemCount; i++)
            {
                // Per-item state is reset here so a code or nested sequence from one item cannot
                // leak into the next.
                string unsupportedCode = "";
                Element nextContentSequence = null;
                SupportedDicomCodeTypes codeType = SupportedDicomCodeTypes.Undefined;
                ElementList currentItem = element.GetSequenceItem(i);
                foreach (Element item in currentItem)
                {
                    if (item.Tag == DCTag.ConceptNameCodeSequence)
                    {
                        CodeSequenceMacroIOD genericCode = new CodeSequenceMacroIOD(item);
                        // Codes are recognised only under the DCM coding scheme: 111028 selects
                        // the image library branch and 111017 the CAD findings branch.
                        if ((genericCode.CodeValue == "111028") && (genericCode.CodingSchemeDesignator == "DCM"))
                        {
                            codeType = SupportedDicomCodeTypes.ImageLibrary;
                        }
                        else if ((genericCode.CodeValue == "111017") && (genericCode.CodingSchemeDesignator == "DCM"))
                        {
                            codeType = SupportedDicomCodeTypes.CADProcessingAndFindings;
                        }
                        else
                        {
                            // Kept only for the log message in the default branch below.
                            unsupportedCode = string.Format(Strings.R_MammoCADSRRenderer0005, genericCode.CodingSchemeDesignator, genericCode.CodeValue);
                        }
                    }
                    else if (item.Tag == DCTag.ContentSequence)
                    {
                        nextContentSequence = item;    // this is the element with the next content sequence in it
                        imageSectionItemCount++;
                    }
                }

                // Items without a nested content sequence are ignored whatever their code.
                if (nextContentSequence != null)
                {
                    switch (codeType)
                    {
                        case SupportedDicomCodeTypes.ImageLibrary:
                            // The id passed down becomes the prefix of every image key this
                            // library adds to _referencedImageUIDs.
                            ProcessImageLibrary(nextContentSequence, string.Format(Strings.R_MammoCADSRRenderer0006, contentId, imageSectionItemCount));
                            break;
                        case SupportedDicomCodeTypes.CADProcessingAndFindings:
                            // Findings go straight into the top-level list that Draw iterates.
                            ProcessCADFindings(nextContentSequence,_cadSSRFindings);
                            break;
                        default:
                            // Unrecognised sections are logged at verbose level and skipped, so
                            // the parse continues.
                            _log.Verbose(string.Format(Strings.R_MammoCADSRRenderer0007, unsupportedCode));
                            break;
                    }

                }

            }
        }

        /// <summary>
        /// Parses a Content Sequence element. Invoked recursively when required.
        /// </summary>
        private void ProcessCADFindings(Element contentSequence, List<SRFinding> findingsToUpdate)
        {
            ProcessFindingDelegate processFunction = null;
            SRFinding newFinding = null;

            // Every branch below adds into this list, so it is required even when the sequence
            // turns out to be empty.
            if (findingsToUpdate == null)
                throw new ArgumentNullException("findingdToUpdate");

            // Each item is scanned fully before acting, because the concept name, concept code and
            // nested sequence may appear in any order within it.
            for (int i = 0; i < contentSequence.SequenceItemCount; i++)
            {
                ElementList currentItem = contentSequence.GetSequenceItem(i);

                Element nextContentSequence = null;
                CodeSequenceMacroIOD codeSeq = null;
                processFunction = null;
                newFinding = null;

                //Scan for nested code and parse properly
                foreach (Element item in currentItem)
                {
                    if (item.Tag == DCTag.ConceptNameCodeSequence)
                    {
                        CodeSequenceMacroIOD genericCode = new CodeSequenceMacroIOD(item);
                        // Non-DCM concept names are skipped, leaving the handler unset for that
                        // element.
                        if (genericCode.CodingSchemeDesignator != "DCM")
                            continue;

                        // 111059 creates a single-image finding and 111015 a composite one. Any
                        // other DCM code leaves the item to be descended into as a plain
                        // container.
                        switch (genericCode.CodeValue)
                        {
                            case "111059":
                                processFunction = ProcessSingleImageFinding;
                                newFinding = new SingleImageFinding();
                                break;
                            case "111015":
                                processFunction = ProcessCompositeFinding;
                                newFinding = new CompositeFinding();
                                break;
                        }
                    }
                    else if (item.Tag == DCTag.ConceptCodeSequence)
                    {
                        // The concept code, when present, is attached to the new finding before
                        // its handler runs.
                        codeSeq = new CodeSequenceMacroIOD(item);
                    }
                    else if (item.Tag == DCTag.ContentSequence)
                    {
                        nextContentSequence = item;    // this is the element with the next content sequence in it
                    }
                }

                if (nextContentSequence != null)
                {
                    // Without a handler the nested sequence is searched recursively into the same
                    // list, so findings buried in other containers are still collected. With a
                    // handler, the new finding is kept only when the handler returns true.
                    if (processFunction != null)
                    {
                        if(null != codeSeq)
                            newFinding.CodeSequence = codeSeq;
                        
                        //New Finding Encountered, process and add to collection
                        if (processFunction(nextContentSequence, newFinding))
                        {
                            findingsToUpdate.Add(newFinding);
                        }
                    }
                    else
                    {
                        //be inclusive of any other IODs that might contain the findings
                        ProcessCADFindings(nextContentSequence, findingsToUpdate);
                    }
                }
            }
        }

        /// <summary>
        /// If a composite tag is found, check to be sure it requires presentation and continue
        /// </summary>
        /// <param name="contentSequence"></param>
        /// <param name="finding"></param>
        /// <returns>true if a composite finding was processed</returns>
        private bool ProcessCompositeFinding(Element contentSequence, SRFinding finding)
        {
            bool updatedFinding = false;

            // The handler must be given the CompositeFinding created for this item; any other type
            // throws.
            CompositeFinding compositeFinding = finding as CompositeFinding;
            if (compositeFinding == null)
                throw new ArgumentException(Strings.R_MammoCADSRRenderer0008);

            // Any item in the sequence carrying concept code 111150 under DCM triggers a parse of
            // the whole sequence into the composite's children.
            for (int i = 0; i < contentSequence.SequenceItemCount; i++)
            {
                ElementList currentItem = contentSequence.GetSequenceItem(i);

                foreach (Element item in currentItem)
                {
                    if (item.Tag == DCTag.ConceptCodeSequence)
                    {
                        CodeSequenceMacroIOD codeSeq = new CodeSequenceMacroIOD(item);
                        if ((codeSeq.CodeValue == "111150") && (codeSeq.CodingSchemeDesignator == "DCM"))
                        {
                            //Required presentation content exists, process
                            ProcessCADFindings(contentSequence, compositeFinding.Findings);
                            updatedFinding = true;
                        }
                    }
                }
            }
            // False when no item carried the code; ProcessCADFindings then discards the composite.
            return updatedFinding;
        }

        /// <summary>
        /// If a singleImage tag is found, check to be sure it requires presentation and continue
        /// </summary>
        /// <param name="contentSequence"></param>
        /// <param name="finding"></param>
        /// <returns>true if a Image findings are found</returns>
        private bool ProcessSingleImageFinding(Element contentSequence, SRFinding finding)
        {
            bool updatedFinding = false;
            SingleImageFinding sif = finding as SingleImageFinding;

            if (sif == null)
                throw new ArgumentException(Strings.R_MammoCADSRRenderer0008);

            // Same gate as the composite handler, but the sequence is read as presentation content
            // that holds geometries and nested single-image findings.
            for (int i = 0; i < contentSequence.SequenceItemCount; i++)
            {
                ElementList currentItem = contentSequence.GetSequenceItem(i);

                foreach (Element item in currentItem)
                {
                    if (item.Tag == DCTag.ConceptCodeSequence)
                    {
                        CodeSequenceMacroIOD codeSeq = new CodeSequenceMacroIOD(item);
                        if ((codeSeq.CodeValue == "111150") && (codeSeq.CodingSchemeDesignator == "DCM"))
                        {
                            //Required presentation content exists, process
                            ProcessRequiredPresentation(contentSequence, sif);
                            updatedFinding = true;
                        }

                    }
                }
            }
            // A false result makes ProcessCADFindings drop the finding; calls from
            // ProcessRequiredPresentation ignore it.
            return updatedFinding;
        }

        /// <summary>
        /// Parses the required presentation tags and stores the CalcMarker data within.
        /// </summary>
        /// <param name="contentSequence"></param>
        /// <param name="finding"></param>
        private void ProcessRequiredPresentation(Element contentSequence, SingleImageFinding finding)
        {
            SpatialCoordinate sGeometry;
            ProcessFindingDelegate processFunction;
            SRFinding newFinding = null;

            // Each item is a spatial coordinate (mass or calcification), a nested single-image
            // finding, or a container that is searched with the same finding.
            for (int i = 0; i < contentSequence.SequenceItemCount; i++)
            {
                ElementList currentItem = contentSequence.GetSequenceItem(i);

                // All per-item state is reset so values from one item never mix with the next.
                bool newSpatialCoordinateFound = false;
                Element nextContentSequence = null;
                Element graphicData = null;
                string graphicType = "";
                processFunction = null;
                newFinding = null;
                sGeometry = null;
                CodeSequenceMacroIOD codeSeq = null;

                foreach (Element item in currentItem)
                {
                    if (item.Tag == DCTag.ConceptNameCodeSequence)
                    {
                        CodeSequenceMacroIOD genericCode = new CodeSequenceMacroIOD(item);

                        if (genericCode.CodingSchemeDesignator != "DCM")
                            continue;

                        switch (genericCode.CodeValue)
                        {
                            // Code 111010 is mapped to a mass geometry and 111041 to a
                            // calcification geometry; 111059 starts a nested single-image finding.
                            case "111010":
                                sGeometry = new SpatialCoordinate(FindingPartType.Mass);
                                newSpatialCoordinateFound = true;
                                break;
                            case "111041":
                                sGeometry = new SpatialCoordinate(FindingPartType.Calcification);
                                newSpatialCoordinateFound = true;
                                break;
                            case "111059":
                                processFunction = ProcessSingleImageFinding;
                                newFinding = new SingleImageFinding();
                                break;

                        }
                    }
                    else if (item.Tag == DCTag.GraphicData)
                    {
                        graphicData = item;
                    }
                    else if (item.Tag == DCTag.GraphicType)
                    {
                        // Only the first value of Graphic Type is read; it selects the shape case
                        // below.
                        graphicType = item.GetValue(0) as string;
                    }
                    else if (item.Tag == DCTag.ConceptCodeSequence)
                    {
                        codeSeq = new CodeSequenceMacroIOD(item);
                    }
                    else if (item.Tag == DCTag.ContentSequence)
                    {
                        nextContentSequence = item;    // this is the element with the next content sequence in it
                    }
                }

                // A spatial coordinate item takes priority: its nested sequence is read only for
                // the image reference and is never searched for findings.
                if (newSpatialCoordinateFound)
                {
                    GraphicType gType = Meltavex.Applications.PacsViewer.DicomViewer.GraphicType.NotDefined;
                    // Strings not listed here leave NotDefined, which SpatialCoordinate.Draw has
                    // no case for, so such a geometry is stored but never drawn.
                    switch (graphicType)
                    {
                        case "POINT":
                            gType = Meltavex.Applications.PacsViewer.DicomViewer.GraphicType.Point;
                            break;
                        case "ELLIPSE":
                            gType = Meltavex.Applications.PacsViewer.DicomViewer.GraphicType.Ellipse;
                            break;
                        case "POLYLINE":
                            gType = Meltavex.Applications.PacsViewer.DicomViewer.GraphicType.Polyline;
                            break;
                        case "MULTIPOINT":
                            gType = Meltavex.Applications.PacsViewer.DicomViewer.GraphicType.Multipoint;
                            break;
                        case "CIRCLE":
                            gType = Meltavex.Applications.PacsViewer.DicomViewer.GraphicType.Circle;
                            break;
                    }
                    // Points are parsed before the reference is checked, so malformed graphic data
                    // throws even when the geometry would later be dropped.
                    List<PointF> points = ParsePoints(graphicData);

                    string referencedImage = ParseReferencedImage(nextContentSequence);
                    // A geometry whose reference cannot be resolved through the image library map
                    // is dropped without any message.
                    if (referencedImage != null)
                    {
                        sGeometry.UpdateData(referencedImage, gType, points);
                        // AddGeometry requires every geometry of one finding to reference the same
                        // image and throws otherwise.
                        finding.AddGeometry(sGeometry);
                    }
                }
                else if (nextContentSequence != null)
                {
                    if (newFinding != null && processFunction != null)
                    {
                        if (null != codeSeq)
                            newFinding.CodeSequence = codeSeq;

                        //Processing must be continued
                        processFunction(nextContentSequence, newFinding);
                        // Nested findings are attached whether or not their handler found
                        // presentation content, unlike top-level findings in ProcessCADFindings.
                        finding.Findings.Add(newFinding);
                        
                    }
                    else
                    {
                        //be inclusive of any other IODs that might contain the findings
                        ProcessRequiredPresentation(nextContentSequence, finding);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the referenced image out of the nested tags.
        /// </summary>
        /// <param name="nextContentSequence">Parent tag containing the referenced content item identifier</param>
        /// <returns></returns>
        private string ParseReferencedImage(Element nextContentSequence)
        {
            bool found = false;
            string uid = null;
            // Scans every item. found becomes true if any item has the relationship SELECTED FROM,
            // and uid keeps the identifier from the last item that has one.
            for (int i = 0; i < nextContentSequence.SequenceItemCount; i++)
            {
                ElementList currentItem = nextContentSequence.GetSequenceItem(i);
                foreach (Element item in currentItem)
                {
                    if (item.Tag == DCTag.RelationshipType && item.GetValue(0).ToString().Equals(@"SELECTED FROM", StringComparison.InvariantCultureIgnoreCase))
                    {
                        found = true;
                    }
                    else if (item.Tag == DCTag.ReferencedContentItemIdentifier)
                    {
                        uid = "";
                        // The identifier's values are joined with no separator, so values 1, 2 and
                        // 1 give "121", which is then looked up as a key.
                        for (int j = 0; j < item.VM; j++)
                        {
                            uid += ((object)item.GetValue(j)).ToString();
                        }
                    }
                }
            }

            // Returns null, and the caller drops the geometry, unless a SELECTED FROM relationship
            // was seen and the identifier is a known key.
            if (found && _referencedImageUIDs.ContainsKey(uid))
            {
                return _referencedImageUIDs[uid];
            }

            return null;
        }

        //Only used for SR Spatial Coordinate Graphic Data tag
        private List<PointF> ParsePoints(Element graphicData)
        {
            // Accepts only the Graphic Data element; any other tag throws.
            if (graphicData.Tag != DCTag.GraphicData)
            {
                throw new Exception(Strings.R_MammoCADSRRenderer0009);
            }
            // An odd value count cannot form x,y pairs and is rejected; zero values give an empty
            // list.
            if ((graphicData.VM % 2) == 1 && graphicData.VM > 0)
            {
                throw new Exception(Strings.R_MammoCADSRRenderer0010);
            }

            List<PointF> points = new List<PointF>();
            // Values are read in pairs, so VM 4 with values 10, 20, 30, 40 yields points (10,20)
            // and (30,40).
            for (int k = 0; k < graphicData.VM; k += 2)
            {
                //Points are stored x1 , y1 , x2 , y2 , x3 , y3 , etc...
                //They must be stored as floating points
                float pointX = float.Parse(((object)graphicData.GetValue(k)).ToString());
                float pointY = float.Parse(((object)graphicData.GetValue(k + 1)).ToString());

                points.Add(new PointF(pointX, pointY));
            }

            return points;
        }

        /// <summary>
        /// Parses an Image Library section. The related images are displayed later. 
        /// Only used for CADs.
        /// </summary>
        private void ProcessImageLibrary(Element contentSequence, string contentId)
        {
            int i;
            int imageGroupNumber = 0;
            // Only items whose value type is Image add entries. imageGroupNumber counts those
            // alone, so keys run 1, 2, 3 over image items, and other items use no number.
            for (i = 0; i < contentSequence.SequenceItemCount; i++)
            {
                DocumentContentMacroIOD imageLibrary = new DocumentContentMacroIOD(contentSequence.GetSequenceItem(i));

                if (imageLibrary.ValueType.Equals(@"Image", StringComparison.InvariantCultureIgnoreCase))
                {
                    imageGroupNumber++;
                    ImageReferenceMacroIOD referencedImage = imageLibrary.ImageReferenceMacro;

                    // Dictionary.Add throws if the same key is produced twice, for example if two
                    // libraries receive the same id.
                    _referencedImageUIDs.Add(string.Format(Strings.R_MammoCADSRRenderer0006, contentId, imageGroupNumber), (string)referencedImage.CompositeObjectReferenceMacro.ReferencedSOPSequence.ReferencedSOPInstanceUID);

                }
            }
        }
        #endregion

        private Bitmap _hidden;
        private Bitmap _visible;

        /// <summary>
        /// Multiplied by the horizontal DPI in Draw to get the marker size in pixels.
        /// </summary>
        private const float _markerInchSize = 0.1f;//Width of a calcification marker on standard mammo film

    }
}
