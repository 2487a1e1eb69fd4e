using System;
using System.ServiceModel;

namespace Meltavex.PACS.Services.Interfaces {
    /// <summary>
    /// Raised when an image being stored already exists in the system.
    /// </summary>
    [Serializable]
    [Obsolete("This only exists to support 7.x.")]
    public class ExistingImageException : ApplicationException {
        /// <summary>
        /// throw this exception when the image already exists.
        /// </summary>
        public ExistingImageException() : base("This image already exists.") { }
        public ExistingImageException(string msg) : base(msg) { }
        public ExistingImageException(string msg, System.Exception inner) : base(msg, inner) { }
        /// <summary>
        /// Wraps a cause but keeps the same default message as the parameterless constructor.
        /// </summary>
        public ExistingImageException(System.Exception inner) : base("This image already exists.", inner) { }
        /// <summary>
        /// Needed because the type is [Serializable]; without this constructor the runtime cannot
        /// rebuild the exception from serialized data.
        /// </summary>
        public ExistingImageException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This service only exists to support 7.x senders.
    /// </summary>
    [ServiceContract]
    [Obsolete("This only exists to support receiving images from 7.x senders.")]
    public interface IImageProcessor {
        /// <summary>
        /// This method stores a file from a byte datastream to the system
        /// </summary>
        /// <param name="filedata">file datastream</param>
        /// <param name="overWriteExisting">True overwrites anything with the same id in the system</param>
        void Store(Byte[] filedata, Boolean overWriteExisting);

        /// <summary>
        /// This method sends in one part of an image that is split into stages.
        /// </summary>
        /// <param name="guid">guid to provide the split part of the image (used by clients)</param>
        /// <param name="partialfiledata">the bytes of the split image</param>
        /// <param name="overWriteExisting">True overwrites anything with the same id in the system</param>
        /// <param name="stage">the stage of the split image this part belongs to</param>
        void StorePartial(string guid, Byte[] partialfiledata, Boolean overWriteExisting, PartialImageStage stage);

        /// <summary>
        /// This method sends a file to the system by specifying a full path to the system
        /// </summary>
        /// <param name="filename">Full path name to the system</param>
        /// <param name="overWriteExisting">True overwrites anything with the same id in the system</param>
        void Store(String filename, Boolean overWriteExisting);

        /// <summary>
        /// This method stores the files of a folder on the system
        /// </summary>
        /// <param name="foldername">Folder full path</param>
        /// <param name="recursive">True sweeps subdirectories</param>
        /// <param name="overWriteExisting">True overwrites anything with the same id in the system</param>
        void Store(String foldername, bool recursive, Boolean overWriteExisting);

        void Test();
    }

    /// <summary>
    /// Members take implicit values Initial = 0, Intermediate = 1, Final = 2, so inserting or
    /// reordering members changes the numbers behind a stage passed to StorePartial.
    /// </summary>
    public enum PartialImageStage {
        /// <summary>
        /// Declaration order follows the sequence of parts for one guid, from Initial through
        /// Intermediate to Final.
        /// </summary>
        Initial, Intermediate, Final
    }
}
