namespace Meltavex.Pacs.SeriesStudyPresenter.Interfaces
{
    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.Common;
    using Meltavex.Pacs.DicomViewer.Interfaces;
    using Meltavex.Pacs.ComponentModel;
    using Meltavex.Pacs.HangingProtocol;
    using Meltavex.PACS.Services;
    using Meltavex.Pacs.SeriesStudyPresenter.Models;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Authentication;
    using System.Windows;
    using System.Windows.Forms;

    /// <summary>
    /// This is the exposed mechanism for other plugins to get access to
    /// a centralized location for HangingProtocols.
    /// </summary>
    internal interface IHangingProtocolManagerService : Meltavex.Pacs.HangingProtocol.IHangingProtocolManagerService 
    {
        #region Methods

        /// <summary>
        /// Convenience accessor for the HPManager's settings (pass through property).
        /// </summary>
        Settings Settings { get; set; }

        /// <summary>
        /// Other plugins can add a DynamicImageBoxControlExternalDisplayProvider
        /// in the hanging protocol file so that it's used to create an external display.
        /// </summary>
        IList<Meltavex.Libraries.Viewer.Extensions.IExternalDisplayProvider> ExternalDisplayProviders { get; }

        /// <summary>
        /// Finds a hanging protocol that matches modality and study description (loading if needed)        
        /// </summary>
        /// <param name="matchHP">hanging protocol to match</param>
        /// <returns>matching HangingProtocol, null if none found</returns>
        HangingProtocol FindHangingProtocolMatchingModalityAndStudyDescription(HangingProtocol matchHP);     

        #endregion
    }
}
