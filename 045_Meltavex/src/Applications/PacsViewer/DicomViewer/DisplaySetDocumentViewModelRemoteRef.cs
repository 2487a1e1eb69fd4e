/*
 * Forwards a cross-localization request to the tiled image box that shows one display set, finding
 * and caching that box when the display set's current image box is not tiled; a null target or no
 * matching box means nothing happens.
 */
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    class DisplaySetDocumentViewModelRemoteRef
    {
        private DisplaySetDocumentViewModel _target;

        public DisplaySetDocumentViewModelRemoteRef(DisplaySetDocumentViewModel target)
        {
            _target = target;
        }

        public void DoCrossLocalize(List<ImageDicomFileDocumentViewModel> images)
        {
            if (_target != null)
            {
                TiledImageBox tiledImageBox = this._target.CurrentImageBox as TiledImageBox;
                // When the current box is not tiled, the active workspace's lightboxes are
                // searched in order; the first tiled box found for the target whose display set
                // has no remote references becomes the target's current box, so later calls skip
                // this search.
                if (tiledImageBox == null)
                {
                    foreach (LightBox lightbox in App.Instance.MainForm.DicomViewer.ActiveWorkspace.Lightboxes)
                    {
                        tiledImageBox = lightbox.FindTiledImageBox(this._target);
                        if (tiledImageBox != null && !tiledImageBox.DisplaySetDocument.RemoteReferences.Any<DisplaySetDocumentViewModelRemoteRef>())
                        {
                            this._target.CurrentImageBox = tiledImageBox;
                            break;
                        }
                    }
                }
                if (tiledImageBox != null)
                {
                    tiledImageBox.CrossLocalize(images);
                }
            }
        }
    }
}
