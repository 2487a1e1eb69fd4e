namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    /// <summary>
    /// A summary of how a particular reformation (MPR/MIP/volume) is oriented.   
    /// </summary>
    public enum ImagePlane
    {        
        /// <summary>
        /// Unknown is 0, the value a plane that is never set reads as.
        /// </summary>
        Unknown,    // Unable to describe the set of images.
        Transverse, // Like a CT slice.
        Coronal,    // Front/Back oriented.
        Sagittal,   // Left/Right oriented.
        /// <summary>
        /// Oblique covers any plane that is not orthogonal.
        /// </summary>
        Oblique,    // Weird/Not orthogonal.
    }
}
