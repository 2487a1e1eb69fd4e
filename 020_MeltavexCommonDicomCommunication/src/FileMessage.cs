using System;
using System.IO;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{

	/// <summary>
	/// FileMessage is a specialized Message class, handling DICOM messages that are large enough.
	/// </summary>
	public sealed class FileMessage : Message
	{
		public FileStream fstream;
		DicomFile dfile;

		public FileMessage( MessageType mtype, TransferSyntax tsn, byte pci ) : base( tsn, pci )
		{
			type = mtype;
		}
		#region Virtual method
		/// <summary>
		/// The PDU Data from the remote peer is handled here, this method
		/// provide a default way for the large message to be received.
		/// It is called by the Association
		/// </summary>
		/// <param name="pdv">The PDV recieved</param>
		public override void OnRecieve(Pdv pdv)
		{
			if (pdv == null)
				throw new ArgumentNullException ("pdv");

			// write data 
			pdv.Position = 6;
			BinaryReader br = new BinaryReader(pdv); 
			fstream.Write(br.ReadBytes((int)pdv.Size - 2), 0, (int)pdv.Size - 2);
	
			//is the PDV complete?
			if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast) 
			{
				fstream.Close();
				return;
			}
			else if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) 
			//a command set carrying a status is a response (confirmation),
			//otherwise the message is an indication.
			{
				// The message type is decided only after the last command fragment, once the whole
				// command set is present.
				if (CommandSet.Exists (VrDictionary.Tags.Status)) 
				{
					type = MessageType.Confirmation;
				} 
				else 
				{
					type = MessageType.Indication;
				}
			}
		}

        public override void Close()
        {
            try
            {
                // Each step is wrapped in its own try, so a failure in the base close or the
                // dataset dispose still lets the file be deleted.
                base.Close();
                if (this.dfile != null)
                {
                    this.dfile.Dispose();
                    this.dfile = null;
                }
            }
            catch (Exception ex)
            { }

            try
            {
                // This runs again because the first block may have thrown before the dataset file
                // was released, and that file must be released before the spool file can be
                // deleted.
                if (this.dfile != null)
                {
                    this.dfile.Dispose();
                    this.dfile = null;
                }
                if (fstream != null)
                {
                    // The name is captured before closing; it is needed for deletion after the
                    // stream is closed.
                    string n = fstream.Name;
                    fstream.Close();
                    File.Delete(n);
                }
            }
            catch (Exception ex)
            {

            }
        }

        public override ElementList DataSet
        {
            get
            {
                // The file is parsed lazily on first access and then cached until Close. It is
                // read by name from the spool file, so it should be read only after the last data
                // fragment has closed the stream.
                if (this.dfile == null)
                {
                    this.dfile = new DicomFile();
                    this.dfile.PrivateDictionary = privateDictionary;
                    // The transfer syntax comes from the negotiated one and not from the file,
                    // because the spooled data has no file meta header to state it.
                    this.dfile.MetaData.Tsn = Tsn;
                    this.dfile.VRToggle = toggleVR;

                    this.dfile.Open(fstream.Name, true);
                }
                return this.dfile.DataSet;
            }
        }
        #endregion

    }
}
