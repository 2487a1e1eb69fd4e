/*
 * Mammography presenter preferences. They start at version 0 with auto-advance and
 * skip-missing-content both on. The hanging protocol sequence is created on first read and cannot
 * be replaced, only changed in place.
 */
using Meltavex.Pacs.MammographyStudyPresenter.Models;

namespace Meltavex.Pacs.PacsViewer
{
    public sealed class MammoPresenterPreferences
    {
        private HangingProtocolSequence _hangingProtocolSequence;

        public MammoPresenterPreferences()
        {
            PreferenceVersion = 0;
            AutoAdvanceToNextOrPreviousHangingProtocol = true;
            SkipHangingProtocolsWithMissingContent = true;
        }

        public double PreferenceVersion { get; set; }

        public bool AutoAdvanceToNextOrPreviousHangingProtocol { get; set; }

        public bool SkipHangingProtocolsWithMissingContent { get; set; }

        public HangingProtocolSequence HangingProtocolSequence
        {
            get
            {
                if (_hangingProtocolSequence == null)
                {
                    _hangingProtocolSequence = new HangingProtocolSequence();
                }

                return _hangingProtocolSequence;
            }
        }
    }
}
