/*
 * Supplies image box controls for hanging-protocol editing: every Create call returns a new
 * HPEditImageBox built with the HangingProtocolEditorMode passed to the constructor, so all boxes
 * from one factory share that mode.
 */
using System;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Interfaces;

namespace Meltavex.Pacs.HangingProtocol.Factories
{
    internal sealed class EditingImageBoxControlFactory : IImageBoxControlFactory
    {
        private readonly HangingProtocolEditorMode _editorMode;

        public EditingImageBoxControlFactory(HangingProtocolEditorMode editorMode)
        {
            _editorMode = editorMode;
        }

        public ImageBoxControl Create(Guid uid)
        {
            return new HPEditImageBox(_editorMode);
        }
    }
}
