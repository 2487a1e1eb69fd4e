/*
 * Classic presenter preferences: a flag for auto-saving series descriptions, off by default, and a
 * hanging protocol list created on first read.
 */
using System.Collections.Generic;
using Meltavex.Pacs.SeriesStudyPresenter.Models;

namespace Meltavex.Pacs.PacsViewer
{
    using HangingProtocol = Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol;
    public sealed class ClassicPresenterPreferences
    {
        private List<HangingProtocol> _hangingProtocols;

        public ClassicPresenterPreferences()
        {
            AutoSaveSeriesDescriptionWhenSavingHangingProtocol = false;
        }

        public bool AutoSaveSeriesDescriptionWhenSavingHangingProtocol { get; set; }

        /// <summary>
        /// Get-only and never null. StudyPresenterSettings clears and refills this list in place
        /// during legacy conversion.
        /// </summary>
        public List<HangingProtocol> HangingProtocols
        {
            get
            {
                if (_hangingProtocols == null)
                {
                    _hangingProtocols = new List<HangingProtocol>();
                }
                return _hangingProtocols;
            }
        }
    }
}
