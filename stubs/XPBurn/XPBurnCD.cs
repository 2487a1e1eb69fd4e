// Stand-in for the XPBurn component (XPBurnCD over Windows XP's ICDBurn/IMAPI): a device. It lists
// the recorder drives of this machine, which are none, so no drive can be chosen and no disc burnt.
using System;
using System.Collections;

namespace XPBurn
{
    public delegate void NotifyCompletionStatus(Exception status);

    public class XPBurnCD : IDisposable
    {
        private readonly ArrayList _recorderDrives = new ArrayList();
        private readonly Hashtable _files = new Hashtable();
        private string _burnerDrive;

        public event NotifyCompletionStatus BurnComplete;

        public ArrayList RecorderDrives
        {
            get { return _recorderDrives; }
        }

        public string BurnerDrive
        {
            get { return _burnerDrive; }
            set
            {
                if (!_recorderDrives.Contains(value))
                    throw new ArgumentException("No recorder drive " + value);
                _burnerDrive = value;
            }
        }

        public XPMediaInfo MediaInfo
        {
            get { return new XPMediaInfo(); }
        }

        public void AddFile(string fileOnHD, string fileOnCD)
        {
            _files[fileOnCD] = fileOnHD;
        }

        public void RecordDisc(bool simulate, bool ejectAfterBurn)
        {
            if (BurnComplete != null)
                BurnComplete(new InvalidOperationException("No recorder drive is selected."));
        }

        public void Dispose()
        {
            _files.Clear();
        }
    }

    public class XPMediaInfo
    {
        public bool isBlank;
    }
}
