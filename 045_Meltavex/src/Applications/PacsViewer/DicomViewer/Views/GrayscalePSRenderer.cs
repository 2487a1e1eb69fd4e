/*
 * Draws the graphic annotations of a DICOM Grayscale Softcopy Presentation State over displayed
 * images. The constructor indexes every annotation by the SOP instance UID it references, either
 * for the whole instance or for one zero-based frame. Draw looks up both keys for each dataset UID
 * and renders the graphic objects it finds. Text objects go through DrawText, which draws nothing.
 * Dispose releases the presentation state it was given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.PACS.Graphics;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Instrumentation;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Views
{
    public class GrayscalePSRenderer : IDatasetRenderer, IDisposable
    {
        private readonly Logging _log;
        /// <summary>
        /// One annotation can sit under many keys, once per referenced image or frame.
        /// </summary>
        private Dictionary<string, List<GraphicAnnotationIOD>> _annotations = new Dictionary<string, List<GraphicAnnotationIOD>>();
        private GrayscaleSoftcopyPresentationStateIOD _presentationStateIOD;
        
        /// <summary>
        /// Frame 4 of UID 1.2.3 gives "1.2.3#4"; a null frame gives the bare UID.
        /// </summary>
        private readonly Func<string, int?, string> CreateAnnotationKey = (uid, frame) =>
            {
                return frame.HasValue
                    ? string.Format("{0}#{1}", uid, frame.Value)
                    : uid;
            };

        /// <summary>
        /// Parses at once, so psIOD must not be null. Dispose disposes it, so the renderer owns it
        /// from here.
        /// </summary>
        public GrayscalePSRenderer(GrayscaleSoftcopyPresentationStateIOD psIOD, Logging log)
        {
            _log = log;
            _presentationStateIOD = psIOD;
            ParsePresentationStateAnnotations();
        }

        /// <summary>
        /// For each UID, whole-instance annotations are drawn before frame-specific ones. The frame
        /// must be zero-based to match the keys. UIDs with no entry are skipped.
        /// </summary>
        public void Draw(IGraphicsRenderer g, System.Drawing.Rectangle clientRect, System.Drawing.Rectangle destRect,
            System.Drawing.Rectangle imageRect, List<string> datasetUIDs, int frame,
            FindingPartType partToDisplay)
        {
            foreach (string uid in datasetUIDs)
            {
                string fullInstance = CreateAnnotationKey(uid, null);
                if (_annotations.ContainsKey(fullInstance))
                {
                    foreach (GraphicAnnotationIOD ann in _annotations[fullInstance])
                    {
                        Draw(g, clientRect, destRect, imageRect, ann);
                    }
                }
                string individualFrame = CreateAnnotationKey(uid, frame);
                if (_annotations.ContainsKey(individualFrame))
                {
                    foreach (GraphicAnnotationIOD ann in _annotations[individualFrame])
                    {
                        Draw(g, clientRect, destRect, imageRect, ann);
                    }
                }
            }
        }

        void Draw(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect,
            GraphicAnnotationIOD annotation)
        {
            foreach (GraphicObjectIOD graphic in annotation.GraphicObjectSequence)
            {
                DrawGraphic(g, clientRect, destRect, imageRect, graphic);
            }
            foreach (TextObjectIOD text in annotation.TextObjectSequence)
            {
                DrawText(g, clientRect, destRect, imageRect, text);
            }
        }

        void DrawText(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, 
            TextObjectIOD text)
        {
            
        }

        /// <summary>
        /// One scale taken from widths is used for both axes. For example, imageRect width 512 and
        /// destRect width 1024 give scale 2. Point (10,20) with imageRect at the origin and
        /// destRect at (100,0) then maps to (120,40). Only polyline points pass through this
        /// conversion. Circle and point are drawn at their GraphicData values as stored, and other
        /// graphic types draw nothing.
        /// </summary>
        void DrawGraphic(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, 
            GraphicObjectIOD graphic)
        {
            #region scale calcs
            float scale = (float)destRect.Width / (float)imageRect.Width;
            Converter<PointF, PointF> convert = (point) =>
            {
                return new PointF(
                    (point.X - imageRect.X) * scale + destRect.X,
                    (point.Y - imageRect.Y) * scale + destRect.Y
                    );
            };
            #endregion
            switch (graphic.TypeOfGraphic)
            {
                case Meltavex.Common.DicomData.GraphicType.Circle:
                    // GraphicData[0] is the center, and the radius is its distance to
                    // GraphicData[1].
                    g.DrawCircle(
                        Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationPen,
                        graphic.GraphicData[0],
                        CalculateRadius(graphic.GraphicData[0], graphic.GraphicData[1])
                        );
                    break;
                case Meltavex.Common.DicomData.GraphicType.Point:
                    g.DrawPoint(
                        Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationBrush,
                        graphic.GraphicData[0]);
                    break;
                case Meltavex.Common.DicomData.GraphicType.Polyline:
                    PointF[] pts = new PointF[graphic.GraphicData.Count];
                    graphic.GraphicData.CopyTo(pts, 0);
                    pts = Array.ConvertAll(pts, convert);
                    // The polyline is drawn with DrawPolygon.
                    g.DrawPolygon(
                        Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationPen,
                        pts
                        );
                    break;
            }
        }

        /// <summary>
        /// Euclidean distance; (0,0) and (3,4) give 5.
        /// </summary>
        float CalculateRadius(PointF pointF, PointF pointF_2)
        {
            return (float)(Math.Sqrt(Math.Pow(pointF_2.X - pointF.X, 2)
                + Math.Pow(pointF_2.Y - pointF.Y, 2)));
        }

        private bool DatasetMatches(string uid, GraphicAnnotationIOD annotation, PresentationStateModuleIOD psIOD)
        {
            return false;
        }

        public void Dispose()
        {
            if (_presentationStateIOD != null)
            {
                _presentationStateIOD.Dispose();
            }
        }

        /// <summary>
        /// Annotations without their own referenced images are attached to every image of every
        /// series the presentation state references.
        /// </summary>
        private void ParsePresentationStateAnnotations()
        {
            foreach (GraphicAnnotationIOD annotation in _presentationStateIOD.GraphicAnnotationSequence)
            {
                //I found a presentation state where the annotations were in the individual images
                //and no referenced image sequence was specified.  I'm not sure which order the two
                //should be in, so for now I'll try the one specified first in case there is both.
                if (annotation.ReferencedImageSequence.Count > 0)
                {
                    AddAnnotationToReferencedImages(annotation, annotation.ReferencedImageSequence);
                }
                else
                {
                    foreach (PSReferencedSeriesIOD referencedSeries in _presentationStateIOD.PresentationState.ReferencedSeriesSequence)
                    {
                        AddAnnotationToReferencedImages(annotation, referencedSeries.ReferencedImageSequence);
                    }
                }
            }
        }

        /// <summary>
        /// DICOM frame numbers start at 1, so frame 3 is stored under "uid#2". An image listing no
        /// frames is stored under the bare UID. Each matching key gets the annotation appended, so
        /// one that is referenced twice is drawn twice.
        /// </summary>
        private void AddAnnotationToReferencedImages(GraphicAnnotationIOD annotation, SequenceIOD<ImageSOPInstanceReferenceMacroIOD> referencedImages)
        {
            Action<string> AddOrUpdateAnnotations = (key) =>
                {
                    if (_annotations.ContainsKey(key))
                    {
                        _annotations[key].Add(annotation);
                    }
                    else
                    {
                        _annotations.Add(key, new List<GraphicAnnotationIOD> { annotation });
                    }
                };
            foreach (ImageSOPInstanceReferenceMacroIOD referencedImage in referencedImages)
            {
                if (referencedImage.ReferencedFrameNumber.Count > 0)
                {
                    foreach (int frame in referencedImage.ReferencedFrameNumber)
                    {
                        string key = CreateAnnotationKey(
                                         referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID.AsString,
                                         frame - 1);
                        AddOrUpdateAnnotations(key);
                    }
                }
                else
                {
                    string key = CreateAnnotationKey(referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID.AsString, null);
                    AddOrUpdateAnnotations(key);
                }
            }
        }
    }
}
