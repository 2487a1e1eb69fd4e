/*
 * Defines an unnamed, session-bound WCF contract that stores DICOM data from raw bytes, from
 * chunked partial uploads, from a file name or from a folder, with an overwrite flag on each
 * store. Its operation names are full strings that include the namespace and interface.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
	[ServiceContract(SessionMode=SessionMode.Required)]
	public interface IDatasetProcessor
    {
        /// <summary>
        /// The whole file arrives as one byte array.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProcessor.StoreFileData")]
        void StoreFileData(byte[] filedata, bool overWriteExisting);

        /// <summary>
        /// Each chunk travels with a guid string and a PartialDatasetStage value. Because the
        /// contract requires sessions, successive calls run in the same client session.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProcessor.StorePartial")]
        void StorePartial(string guid, byte[] partialfiledata, bool overWriteExisting, PartialDatasetStage stage);

        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProcessor.StoreFilename")]
        void StoreFilename(string filename, bool overWriteExisting);

        /// <summary>
        /// The recursive flag controls whether subfolders are processed as well.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProcessor.StoreFolder")]
        void StoreFolder(string foldername, bool recursive, bool overWriteExisting);

        /// <summary>
        /// Takes and returns nothing.
        /// </summary>
        [OperationContract(Name = "Meltavex.PACS.Services.IDatasetProcessor.Test")]
        void Test();
    }
}
