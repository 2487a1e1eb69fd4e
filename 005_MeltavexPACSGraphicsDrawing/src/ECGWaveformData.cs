/*
 * Holds a multi-channel ECG waveform: a list of channels, each with its own sample list and
 * calibration values, plus frequency, duration and channel-count values for the whole waveform.
 * Callers build a channel with createChannel and add it to Channels, then read channels back by
 * index. NumberofChannels is set on its own; nothing here updates it when Channels changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>   ECG waveform data. </summary>

    public class ECGWaveformData
    {
        public ECGWaveformData()
        {

            // Starting with an empty list lets the index getters answer before any channel is
            // added.
            _channels = new List<WaveformChannel>();
        }
        public class WaveformChannel
        {
            public WaveformChannel()
            {

                // Samples starts empty so callers can append values straight away.
                Samples = new List<Single>();
             }
         #region public Params
            public String label { get; set; }

            /// <summary>
            /// This is a public field, so callers can replace the whole list.
            /// </summary>
            public List<Single> Samples;

            public Single ChannelBaseline { get; set; }

            public Single ChannelSensitivity { get; set; }

            public Single ChannelSensitivityCorrectionFactor { get; set; }

            public String[] NotchFilter { get; set; }

            public String[] Filter { get; set; }
         #endregion public Params
        }

        private List<WaveformChannel> _channels;

        /// <summary>
        /// If Channels is set to null, both index getters throw when they read its Count.
        /// </summary>
        public List<WaveformChannel> Channels { get => _channels; set => _channels = value; }

        public int NumberofChannels { get; set; }

        /// <summary>   The sample frequency. </summary>
        ///
        /// <value> The sample frequency (in hertz) of the ECG Waveform in Multiplex Group. </value>

        public float SampleFrequency { get;set; }

        public float DurationSeconds { get; set; }

        /// <summary>   Gets or sets the waveform originality. </summary>
        /// <value> The waveform originality. </value>

        public string WaveformOriginality { get; set; }

        #region Public Methods

        public WaveformChannel createChannel()
        {
            return new WaveformChannel();
        }
        /// <summary>
        /// The caller gets the channel's live list, so edits change the stored samples. An index at
        /// or past Count gives null, for example i = 12 with 12 channels. A negative index passes
        /// the check, and the list indexer then throws.
        /// </summary>
        public List<float> getSamplesAt(int i)
        {
            if (i < _channels.Count)
            {
                return _channels[i].Samples;
            }
            return null;
        }
        /// <summary>
        /// An index out of range gives a new channel that isn't in Channels, so anything written to
        /// it isn't stored. A negative index throws, as in getSamplesAt.
        /// </summary>
        public WaveformChannel getChannelAt(int i)
        {
            if (i < _channels.Count)
            {
                return _channels[i];
            }
            return new WaveformChannel();
        }
        #endregion Public Method


    }
}
