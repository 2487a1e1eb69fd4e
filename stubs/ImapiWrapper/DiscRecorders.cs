// Stand-in for ImapiWrapper's DiscRecorders, the recorders IMAPI v1 enumerates, and DiscRecorder, one
// device with its media details (MediaDetails, MediaFlags). No recorder is attached here.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ImapiWrapper
{
    public class DiscRecorders : IEnumerable<DiscRecorder>
    {
        private readonly List<DiscRecorder> _recorders = new List<DiscRecorder>();

        public int Count
        {
            get { return _recorders.Count; }
        }

        public DiscRecorder ActiveDiscRecorder { get; set; }

        public IEnumerator<DiscRecorder> GetEnumerator()
        {
            return _recorders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DiscRecorder
    {
        private const int IMAPI_E_DEVICE_NOTPRESENT = unchecked((int)0x80040213);

        public void OpenExclusive()
        {
            throw new COMException("The disc recorder is not present", IMAPI_E_DEVICE_NOTPRESENT);
        }

        public void CloseExclusive()
        {
        }

        public MediaDetails GetMediaDetails()
        {
            // Returns blank details (no media, zero blocks) without asking a device; the wrapper
            // reads them from the recorder.
            return new MediaDetails();
        }
    }

    public class MediaDetails
    {
        public bool MediaPresent { get; set; }
        public int FreeBlocks { get; set; }
        public int Sessions { get; set; }
        public MediaFlags MediaFlags { get; set; }
    }

    [System.Flags]
    public enum MediaFlags
    {
        None = 0,
        Blank = 0x1,
        Rw = 0x2,
        Writable = 0x4,
        FormatUnusableByImapi = 0x8
    }
}
