using System.Drawing;

namespace Meltavex.Libraries.Viewer.Extensions.Audio
{
  /// <summary>Handles a change of the recorded mouse position.</summary>
  public delegate void AudioMousePositionChangedHandler(PointF pt);

  /// <summary>Handles saved audio and mouse positions.</summary>
  public delegate void AudioMousePositionsSavedHandler(string fileName, AudioAndMousePosition[] positions);

  /// <summary>Converts client coordinates.</summary>
  public delegate PointF ConvertClientCoordsHandler(Point clientPt);
}
