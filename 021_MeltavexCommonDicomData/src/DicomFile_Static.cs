namespace Meltavex.Common.DicomData {
    using System;
    using System.IO;

    public partial class DicomFile {
        /// <summary>
        /// Loads an iod from a file that has or doesn't have a preamble.
        /// </summary>
        /// <param name="filename">name of the file</param>
        /// <returns>An instance of the DicomFile class</returns>
        static public DicomFile FromFile(string filename) {
            DicomFile iod = new DicomFile();
            try {
                iod.PrivateDictionary = new PrivateDictionary();
                iod.Open(filename, false);
            }
            catch (Exception e0) {
                iod.VRToggle = true;
                try {
                    iod.Open(filename, false);
                }
                catch {
                    throw e0;
                }
            }
            if (iod.DataSet == null) {
                iod.DataSet = new ElementList();
            }
            return iod;
        }

        /// <summary>
        /// Loads an iod from a MemoryStream object.
        /// </summary>
        /// <param name="stream">the stream to load from</param>
        /// <returns>An instance of the DicomFile class</returns>
        public static DicomFile FromStream (MemoryStream stream) {
			DicomFile iod = new DicomFile();

            try {
                iod.PrivateDictionary = new PrivateDictionary();
				iod.Open ((Stream)stream);
			} catch (Exception e0) {
				try {
					iod.VRToggle = true;
					iod.Open ((Stream)stream);
				} catch {
					throw e0;
				}
			}
			if (iod.DataSet == null) {
				iod.DataSet = new ElementList();
			}
			return iod;
		}

		public static void CleanupTempFolder() {
			foreach (string f in Directory.GetFiles(s_tempFolder, "*.dft")) {
				try {
					File.Delete(f);
				}
				catch (Exception e) {
					System.Diagnostics.Trace.WriteLine(string.Format("Unable to delete orphaned temp file: {0} - {1}.", f, e.Message));
				}
			}
		}
    }
}
