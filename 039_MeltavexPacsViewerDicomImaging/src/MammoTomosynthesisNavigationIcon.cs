/*
 * Draws a small breast diagram in a bottom corner of a tomosynthesis image, with one or two
 * horizontal lines showing where the current frame or slab sits in the stack. The constructor
 * reads all DICOM data once. It pre-renders four 100×100 diagrams, takes the stacking direction
 * from the patient positions of the first and last frame, and reads laterality and the view code.
 * Missing data clears _canRender. Render only does per-call geometry: it scales the chosen diagram
 * to the viewport, maps frame fractions onto a vertical band of it, and widens the shared
 * LabelsPadding so later corner labels move clear of the icon.
 */
using System;
using System.Drawing;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class MammoTomosynthesisNavigationIcon
    {
        /// <summary>
        /// View kinds taken from the view code. None is kept when the code matches neither view,
        /// and Render then leaves the bitmap, line band and labels at their initial values.
        /// </summary>
        enum MammoType
        {
            None,
            MLO,
            CC
        }

        private Bitmap _mloBitmapLeft;
        private Bitmap _mloBitmapRight;
        private Bitmap _ccBitmapLeft;
        private Bitmap _ccBitmapRight;
        /// <summary>
        /// Coordinate space of the pre-rendered diagrams. Line band positions, label anchor points
        /// and the scale factor in Render are all expressed in this space.
        /// </summary>
        private Size _bitmapSize = new Size(100, 100);
        private string _laterality;
        private MammoType _mammoType;
        private int _numFrames;
        /// <summary>
        /// Vector from the first frame's patient position to the last frame's. Only its sign on z
        /// or x is used, to decide which end of the band frame 0 maps to. It is set only when both
        /// positions were usable.
        /// </summary>
        private Vector3D _framesDirection;

        /// <summary>
        /// Cleared when frame positions are missing or equal, or when the SOP class is not breast
        /// tomosynthesis. Once false, Render draws nothing.
        /// </summary>
        private bool _canRender = true;

        public MammoTomosynthesisNavigationIcon(ImageDicomFileDocumentViewModel dicomImage)
        {
            _mloBitmapLeft = ImageGeneration.GenerateMLOBitmap(_bitmapSize, "L", false);
              _mloBitmapRight = ImageGeneration.GenerateMLOBitmap(_bitmapSize, "R", false);
              _ccBitmapLeft = ImageGeneration.GenerateCCBitmap(_bitmapSize, "L", false);
              _ccBitmapRight = ImageGeneration.GenerateCCBitmap(_bitmapSize, "R", false);
              _numFrames = dicomImage.NumFrames;

              // Frame indices here run from 0 to NumFrames - 1. With a single frame, both calls
              // read frame 0.
              var position1 = dicomImage.GetImagePositionPatient(((DicomFileDocument)dicomImage.Model).DicomFile, 0);
              var position2 = dicomImage.GetImagePositionPatient(((DicomFileDocument)dicomImage.Model).DicomFile, _numFrames - 1);

              if (position1 == null || position2 == null || position1 == position2)
              {
                  _canRender = false;
              }
              else
              {
                  _framesDirection = position2.Subtract(position1);
              }

              // Only breast tomosynthesis storage is read for laterality and view. Any other SOP
              // class disables rendering, even when the positions were valid.
              if (((DicomFileDocument)dicomImage.Model).DicomFile.MetaData.MediaStorageSopClassUid == WellKnownASNs.BreastTomosynthesisImageStorage)
              {
                  var mammo = ((DicomFileDocument)dicomImage.Model).GetIOD<MammographyImageModuleIOD>();
                  var multiframe = ((DicomFileDocument)dicomImage.Model).GetIOD<MultiFrameFunctionalGroupsModuleIOD>();

                  _laterality = mammo.ImageLaterality;

                  // Image Laterality takes priority. Only when it is blank is the laterality of
                  // the first Frame Anatomy item in the first shared functional group used. If
                  // both are blank, Render skips drawing because it also checks laterality.
                  if (string.IsNullOrWhiteSpace(_laterality) && multiframe.HasSharedFunctionalGroupsSequence)
                  {
                      var sharedGroup = multiframe.SharedFunctionalGroupsSequence.FirstOrDefault();
                      if (sharedGroup != null)
                      {
                          var anatomyMacro = sharedGroup.FrameAnatomySequence.FirstOrDefault();
                          if (anatomyMacro != null)
                          {
                              _laterality = anatomyMacro.FrameLaterality;
                          }
                      }
                  }

                  _mammoType = MammoType.None;
                  // Both the short view names and the coded values are accepted for each view.
                  if (mammo.ViewCodeSequence.CodeValue == "CC" || mammo.ViewCodeSequence.CodeValue == "R-10242")
                  {
                      _mammoType = MammoType.CC;
                  }
                  else if (mammo.ViewCodeSequence.CodeValue == "MLO" || mammo.ViewCodeSequence.CodeValue == "R-10226")
                  {
                      _mammoType = MammoType.MLO;
                  }
              }
              else
              {
                  _canRender = false;
              }
        }

        public void Render(IGraphicsRenderer g, int frameNumber, Rectangle destRect, uint slabThickness, LabelsPadding labelsPadding)
        {
            RenderNavIcon(g, frameNumber, destRect, slabThickness, labelsPadding);
        }

        /// <summary>
        /// Renders a secondary label that shows a breast diagram, where the frame is. It is only rendered for Mammo Tomosynthesis images.
        /// </summary>
        ///
        /// <param name="g">Graphics</param>
        /// <param name="frameNumber">Current frame.</param>
        /// <param name="surfaceRect">Surface's dimensions</param>
        private void RenderNavIcon(IGraphicsRenderer g, int frameNumber, Rectangle surfaceRect, uint slabThickness, LabelsPadding labelsPadding)
        {
            // The comparison ignores case, so "l" and "L" both count as left. Any other value,
            // including null, takes the right-hand branches.
            var isLeftLaterality = string.Compare(_laterality, "L", true) == 0;

            if(_canRender)
            {
              int offsetFromBottom = 5;
              int offsetFromScreenEdge = 0;

              if (!string.IsNullOrWhiteSpace(_laterality))
              {
                  Bitmap bitmapSkeleton = null;
                  float lineTop = 0, lineBottom = 1;
                  string frontLabel = "", backLabel = "";
                  // Slab top and bottom as fractions of the stack. Example: frame 10 of 50 with
                  // slab thickness 5 gives 0.2 and 0.3. A slab reaching past the last frame gives
                  // a bottom fraction above 1.
                  var framePercTop = (float)frameNumber / (float)_numFrames;
                  var framePercBottom = (float)(frameNumber + slabThickness) / (float)_numFrames;

                  // Each view picks the left or right diagram by laterality. It also sets a
                  // vertical band of the diagram (37%–80% or 32%–70% of its height) for the lines,
                  // and the end labels drawn at the top and bottom.
                  if (_mammoType == MammoType.CC)
                  {
                      //SET BITMAP SKELETON
                      if (isLeftLaterality)
                      {
                          bitmapSkeleton = _mloBitmapLeft;
                      }
                      else
                      {
                          bitmapSkeleton = _mloBitmapRight;
                      }

                      //SET LINE POSITION AND LABELS
                      lineTop = _bitmapSize.Height * 0.37f;
                      lineBottom = _bitmapSize.Height * 0.80f;
                      frontLabel = "S";
                      backLabel = "I";

                      // A negative z step means the frames run the other way, so both fractions
                      // are mirrored: 0.2 and 0.3 become 0.8 and 0.7.
                      if (_framesDirection.z < 0)
                      {
                          framePercTop = 1f - framePercTop;
                          framePercBottom = 1f - framePercBottom;
                      }
                  }
                  else if (_mammoType == MammoType.MLO)
                  {
                      //SET BITMAP SKELETON
                      if (isLeftLaterality)
                      {
                          bitmapSkeleton = _ccBitmapLeft;

                          // In this view, mirroring depends on the x direction and on the side:
                          // left is mirrored when x decreases, right when x increases.
                          if (_framesDirection.x < 0)
                          {
                              framePercTop = 1f - framePercTop;
                              framePercBottom = 1f - framePercBottom;
                          }
                      }
                      else
                      {
                          bitmapSkeleton = _ccBitmapRight;

                          if (_framesDirection.x > 0)
                          {
                              framePercTop = 1f - framePercTop;
                              framePercBottom = 1f - framePercBottom;
                          }
                      }

                      //SET LINE POSITION AND LABELS
                      lineTop = _bitmapSize.Height * 0.32f;
                      lineBottom = _bitmapSize.Height * 0.70f;
                      frontLabel = "M";
                      backLabel = "L";
                  }

                  // Icon width is one twelfth of the viewport width, and height follows the
                  // diagram's aspect ratio. Example: a 1200-pixel viewport gives 100×100, while a
                  // 480-pixel one gives 40, which is raised to the 50-pixel minimum for 50×50.
                  float aspectPercentage = 1f / 12f;
                  int minimumWidthPx = 50;
                  float aspectRatio = (float)_bitmapSize.Height / _bitmapSize.Width;

                  //SET THE SIZE OF THE BITMAP
                  var iconSize = new Size((int)Math.Round(surfaceRect.Width * aspectPercentage), (int)Math.Round(surfaceRect.Width * aspectPercentage * aspectRatio));
                  if (iconSize.Width < minimumWidthPx)
                  {
                      iconSize.Width = minimumWidthPx;
                      iconSize.Height = (int)Math.Round(minimumWidthPx * aspectRatio);
                  }
                  else if (iconSize.Height < minimumWidthPx)
                  {
                      // Reached only when width met the minimum but height did not, which needs an
                      // aspect ratio below 1. Height is raised to 50 and width is recomputed from
                      // the ratio.
                      iconSize.Height = minimumWidthPx;
                      iconSize.Width = (int)Math.Round(minimumWidthPx / aspectRatio);
                  }

                  //SET THE POSITION OF THE BITMAP
                  if (isLeftLaterality)
                  {
                      // RENDER ON RIGHT
                      offsetFromScreenEdge = surfaceRect.X + surfaceRect.Width - (iconSize.Width + offsetFromBottom + (labelsPadding != null ? labelsPadding.BottomRight.X : 0));
                  }
                  else
                  {
                      // RENDER ON LEFT
                      offsetFromScreenEdge = (labelsPadding != null ? labelsPadding.BottomLeft.X : 0) + offsetFromBottom;
                  }

                  // offsetFromBottom also serves as the horizontal margin. Left-laterality images
                  // put the icon in the bottom-right corner inside any right padding; others put
                  // it in the bottom-left after any left padding. The icon's bottom edge sits 5
                  // pixels above the viewport's.
                  var destinationRect = new Rectangle(offsetFromScreenEdge, surfaceRect.Y + surfaceRect.Height - (iconSize.Height + offsetFromBottom), iconSize.Width, iconSize.Height);

                  //TRANSLATE
                  var iconTransformMatrix = new System.Drawing.Drawing2D.Matrix();
                  // Translate followed by Scale means diagram coordinates are scaled first and
                  // then moved to the destination corner. Points given in 100×100 diagram space
                  // therefore land inside destinationRect, and the TransformPoints calls below
                  // rely on the same mapping.
                  iconTransformMatrix.Translate(destinationRect.X, destinationRect.Y);
                  iconTransformMatrix.Scale(iconSize.Width / (float)_bitmapSize.Width, iconSize.Height / (float)_bitmapSize.Height);

                  //RENDER THE BITMAP
                  var parameters = new DrawImageParameters(
                      bitmapSkeleton,
                      destinationRect,
                      new Rectangle(new Point(0, 0), _bitmapSize),
                      GraphicsUnit.Pixel,
                      iconTransformMatrix,
                      PixelPadding.Empty
                      );
                  g.DrawOverlayImage(parameters);

                  //TRANSLATE POINTS OF TEXT
                  var pointsInText = new PointF[2];
                  // The front label is anchored at the diagram's top centre and the back label one
                  // default-font height above its bottom, so both fall inside the icon after
                  // transformation.
                  pointsInText[0] = new PointF(_bitmapSize.Width / 2, 0);
                  pointsInText[1] = new PointF(_bitmapSize.Width / 2, _bitmapSize.Height - SystemFonts.DefaultFont.Height);
                  iconTransformMatrix.TransformPoints(pointsInText);

                  //RENDER TEXT
                  g.DrawString(frontLabel, SystemFonts.DefaultFont, Brushes.White, pointsInText[0]);
                  g.DrawString(backLabel, SystemFonts.DefaultFont, Brushes.White, pointsInText[1]);

                  //SET POINTS OF FRAME LINE INDICATORS
                  float lineHeight = lineBottom - lineTop;
                  // Maps the fractions into the band. Example for CC on a 100-pixel diagram: the
                  // band is 37 to 80 (height 43), so fractions 0.2 and 0.3 give lines at 45.6 and
                  // 49.9. lineBottom is computed first because the next line overwrites lineTop.
                  lineBottom = lineTop + lineHeight * framePercBottom;
                  lineTop = lineTop + lineHeight * framePercTop;

                  //TRANSLATE POINTS OF FRAME LINE INDICATORS
                  var pointsInLine = new PointF[2];
                  pointsInLine[0] = new PointF(0, lineTop);
                  pointsInLine[1] = new PointF(_bitmapSize.Width, lineTop);
                  iconTransformMatrix.TransformPoints(pointsInLine);

                  //RENDER THE FRAME LINE INDICATORS
                  g.DrawLine(Pens.LightGray, pointsInLine);

                  // The second line, marking the slab's far edge, is drawn only for slabs thicker
                  // than one frame.
                  if (slabThickness > 1)
                  {
                      pointsInLine = new PointF[2];
                      pointsInLine[0] = new PointF(0, lineBottom);
                      pointsInLine[1] = new PointF(_bitmapSize.Width, lineBottom);
                      iconTransformMatrix.TransformPoints(pointsInLine);

                      //RENDER THE FRAME LINE INDICATORS
                      g.DrawLine(Pens.LightGray, pointsInLine);
                  }

                  //UPDATE LABELS PADDING
                  if (labelsPadding != null)
                  {
                      // The padding on the icon's side grows by the icon width plus 10 pixels. The
                      // caller's object is changed in place, so anything drawn later in that
                      // corner starts past the icon.
                      if (isLeftLaterality)
                      {
                          labelsPadding.BottomRight.X += iconSize.Width + (offsetFromBottom * 2);
                      }
                      else
                      {
                          labelsPadding.BottomLeft.X += iconSize.Width + (offsetFromBottom * 2);
                      }
                  }
              }
            }
        }
    }
}
