/*
 * Describes storage configurations. StorageType is the serializable record that IStorage saves,
 * and StorageTypeInfo is the plain record its lookups return. Records can be found by ID, by kind
 * or by usage. Type and Usage are held as raw bytes, so callers cast the byte-backed StorageTypes
 * and StorageUsage enums to and from them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meltavex.Storage
{
    #region Enums

    [DataContract]
    public enum StorageTypes : byte
    {
        MeltavexFile = 0,
        Dell = 1,
        Dicom = 2,
        MeltavexHighSpeed = 3,
        DicomPassThrough = 4,
        MeltavexExchange = 5,
        ObjectStore = 6
    }

    [DataContract]
    public enum StorageUsage : byte
    {
        ServerLTA = 0,
        ClientDS = 1
    }
    #endregion

    #region Interface

    public interface IStorage
    {
        StorageTypeInfo GetStorageByID(byte storageID);

        List<StorageTypeInfo> GetStorageByType(StorageTypes storageType);

        List<StorageTypeInfo> GetAllStorageTypes();

        /// <summary>
        /// Takes the DataContract StorageType, while the lookups return StorageTypeInfo.
        /// </summary>
        void SaveStorageType(StorageType storageType);

        List<StorageTypeInfo> GetStorageByUsage(StorageUsage usage);
    }

    public interface IStorageTypeInfo
    {
        /// <summary>
        /// Unlike both classes, this interface declares no MinStudyAge.
        /// </summary>
        byte ID { get; set; }
        string Name { get; set; }
        byte Type { get; set; }
        string Description { get; set; }
        string Context { get; set; }
        bool HandlesDisasterRecovery { get; set; }
        bool ReadOnly { get; set; }
        byte Usage { get; set; }
        bool CatalogStudies { get; set; }
    }

    #endregion

    #region Data Type

    [Serializable]
    [DataContract]
    public class StorageType
    {
        /// <summary>
        /// Every property in this class is a DataMember, so DataContractSerializer includes all
        /// ten.
        /// </summary>
        [DataMember]
        public virtual byte ID { get; set; }

        [DataMember]
        public virtual byte Type { get; set; }

        [DataMember]
        public virtual string Description { get; set; }

        [DataMember]
        public virtual string Context { get; set; }

        [DataMember]
        public virtual bool HandlesDisasterRecovery { get; set; }

        [DataMember]
        public virtual bool ReadOnly { get; set; }

        [DataMember]
        public virtual byte Usage { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual int MinStudyAge { get; set; }

        [DataMember]
        public virtual bool CatalogStudies { get; set; }

    }

    [Serializable]
    public class StorageTypeInfo
    {
        public byte ID { get; set; }
        public string Name { get; set; }
        public byte Type { get; set; }
        public string Description { get; set; }
        public string Context { get; set; }
        public bool HandlesDisasterRecovery { get; set; }
        public bool ReadOnly { get; set; }
        public byte Usage { get; set; }
        public int MinStudyAge { get; set; }
        public bool CatalogStudies { get; set; }
    }

    #endregion
}
