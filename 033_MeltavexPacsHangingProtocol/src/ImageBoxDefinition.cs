/*
 * Holds the layout and display settings of one image box: its number, position and scale
 * rectangles, layout and zoom settings, tile grid and justification, cine playback options, and 3D
 * rendering and reformatting choices. Every setting except SpatialScale starts with an explicit
 * default. Clone builds a new instance from the current values, and Equals compares them by value.
 * All members are plain fields behind get/set properties with no checking, so any value, including
 * zero or negative sizes, is accepted as given.
 */
using System;
using System.Drawing;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol {
  public class ImageBoxDefinition : ICloneable {
    #region Private Members

    private uint m_Number;
    private RectangleF m_SpatialPosition;
    private RectangleF m_SpatialScale;
    private ImageBoxLayoutType m_LayoutType;
    private Guid m_LayoutViewUID = Guid.Empty;
    private ZoomType m_ZoomType;
    private float m_ZoomLevel;
    private bool m_ShowScale;
    private Size m_TileDimensions;
    private ImageBoxScrollDirection m_ScrollDirection;
    private DisplaySetJustification m_TileHorizontalJustification;
    private DisplaySetJustification m_TileVerticalJustification;
    private bool m_AutoStartCine;
    private bool m_UseDicomFrameRate;
    private int m_SlabThickness;
    private CinePlaybackSequencing m_PreferredPlaybackSequencing;
    private uint m_RecommendedDisplayFrameRate;
    private ImageBox3DRenderingType m_Rendering3DType;
    private ImageBoxReformattingOperation m_ReformattingOperation;

    #endregion Private Members

    #region Public Methods

    /// <summary>
    /// Defaults: number 1, a position rectangle at (0,0) with width and height 1, tiled layout,
    /// zoom to fit at level 1.0, a 1 by 1 tile grid, horizontal scrolling and centred tiles. Cine
    /// starts automatically using the DICOM frame rate, with 30 as the recommended rate and looping
    /// playback. Slab thickness is 0, with MIP rendering and MPR reformatting.
    /// </summary>
    public ImageBoxDefinition() {
      Number = 1;
      SpatialPosition = new RectangleF(0, 0, 1, 1);
      LayoutType = ImageBoxLayoutType.Tiled;

      this.ZoomType = ZoomType.ToFit;
      ZoomLevel = 1.00F;

      ShowScale = false;

      TileDimensions = new Size(1, 1);
      ScrollDirection = ImageBoxScrollDirection.Horizontal;
      TileHorizontalJustification = DisplaySetJustification.Center;
      TileVerticalJustification = DisplaySetJustification.Center;
      AutoStartCine = true;
      UseDicomFrameRate = true;
      RecommendedDisplayFrameRate = 30;
      PreferredPlaybackSequencing = CinePlaybackSequencing.Looping;
      SlabThickness = 0;
      Rendering3DType = ImageBox3DRenderingType.MIP;
      ReformattingOperation = ImageBoxReformattingOperation.MPR;
    }

    #region Getters/Setters

    public uint Number {
      get { return m_Number; }
      set { m_Number = value; }
    }

    public RectangleF SpatialPosition {
      get { return m_SpatialPosition; }
      set { m_SpatialPosition = value; }
    }

    /// <summary>
    /// Optional Offset and scale for pan and zoom or transform
    /// </summary>
    public RectangleF SpatialScale {
      get { return m_SpatialScale; }
      set { m_SpatialScale = value; }
    }

    public ImageBoxLayoutType LayoutType {
      get { return m_LayoutType; }
      set { m_LayoutType = value; }
    }

    public Guid LayoutViewUID {
      get { return m_LayoutViewUID; }
      set { m_LayoutViewUID = value; }
    }

    public ZoomType ZoomType {
      get { return m_ZoomType; }
      set { m_ZoomType = value; }
    }

    /// <summary>
    /// Compared with exact float equality in Equals, so levels that differ only by rounding make
    /// two boxes unequal.
    /// </summary>
    public float ZoomLevel {
      get { return m_ZoomLevel; }

      set { m_ZoomLevel = value; }
    }

    public bool ShowScale {
      get { return m_ShowScale; }
      set { m_ShowScale = value; }
    }

    public Size TileDimensions {
      get { return m_TileDimensions; }

      set { m_TileDimensions = value; }
    }

    public ImageBoxScrollDirection ScrollDirection {
      get { return m_ScrollDirection; }
      set { m_ScrollDirection = value; }
    }

    public DisplaySetJustification TileHorizontalJustification {
      get { return m_TileHorizontalJustification; }
      set { m_TileHorizontalJustification = value; }
    }

    public DisplaySetJustification TileVerticalJustification {
      get { return m_TileVerticalJustification; }
      set { m_TileVerticalJustification = value; }
    }

    public bool AutoStartCine {
      get { return m_AutoStartCine; }
      set { m_AutoStartCine = value; }
    }

    public bool UseDicomFrameRate {
      get { return m_UseDicomFrameRate; }
      set { m_UseDicomFrameRate = value; }
    }

    public int SlabThickness {
      get { return m_SlabThickness; }
      set { m_SlabThickness = value; }
    }

    public CinePlaybackSequencing PreferredPlaybackSequencing {
      get { return m_PreferredPlaybackSequencing; }
      set { m_PreferredPlaybackSequencing = value; }
    }

    public uint RecommendedDisplayFrameRate {
      get { return m_RecommendedDisplayFrameRate; }
      set { m_RecommendedDisplayFrameRate = value; }
    }

    public ImageBox3DRenderingType Rendering3DType {
      get { return m_Rendering3DType; }
      set { m_Rendering3DType = value; }
    }

    public ImageBoxReformattingOperation ReformattingOperation {
      get { return m_ReformattingOperation; }
      set { m_ReformattingOperation = value; }
    }

    #endregion Getters/Setters

    /// <summary>
    /// SpatialPosition and TileDimensions are rebuilt from their components. Both are structs, so
    /// plain assignment would give the same independent copy.
    /// </summary>
    public ImageBoxDefinition Clone() {

      var newImageBox = new ImageBoxDefinition() {
        Number = this.Number,
        SpatialPosition = new RectangleF(this.SpatialPosition.X, this.SpatialPosition.Y, this.SpatialPosition.Width, this.SpatialPosition.Height),
        LayoutType = this.LayoutType,
        LayoutViewUID = this.LayoutViewUID,
        ZoomType = this.ZoomType,
        ZoomLevel = this.ZoomLevel,
        ShowScale = this.ShowScale,
        TileDimensions = new Size(this.TileDimensions.Width, this.TileDimensions.Height),
        ScrollDirection = this.ScrollDirection,
        TileHorizontalJustification = this.TileHorizontalJustification,
        TileVerticalJustification = this.TileVerticalJustification,
        AutoStartCine = this.AutoStartCine,
        UseDicomFrameRate = this.UseDicomFrameRate,
        PreferredPlaybackSequencing = this.PreferredPlaybackSequencing,
        RecommendedDisplayFrameRate = this.RecommendedDisplayFrameRate,
        Rendering3DType = this.Rendering3DType,
        ReformattingOperation = this.ReformattingOperation,
        SlabThickness = this.SlabThickness
      };

      return newImageBox;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    public override bool Equals(object obj) {
      return Equals(obj as ImageBoxDefinition);
    }

    /// <summary>
    /// Returns true for the same reference and false for null. Otherwise the listed settings must
    /// all match exactly, with RectangleF, Size and Guid compared by their own value equality.
    /// </summary>
    public bool Equals(ImageBoxDefinition obj) {
      var isEqual = base.Equals(obj);
      if (isEqual == false && obj != null) {
        isEqual = (
         this.Number == obj.Number &&
         this.SpatialPosition == obj.SpatialPosition &&
         this.LayoutType == obj.LayoutType &&
         this.LayoutViewUID == obj.LayoutViewUID &&
         this.ZoomType == obj.ZoomType &&
         this.ZoomLevel == obj.ZoomLevel &&
         this.ShowScale == obj.ShowScale &&
         this.TileDimensions == obj.TileDimensions &&
         this.ScrollDirection == obj.ScrollDirection &&
         this.TileHorizontalJustification == obj.TileHorizontalJustification &&
         this.TileVerticalJustification == obj.TileVerticalJustification &&
         this.AutoStartCine == obj.AutoStartCine &&
         this.UseDicomFrameRate == obj.UseDicomFrameRate &&
         this.PreferredPlaybackSequencing == obj.PreferredPlaybackSequencing &&
         this.RecommendedDisplayFrameRate == obj.RecommendedDisplayFrameRate &&
         this.Rendering3DType == obj.Rendering3DType &&
         this.ReformattingOperation == obj.ReformattingOperation
         );
      }

      return isEqual;
    }

    /// <summary>
    /// Casting to object keeps the null tests from calling this operator recursively.
    /// </summary>
    public static bool operator ==(ImageBoxDefinition lhs, ImageBoxDefinition rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs == null;
      }
      else {
        result = lhs.Equals(rhs);
      }

      return result;
    }

    /// <summary>
    /// Always the negation of ==.
    /// </summary>
    public static bool operator !=(ImageBoxDefinition lhs, ImageBoxDefinition rhs) {
      bool result = false;
      if ((object)lhs == null) {
        result = (object)rhs != null;
      }
      else {
        result = !lhs.Equals(rhs);
      }

      return result;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    #endregion Public Methods
  }
}
