/*
 * Holds the outcome of a negotiated association: AE titles, implementation identifiers and maximum
 * PDU sizes for host and peer, the asynchronous window, and the accepted services.
 * ConformantOnAcceptHandler fills it in. InitiatorACSE then routes each incoming PDV through
 * GetService(int) using the PDV's context id. Dispose clears and nulls the service map, so no
 * lookup or AddService can follow it.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    //Retains all of the information relating to a successfully established association
    public sealed class Association : IDisposable
    {
        string peerAETitle;
        string hostAETitle;
        Uid peerImplementationUID;
        Uid hostImplementationUID;
        string peerImplementationVersionName;
        string hostImplementationVersionName;
        ushort invoke;
        ushort perform;
        uint peerMaxPDUSize;
        uint hostMaxPDUSize;
        /// <summary>
        /// Keyed by presentation context id, one service per id.
        /// </summary>
        Dictionary<int, DicomService> acceptedServices;

        public Association()
        {
            acceptedServices = new Dictionary<int, DicomService>();
        }

        public string PeerAETitle
        {
            get { return peerAETitle; }
            set { peerAETitle = value; }
        }

        public string HostAETitle
        {
            get { return hostAETitle; }
            set { hostAETitle = value; }
        }

        public Uid PeerImplementationUID
        {
            get { return peerImplementationUID; }
            set { peerImplementationUID = value; }
        }

        public Uid HostImplementationUID
        {
            get { return hostImplementationUID; }
            set { hostImplementationUID = value; }
        }

        public string PeerImplementationVersionName
        {
            get { return peerImplementationVersionName; }
            set { peerImplementationVersionName = value; }
        }

        public string HostImplementationVersionName
        {
            get { return hostImplementationVersionName; }
            set { hostImplementationVersionName = value; }
        }

        public ushort Invoke
        {
            get { return invoke; }
            set { invoke = value; }
        }

        public ushort Perform
        {
            get { return perform; }
            set { perform = value; }
        }

        public uint PeerMaxPDUSize
        {
            get { return peerMaxPDUSize; }
            set { peerMaxPDUSize = value; }
        }

        public uint HostMaxPDUSize
        {
            get { return hostMaxPDUSize; }
            set { hostMaxPDUSize = value; }
        }

        public Dictionary<int, DicomService> AcceptedServices
        {
            get { return acceptedServices; }
        }

        /// <summary>
        /// Linear scan returning the first service whose abstract syntax and accepted transfer
        /// syntax both match, or null if none does; both sides are cast to Uid before comparing.
        /// </summary>
        public DicomService GetService(AbstractSyntax asn, TransferSyntax tsn) 
        {
            foreach (DicomService service in acceptedServices.Values) 
            {
                if ((Uid)service.Asn == (Uid)asn && (Uid)service.AcceptedTsn == (Uid)tsn) 
                {
                    return service;
                }
            }
            return null;
        }
        
        public DicomService GetService(int pci) 
        {
            // Unlike the other overload, an unknown id throws KeyNotFoundException rather than
            // returning null.
            return acceptedServices[pci];
        }

        public void AddService(DicomService service, int pci) 
        {
            // Dictionary.Add throws ArgumentException if the id is already registered.
            acceptedServices.Add(pci, service);
        }

        public void Dispose()
        {
            // The null check lets Dispose run a second time without failing.
            if (acceptedServices != null) 
            {
                acceptedServices.Clear();
            }
            acceptedServices = null;
            hostImplementationUID = null;
            peerImplementationUID = null;
        }
    }


}
