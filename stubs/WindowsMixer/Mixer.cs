// Stand-in for the Windows audio mixer wrapper (winmm mixer API): a sound device. This machine has
// no Windows mixer, so every device opens with no source lines (no microphone).
using System;

namespace Meltavex.Common.Multimedia.WindowsMixer
{
    /// <summary>
    /// One mixer device of the given type; DeviceId -1 is the default device.
    /// </summary>
    public class Mixer : IDisposable
    {
        private readonly MixerLines _userLines = new MixerLines();

        public Mixer(MixerType mixerType)
        {
            MixerType = mixerType;
        }

        public MixerType MixerType { get; private set; }

        public int DeviceId { get; set; }

        /// <summary>The source lines the user can set.</summary>
        public MixerLines UserLines
        {
            get { return _userLines; }
        }

        public void Dispose()
        {
        }
    }
}
