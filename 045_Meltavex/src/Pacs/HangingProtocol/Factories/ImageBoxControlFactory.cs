/*
 * Maps a GUID to a newly built image box control: each UID in ImageBoxControlUIDs tested here
 * yields one control type, and any other value yields null. The two MIP/MPR boxes and the fusion
 * box receive the application's MPR preferences right after construction.
 */
using System;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Pacs.HangingProtocol.Factories
{
  internal sealed class ImageBoxControlFactory : IImageBoxControlFactory
  {
    #region IImageBoxControlFactory Members

    /// <inheritdoc />
    public ImageBoxControl Create(Guid uid)
    {
      // Remains null when no UID matches, so callers must handle a null result.
      ImageBoxControl control = null;

      if (uid == ImageBoxControlUIDs.TiledImageBoxUID)
      {
        control = new TiledImageBox();
      }
      else if (uid == ImageBoxControlUIDs.MovieImageBoxUID)
      {
        control = new MovieImageBox();
      }
      else if (uid == ImageBoxControlUIDs.VoxarImageBoxUID)
      {
        // Preferences is set through the MipMprImageBox type, so it must be assigned after
        // construction.
        control = new VoxarImageBox();
        (control as MipMprImageBox).Preferences = App.Instance.Preferences.Mpr;
      }
      else if (uid == ImageBoxControlUIDs.NR3dImageBoxUID)
      {
        control = new NR3dImageBox();
        (control as MipMprImageBox).Preferences = App.Instance.Preferences.Mpr;
      }
      else if (uid == ImageBoxControlUIDs.ImageFusionImageBoxUID)
      {
        control = new ImageFusionBox();
        (control as ImageFusionBox).Preferences = App.Instance.Preferences.Mpr;
      }
      else if (uid == ImageBoxControlUIDs.EcgImageBoxUID)
      {
        control = new ECGImageBox();
      }
      else if (uid == ImageBoxControlUIDs.DocImageBoxUID)
      {
        control = CreateWPFImageBox();
      }

      return control;
    }

    // The document pane hosts WPF: it is made in a method of its own, so that Create loads where WPF
    // is not installed (Mono) for the other panes.
    private static ImageBoxControl CreateWPFImageBox()
    {
      return new WPFImageBox();
    }

    #endregion
  }
}
