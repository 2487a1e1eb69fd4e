// Stand-in for the Windows audio mixer wrapper (winmm mixer API): a sound device, not present here.
using System.Collections.Generic;

namespace Meltavex.Common.Multimedia.WindowsMixer
{
    /// <summary>The source lines of one mixer device.</summary>
    public class MixerLines
    {
        private readonly List<MixerLine> _lines = new List<MixerLine>();

        public int Count
        {
            get { return _lines.Count; }
        }

        public MixerLine this[int index]
        {
            get { return _lines[index]; }
        }

        public void Add(MixerLine line)
        {
            _lines.Add(line);
        }
    }
}
