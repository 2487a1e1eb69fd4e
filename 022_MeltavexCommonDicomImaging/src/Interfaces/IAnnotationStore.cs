using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Imaging;

namespace Meltavex.Common.DicomImaging.Interfaces
{
  /// <summary>
  /// State-less interface that insert caches annotations information into memory. It supports serialization of DICOM-Composite,
  /// DICOM-3 draw, DICOM-3 text, and custom SDK annotations.
  /// This interface should be used for very simple layer based graphical annotation systems,
  /// for example, the ones used on SR based CAD implementations.
  /// </summary>
  /// <remarks>
  /// The interface supports the following graphical types:
  /// - Points
  /// - PolyLines
  /// - Circles
  /// - Ellipses
  /// - Path
  /// - Text
  /// </remarks>
  public interface IAnnotationStore
  {
    #region Properties

    /// <summary>
    /// Gets the current layer.
    /// </summary>
    String Layer { get; }

    #endregion

    #region Custom Data

    /// <summary>
    /// Stores a serialized custom (default) layer's annotation
    /// </summary>
    /// <param name="serializedAnnotation">Serialized annotation</param>
    /// <param name="dicomFile">Dicom file to serialized custom layer to</param>
    /// <param name="frameNumber">Optional: frame number to serialize into</param>
    /// <param name="layer">Layer to serialize</param>
    /// <exception cref="ArgumentNullException">
    /// If <paramref name="serializedAnnotation"/> or <paramref name="dicomFile"/> is null.
    /// </exception>
    void StoreCustomData(Stream serializedAnnotation, DicomFile dicomFile, Int32? frameNumber, String layer);

    /// <summary>
    /// Stores a serialized custom (default) layer's annotation
    /// </summary>
    /// <param name="serializedAnnotation">Serialized annotation</param>
    /// <param name="sopClassUid">SOP Class UID</param>
    /// <param name="sopInstanceUids">SOP Instance UIDs referenced</param>
    /// <param name="layer">Layer to serialize</param>
    /// <exception cref="ArgumentNullException">
    /// If <paramref name="serializedAnnotation"/> or <paramref name="sopClassUid"/> is null.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// If <paramref name="sopInstanceUids"/> is null or empty.
    /// </exception>
    void StoreCustomData(Stream serializedAnnotation, AbstractSyntax sopClassUid, IEnumerable<Uid> sopInstanceUids, String layer);

    /// <summary>
    /// Gets the serialized custom data if any exists.
    /// </summary>
    /// <remarks>
    /// The result can be checked for a length of 0 to determine if any
    /// data was found to be retrieved from the graphical annotation cache.
    /// </remarks>
    /// <returns>
    /// The custom data as a memory stream, or null if no data was present or could not be serialized.
    /// </returns>
    Stream GetCustomData();

    /// <summary>
    /// Gets the serialized custom data if any exists.
    /// </summary>
    /// <remarks>
    /// The result can be checked for a length of 0 to determine if any
    /// data was found to be retrieved from the graphical annotation cache.
    /// </remarks>
    /// <returns>
    /// The custom data as a byte array, or empty byte array if no data was present or could not be serialized.
    /// </returns>
    byte[] GetCustomDataBytes();

    #endregion

    #region Point Graphic Type

    /// <summary>
    /// Stores a point graphic
    /// </summary>
    /// <param name="point">The point to store</param>
    void StorePointGraphic(PointF point);

    /// <summary>
    /// Gets the point graphics if any exist.
    /// </summary>
    /// <returns>An Enumerable of zero or more points</returns>
    IEnumerable<PointF> GetPointGraphics();

    #endregion

    #region Line Graphic Type

    /// <summary>
    /// Stores a polyline graphic
    /// </summary>
    /// <param name="shape">The polyline to store</param>
    void StorePolylineGraphic(SimplePolyLine shape);

    /// <summary>
    /// Gets the line graphics if any exist.
    /// </summary>
    /// <remarks>Intermediate result should be gathered and added to a list.</remarks>
    /// <returns>An Enumerable of zero or more polylines (line segments)</returns>
    IEnumerable<SimplePolyLine> GetPolylineGraphics();

    #endregion

    #region Circle Graphic Type

    /// <summary>
    /// Stores a circle graphic
    /// </summary>
    /// <param name="circle">The circle to store</param>
    void StoreCircleGraphic(SimpleCircle circle);

    /// <summary>
    /// Gets the circle graphics if any exist.
    /// </summary>
    /// <remarks>Intermediate result should be gathered and added to a list.</remarks>
    /// <returns>An Enumerable of zero or more circles</returns>
    IEnumerable<SimpleCircle> GetCircleGraphics();

    #endregion

    #region Ellipse Graphic Type

    /// <summary>
    /// Stores an ellipse graphic
    /// </summary>
    /// <param name="ellipse">The ellipse to store</param>
    void StoreEllipseGraphic(SimpleEllipse ellipse);

    /// <summary>
    /// Gets the ellipse graphics if any exist.
    /// </summary>
    /// <remarks>Intermediate result should be gathered and added to a list.</remarks>
    /// <returns>An Enumerable of zero or more ellipses</returns>
    IEnumerable<SimpleEllipse> GetEllipseGraphics();

    #endregion

    #region Path Graphic Type

    /// <summary>
    /// Stores a path
    /// </summary>
    /// <param name="path">Path to be stored</param>
    /// <param name="filled">Whether the path is to be filled</param>
    void StorePath(GraphicsPath path, Boolean filled);

    #endregion

    #region Text Graphic Type

    /// <summary>
    /// Stores a text fragment
    /// </summary>
    /// <param name="text">The text to store</param>
    void StoreText(SimpleText text);

    /// <summary>
    /// Gets the text fragments if any exist.
    /// </summary>
    /// <returns>An Enumerable of zero or more text fragments.</returns>
    IEnumerable<SimpleText> GetTexts();

    #endregion
  }
}
