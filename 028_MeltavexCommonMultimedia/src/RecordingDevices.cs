/*
 * Reads the default recording device's microphone line through the Windows mixer wrapper and
 * copies its volume range, mute, selection and active state into a plain MicrophoneSettings
 * object. MicrophoneSettings only carries values. Its Contains flags record whether the line
 * exposes each control, so callers should check them before relying on Volume, Mute or Selected.
 * LoadDefaultMicSettings returns null when no microphone line is found or when any mixer call
 * throws.
 */
namespace Meltavex.Common.Multimedia
{
    using Meltavex.Common.Multimedia.WindowsMixer;
    using System;
    using System.Runtime.CompilerServices;


    public class MicrophoneSettings
    {
        public int Volume { get; set; }

        public int VolumeMin { get; set; }

        public int VolumeMax { get; set; }

        public bool Mute { get; set; }

        public bool Selected { get; set; }

        public bool Active { get; set; }

        public bool ContainsVolume { get; set; }

        public bool ContainsMute { get; set; }

        public bool ContainsSelected { get; set; }
    }

	public class RecordingDevices
	{
		public static MicrophoneSettings LoadDefaultMicSettings()
		{
            MicrophoneSettings result = null;
            try
            {
			    using (Mixer mixer = new Mixer(MixerType.Recording))
                {
                    mixer.DeviceId = -1; // set device ID to -1 to get the default 
                    MixerLines mixerLines = mixer.UserLines;
                    // The loop does not stop at the first match, so if several lines are
                    // microphones, the last one's values are returned.
                    for (int i = 0; i < mixerLines.Count; i++)
                    {
                        MixerLine mixerLine = mixerLines[i];
                        if (mixerLine.ComponentType == MIXERLINE_COMPONENTTYPE.SRC_MICROPHONE)
                        {
                            result = new MicrophoneSettings();
                            int volume = 0;
                            // A line without exactly two channels is read once, without choosing a
                            // channel.
                            if (mixerLine.Channels != 2)
                            {
                                volume = mixerLine.Volume;
                            }
                            else
                            {
                                // A stereo line reports its louder side: left 30000 and right
                                // 42000 give 42000, and equal values take the right.
                                mixerLine.Channel = Channel.Left;
                                int volLeft = mixerLine.Volume;
                                mixerLine.Channel = Channel.Right;
                                int volRight = mixerLine.Volume;
                                if (volLeft > volRight)
                                {
                                    volume = volLeft;
                                }
                                else
                                {
                                    volume = volRight;
                                }
                            }
                            result.Volume = volume;
                            result.VolumeMin = mixerLine.VolumeMin;
                            result.VolumeMax = mixerLine.VolumeMax;
                            result.Mute = mixerLine.Mute;
                            result.Selected = mixerLine.Selected;
                            result.ContainsVolume = mixerLine.ContainsVolume;
                            result.ContainsMute = mixerLine.ContainsMute;
                            result.ContainsSelected = mixerLine.ContainsSelected;
                            result.Active = mixerLine.Active;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one that leaves the result only partly filled, is
                // reported as null instead of being passed on.
                result = null;
            }
			return result;
		}
	}
}
