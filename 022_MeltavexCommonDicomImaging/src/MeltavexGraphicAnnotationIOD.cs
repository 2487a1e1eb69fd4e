/*
 * A graphic annotation object that keeps a serialized private annotation blob alongside standard
 * graphic and text objects, and records which image instances it applies to. StoreCustomData
 * writes the stream into the private MeltavexGraphic element, adds references to images (and
 * frames), sets the layer and clears the cached bytes, which GetCustomDataBytes later rebuilds
 * from that stream. The Store methods append graphic or text objects with coordinates shifted by
 * +1, and the Get methods filter by graphic type and shift by -1, so a store-then-read round trip
 * returns the original points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Common.DicomImaging.Interfaces;


namespace Meltavex.Common.DicomImaging
{
    public class MeltavexGraphicAnnotationIOD : Meltavex.Common.DicomData.Iod.GraphicAnnotationIOD, IAnnotationStore
    {
        /// <summary>
        /// Cache for GetCustomDataBytes; both StoreCustomData overloads reset it to null so a later
        /// read does not return bytes of an earlier annotation.
        /// </summary>
        private byte[] annotationBytes;

        public MeltavexGraphicAnnotationIOD()
            : base()
        {
        }

        public MeltavexGraphicAnnotationIOD(ElementList list)
            : base(list)
        { }
        
        /// <summary>
        /// Builds a new wrapper over BaseElementList on every access, so nothing is kept between
        /// calls except what the element list itself holds.
        /// </summary>
        public MeltavexGraphicIOD MeltavexGraphic
        { 
            get
            {
                return new MeltavexGraphicIOD(BaseElementList);
            }
        }

        public String Layer
        {
            get
            {
                return GraphicLayer;
            }
        }

        /// <summary>
        /// Returns without changing anything, the layer included, when the stream or file is null.
        /// The referenced instance normally comes from the file's own SOP Instance UID and the
        /// caller's frame number.
        /// </summary>
        public void StoreCustomData(Stream serializedAnnotation, DicomFile dicomFile, int? frameNumber, String layer)
        {
            if (serializedAnnotation == null || dicomFile == null)
            {
                return;
            }

            MeltavexGraphic.AnnotationData = serializedAnnotation;
            annotationBytes = null;
            SOPCommonModuleIOD sopCommonModule = new SOPCommonModuleIOD(dicomFile.DataSet);
            Uid sopInstanceUid = sopCommonModule.SOPInstanceUID;
            NRSOPCommonModuleIOD meltavexSopCommonModule = new NRSOPCommonModuleIOD(dicomFile.DataSet);

            // For a file that is not flagged as a key image but carries an original SOP Instance
            // UID, the reference goes to that original instance and the frame becomes
            // InstanceNumber - 1, replacing the caller's value; e.g. InstanceNumber 5 gives frame
            // 4.
            if(meltavexSopCommonModule.MeltavexKeyImageFlag == false && meltavexSopCommonModule.HasMeltavexOriginalSOPInstanceUID)
            {
                sopInstanceUid = meltavexSopCommonModule.MeltavexOriginalSOPInstanceUID;
                frameNumber = sopCommonModule.InstanceNumber - 1;
            }
            

            //Add to the Graphic Annotation Sequence
            if (ReferencedImageSequence != null)
            {
                // Reusing an existing item for the same UID means storing again for the same image
                // only adds a frame, not a second reference item.
                var imageItem = ReferencedImageSequence.FirstOrDefault(x => x.SOPInstanceReference.ReferencedSOPInstanceUID == sopInstanceUid);
                if (imageItem == null)
                {
                    imageItem = new ImageSOPInstanceReferenceMacroIOD();
                    imageItem.SOPInstanceReference.ReferencedSOPInstanceUID = sopInstanceUid;
                    imageItem.SOPInstanceReference.ReferencedSOPClassUID = sopCommonModule.SOPClassUID;

                    ReferencedImageSequence.Add(imageItem);
                }

                // A frame already listed is not added twice, and with no frame number only the
                // instance reference is kept.
                if (frameNumber.HasValue && imageItem.ReferencedFrameNumber.All(x => x != frameNumber.Value))
                {
                    imageItem.ReferencedFrameNumber.Add(frameNumber.Value);
                }
            }

            // The layer is set only after the references, and also when ReferencedImageSequence is
            // null and no reference was recorded.
            GraphicLayer = layer;
        }


        /// <summary>
        /// Unlike the file-based overload, this one sets layer and data first, records no frame
        /// numbers, and gives every new reference the same SOP class. A UID already present, or
        /// repeated in sopInstanceUids, adds no second item.
        /// </summary>
        public void StoreCustomData(Stream serializedAnnotation, AbstractSyntax sopClassUid, IEnumerable<Uid> sopInstanceUids, String layer)
        {
            GraphicLayer = layer;
            MeltavexGraphic.AnnotationData = serializedAnnotation;

            foreach (var sopInstanceUid in sopInstanceUids)
            {
                //Add to the Graphic Annotation Sequence ReferencedImageSequence
                var imageItem = ReferencedImageSequence.FirstOrDefault(x => x.SOPInstanceReference.ReferencedSOPInstanceUID == sopInstanceUid);
                if (imageItem == null)
                {
                    imageItem = new ImageSOPInstanceReferenceMacroIOD();
                    imageItem.SOPInstanceReference.ReferencedSOPInstanceUID = sopInstanceUid;
                    imageItem.SOPInstanceReference.ReferencedSOPClassUID = sopClassUid;

                    ReferencedImageSequence.Add(imageItem);
                }
            }
            //invalidate the cached byte array in case the annotation is resaved
            annotationBytes = null;
        }

        
        /// <summary>
        /// The first call copies the stream from GetCustomData, starting at its current position,
        /// into an array and caches it. Later calls return that same array until StoreCustomData
        /// resets the cache.
        /// </summary>
        public byte[] GetCustomDataBytes()
        {
            if (annotationBytes == null)
            {
                Stream stream = GetCustomData();
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    annotationBytes = ms.ToArray();
                }
            }
            return annotationBytes;
        }

        /// <summary>
        /// A point is one graphic object with a single point, pixel units and no fill.
        /// </summary>
        public void StorePointGraphic(PointF point)
        {
            GraphicObjectIOD iod = new GraphicObjectIOD();
            iod.TypeOfGraphic = GraphicType.Point;
            iod.GraphicAnnotationUnits = AnnotationUnits.Pixel;
            iod.NumberOfGraphicPoints = 1;
            iod.GraphicData.Add(ToOriginIndexedFormat(point));
            iod.GraphicFilled = false;

            GraphicObjectSequence.Add(iod);
        }

        /// <summary>
        /// The point count always equals the array length, so an empty Points array stores a
        /// polyline with zero points.
        /// </summary>
        public void StorePolylineGraphic(SimplePolyLine shape)
        {
            GraphicObjectIOD iod = new GraphicObjectIOD();
            iod.TypeOfGraphic = GraphicType.Polyline;
            iod.GraphicAnnotationUnits = AnnotationUnits.Pixel;
            iod.NumberOfGraphicPoints = shape.Points.Length;
            foreach (var pt in shape.Points)
            {
                iod.GraphicData.Add(ToOriginIndexedFormat(pt));
            }
            
            iod.GraphicFilled = shape.Filled;

            GraphicObjectSequence.Add(iod);
        }

        /// <summary>
        /// Center is written first and the circumference point second; GetCircleGraphics reads them
        /// back by index 0 and 1.
        /// </summary>
        public void StoreCircleGraphic(SimpleCircle circle)
        {
            GraphicObjectIOD iod = new GraphicObjectIOD();
            iod.TypeOfGraphic = GraphicType.Circle;
            iod.GraphicAnnotationUnits = AnnotationUnits.Pixel;
            iod.NumberOfGraphicPoints = 2;
            iod.GraphicData.Add(ToOriginIndexedFormat(circle.Center));
            iod.GraphicData.Add(ToOriginIndexedFormat(circle.PointOnCircumference));
            iod.GraphicFilled = circle.Filled;

            GraphicObjectSequence.Add(iod);
        }

        /// <summary>
        /// Point order is major A, major B, minor A, minor B, matching the indices
        /// GetEllipseGraphics reads.
        /// </summary>
        public void StoreEllipseGraphic(SimpleEllipse ellipse)
        {
            GraphicObjectIOD iod = new GraphicObjectIOD();
            iod.TypeOfGraphic = GraphicType.Ellipse;
            iod.GraphicAnnotationUnits = AnnotationUnits.Pixel;
            iod.NumberOfGraphicPoints = 4;
            iod.GraphicData.Add(ToOriginIndexedFormat(ellipse.MajorAxisA));
            iod.GraphicData.Add(ToOriginIndexedFormat(ellipse.MajorAxisB));
            iod.GraphicData.Add(ToOriginIndexedFormat(ellipse.MinorAxisA));
            iod.GraphicData.Add(ToOriginIndexedFormat(ellipse.MinorAxisB));
            iod.GraphicFilled = ellipse.Filled;

            GraphicObjectSequence.Add(iod);
        }

        /// <summary>
        /// Flattens curves in the passed path itself into line segments, then stores one polyline
        /// per figure, each with the same fill flag. Example: a closed rectangle with points 0..3
        /// and CloseSubpath on point 3: at end 0 the start point gives lineEnd -1 and nothing is
        /// stored; at end 3 points 0..3 are copied plus point 0 again, giving 5 points.
        /// </summary>
        public void StorePath(GraphicsPath path, bool filled)
        {
            path.Flatten();
            int start = 0;
            for(int end = start; end < path.PointCount; ++end)
            {
                // A point whose type bits under PathTypeMask are zero is a figure start, which
                // ends the run before it; the last point or a CloseSubpath flag ends the run at
                // the current point.
                bool isGapStart = (path.PathTypes[end] & (int)PathPointType.PathTypeMask) == 0;
                bool isLastEntry = (end + 1 == path.PointCount);
                bool isClosingSubpath = ((path.PathTypes[end] & (int)PathPointType.CloseSubpath) != 0);

                if (isGapStart || isLastEntry || isClosingSubpath)
                {
                    // At a figure start the new figure's first point belongs to the next run, so
                    // the current run stops one point earlier.
                    int lineEnd = isGapStart ? end - 1 : end;

                    // Runs of fewer than two points are skipped, so lone points never become
                    // polylines.
                    if (start < lineEnd)
                    {
                        int numberOfPoints = lineEnd - start + 1;
                        // A closed figure gets one extra slot so the outline returns to its first
                        // point.
                        PointF[] linePoints = new PointF[numberOfPoints + (isClosingSubpath ? 1 : 0)];
                        Array.Copy(path.PathPoints, start, linePoints, 0, numberOfPoints);
                        
                        if(isClosingSubpath)
                        {
                            //close the polyline by adding the first entry as the last
                            linePoints[linePoints.Length - 1] = linePoints[0];
                        }

                        StorePolylineGraphic(new SimplePolyLine{ Points = linePoints, Filled = filled });
                    }
                }

                // Start moves only at figure starts, so after a closed figure the next run begins
                // at the next start point.
                if (isGapStart)
                {
                    start = end;
                }
            }
        }

        /// <summary>
        /// Only an anchor point is written, no bounding box, and its visibility follows
        /// LinkAnchorPointAndText.
        /// </summary>
        public void StoreText(SimpleText text)
        {
            TextObjectIOD iod = new TextObjectIOD();
            iod.AnchorPointAnnotationUnits = AnnotationUnits.Pixel;
            iod.AnchorPointVisible = text.LinkAnchorPointAndText;
            iod.UnformattedText = text.Text;
            iod.AnchorPoint.Add(ToOriginIndexedFormat(text.AnchorPoint));

            TextObjectSequence.Add(iod);
        }

        /// <summary>
        /// Returns null when the private annotation element has never been stored.
        /// </summary>
        public System.IO.Stream GetCustomData()
        {
            return MeltavexGraphic.AnnotationData;
        }

        public IEnumerable<PointF> GetPointGraphics()
        {
            // Only the first graphic point of each point object is read back.
            return GraphicObjectSequence.Where(x => x.TypeOfGraphic == GraphicType.Point).Select(x => FromOriginIndexedFormat(x.GraphicData[0]));
        }

        public IEnumerable<SimplePolyLine> GetPolylineGraphics()
        {
            return GraphicObjectSequence.Where(x => x.TypeOfGraphic == GraphicType.Polyline).Select(x => new SimplePolyLine 
            {
                Points = x.GraphicData.Select(y => FromOriginIndexedFormat(y)).ToArray(),
                Filled = x.GraphicFilled
            }
                );
        }

        public IEnumerable<SimpleCircle> GetCircleGraphics()
        {
            return GraphicObjectSequence.Where(x => x.TypeOfGraphic == GraphicType.Circle).Select(x => new SimpleCircle
            {
                Center = FromOriginIndexedFormat(x.GraphicData[0]),
                PointOnCircumference = FromOriginIndexedFormat(x.GraphicData[1]),
                Filled = x.GraphicFilled
            }
                );
        }

        public IEnumerable<SimpleEllipse> GetEllipseGraphics()
        {
            return GraphicObjectSequence.Where(x => x.TypeOfGraphic == GraphicType.Ellipse).Select(x => new SimpleEllipse
            {
                MajorAxisA = FromOriginIndexedFormat(x.GraphicData[0]),
                MajorAxisB = FromOriginIndexedFormat(x.GraphicData[1]),
                MinorAxisA = FromOriginIndexedFormat(x.GraphicData[2]),
                MinorAxisB = FromOriginIndexedFormat(x.GraphicData[3]),
                Filled = x.GraphicFilled
            }
                );
        }

        /// <summary>
        /// For a text object with no anchor point, the top-left corner of its bounding box is used
        /// in its place, so texts stored without an anchor still get a position.
        /// </summary>
        public IEnumerable<SimpleText> GetTexts()
        {
            return TextObjectSequence.Select(x => new SimpleText
            {
                Text = x.UnformattedText,
                LinkAnchorPointAndText = x.AnchorPointVisible,
                AnchorPoint = x.AnchorPoint.Count > 0 ? FromOriginIndexedFormat(x.AnchorPoint[0]) : FromOriginIndexedFormat(x.BoundingBoxTopLeftHandCorner[0])
            }
                );
        }


        /// <summary>
        /// Adds 1 to each coordinate, e.g. (0,0) becomes (1,1); FromOriginIndexedFormat subtracts
        /// the 1 again.
        /// </summary>
        internal static PointF ToOriginIndexedFormat(PointF pt)
        {
            return new PointF(pt.X + 1, pt.Y + 1);
        }

        internal static PointF FromOriginIndexedFormat(PointF pt)
        {
            return new PointF(pt.X - 1, pt.Y - 1);
        }


    }
}
