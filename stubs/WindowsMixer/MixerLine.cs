// Stand-in for the Windows audio mixer wrapper (winmm mixer API): a sound device, not present here.
namespace Meltavex.Common.Multimedia.WindowsMixer
{
    /// <summary>
    /// One source line of a mixer, with the volume of each channel.
    /// </summary>
    public class MixerLine
    {
        private readonly int[] _volumes;

        public MixerLine(MIXERLINE_COMPONENTTYPE componentType, int channels, int volumeMin, int volumeMax)
        {
            ComponentType = componentType;
            Channels = channels;
            VolumeMin = volumeMin;
            VolumeMax = volumeMax;
            _volumes = new int[channels + 1];
            ContainsVolume = true;
        }

        public MIXERLINE_COMPONENTTYPE ComponentType { get; private set; }
        public int Channels { get; private set; }
        public Channel Channel { get; set; }
        public int VolumeMin { get; private set; }
        public int VolumeMax { get; private set; }
        public bool Mute { get; set; }
        public bool Selected { get; set; }
        public bool Active { get; set; }
        public bool ContainsVolume { get; set; }
        public bool ContainsMute { get; set; }
        public bool ContainsSelected { get; set; }

        /// <summary>The volume of the current Channel.</summary>
        public int Volume
        {
            get { return _volumes[Channel == Channel.Uniform ? 0 : (int)Channel]; }
            set { _volumes[Channel == Channel.Uniform ? 0 : (int)Channel] = value; }
        }
    }
}
