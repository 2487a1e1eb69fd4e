/*
 * Advise with an importer events sink must come before LoadImages, which asks that sink for each
 * UID's pixel data and adds the length of any byte array it returns to the count MemoryUsage
 * reports, until ClearContent empties the UIDs and resets that count.
 */
using System.Collections.Generic;

// Stand-in for the Voxar 3D ActiveX engine control (an outside 3D renderer, not served by any
// registry). A renderer: it keeps the properties the viewer sets, the images it imports and the
// advised sinks, and draws nothing.
namespace Voxar3D_ActiveX_Client
{
    public class Voxar3DVisual : IPvControl2, IPvVisual2, IPvImageImporter3, IPvAutomation2
    {
        private readonly Dictionary<uint, object[]> _properties = new Dictionary<uint, object[]>();
        private readonly Dictionary<int, object> _sinks = new Dictionary<int, object>();
        private readonly List<string> _loadedUids = new List<string>();
        private IPvImageImporterEvents _importerEvents;
        private int _nextCookie = 1;
        private uint _memoryUsage;

        public int Window { get; private set; }

        public void Create(int window, int main_window, out IPvMethodResult method_result00)
        {
            Window = window;
            method_result00 = null;
        }

        public void Handle(uint message, int wparam, int lparam, out bool handled, out IPvMethodResult method_result00)
        {
            handled = false;
            method_result00 = null;
        }

        public void ClearContent(out IPvMethodResult method_result00)
        {
            _loadedUids.Clear();
            _memoryUsage = 0;
            method_result00 = null;
        }

        public void MemoryUsage(out uint memoryUsageBytes, out IPvMethodResult method_result00)
        {
            memoryUsageBytes = _memoryUsage;
            method_result00 = null;
        }

        public void ProgressDrawState(out bool needMoreTime, out IPvMethodResult method_result00)
        {
            needMoreTime = false;
            method_result00 = null;
        }

        public void Advise(object adviseInterface, string adviseInterfaceType, uint adviseFlags, out int adviseCookie, out IPvMethodResult method_result00)
        {
            adviseCookie = _nextCookie++;
            _sinks[adviseCookie] = adviseInterface;
            method_result00 = null;
        }

        public void UnAdvise(int cookie, out IPvMethodResult method_result00)
        {
            _sinks.Remove(cookie);
            method_result00 = null;
        }

        /// <summary>
        /// Asks the advised importer events for each image, as the engine does, and keeps its UID.
        /// </summary>
        public void LoadImages(ref string[] uids, eImageImportMode importMode, IPvCompoundOperation progressCallBack00, bool suppressDialogs, out IPvMethodResult method_result00)
        {
            method_result00 = null;
            if (uids == null || _importerEvents == null)
                return;
            foreach (string uid in uids)
            {
                object image;
                bool includesMetaHeader;
                eEndian endian;
                eDicomEncoding encoding;
                _importerEvents.GetImage(uid, eImageImportGetImageType.PIXEL_DATA, out image, out includesMetaHeader, out endian, out encoding);
                byte[] bytes = image as byte[];
                if (bytes != null)
                    _memoryUsage += (uint)bytes.Length;
                _loadedUids.Add(uid);
            }
        }

        public void Advise(IPvImageImporterEvents importerEvents, out IPvMethodResult method_result00)
        {
            _importerEvents = importerEvents;
            method_result00 = null;
        }

        public void UnAdvise(out IPvMethodResult method_result00)
        {
            _importerEvents = null;
            method_result00 = null;
        }

        /// <summary>
        /// A set keeps the values, a get hands back the kept ones (in argsOut, as the engine does),
        /// a command changes nothing.
        /// </summary>
        public void Invoke(uint dispAction, uint dispId, ref object[] argsIn, out object[] argsOut, out IPvMethodResult method_result00)
        {
            argsOut = null;
            method_result00 = null;
            if (dispAction == (uint)MessageType.MESSAGE_SET_PROPERTY)
                _properties[dispId] = argsIn;
            else if (dispAction == (uint)MessageType.MESSAGE_GET_PROPERTY)
                _properties.TryGetValue(dispId, out argsOut);
        }

        public void GetDispatchStatus(uint dispId, out eDispStatus dispStatus, out IPvMethodResult method_result00)
        {
            dispStatus = eDispStatus.DISP_STATUS_IN_CONTEXT_ENABLED;
            method_result00 = null;
        }
    }
}
