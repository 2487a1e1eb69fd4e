using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer.Loaders;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    /// <summary>
    /// An object that plays its frames as a cine loop.
    /// </summary>
    public interface ICineable
    {
        /// <summary>
        /// Frame indices run from 0 up to NumFrames - 1.
        /// </summary>
        void SetFrame(int frame);

        /// <summary>
        /// Returns the number of cine frames.
        /// </summary>
        int NumFrames { get; }

        /// <summary>
        /// Gets the current frame being displayed.
        /// </summary>
        int CurrentFrame { get; }
        
        /// <summary>
        /// Returns loaders for frames not yet loaded, so cine playback can fetch them ahead of
        /// display.
        /// </summary>
        List<DicomViewLoader> GetFramesToLoad();

        /// <summary>
        /// Event to register with if you have to do something when the cine objects
        /// frames change out.
        /// </summary>
        event System.Action FramesChanged;
    }
}
