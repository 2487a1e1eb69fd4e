using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.RegularExpressions;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for DICOM Abstract Syntax
    /// </summary>
    [Serializable()]
    [DataContract]
    public class AbstractSyntax
    {
        /// <summary>
        /// In this type and the other [DataContract] types, only members marked [DataMember] are
        /// serialized. A new property without the attribute is silently dropped between client and
        /// server.
        /// </summary>
        [DataMember]
        public virtual string UID { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for  Anatomic Location   
    /// </summary>
    [Serializable()]
    [DataContract]
    public class AnatomicLocation
    {
        /// <summary>
        /// The trailing comments give the database column types. An int written to OrganSystem
        /// outside the smallint range of -32768 to 32767 will not fit that column.
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; } //integer NOT NULL,
        [DataMember]
        public virtual int OrganSystem { get; set; } //smallint,
        [DataMember]
        public virtual string Name { get; set; } //text
    }

    /// <summary>
    /// Wrapper for  Archive Operations Info   
    /// </summary>
    [Serializable]
    [DataContract]
    public class ArchiveOperationsInfo
    {
        /// <summary>
        /// Int64 identifier. Zero is the default for an instance that has not been assigned one.
        /// </summary>
        [DataMember]
        public Int64 ID { get; set; }

        [DataMember]
        public DateTime DateAdded { get; set; }

        [DataMember]
        public string Operation { get; set; }

        [DataMember]
        public string OperationID { get; set; }

        /// <summary>
        /// A plain int counter. Nothing here bounds it or resets it.
        /// </summary>
        [DataMember]
        public int NumAttempts { get; set; }

        [DataMember]
        public string Context { get; set; }

        /// <summary>
        /// Nullable, so a record that has no retry date serializes as null rather than
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public Nullable<DateTime> LastRetryDate { get; set; }

    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Teaching file constants
    /// </summary>
    public class TeachingFileConstants
    {
        #region Public Fields

        /// <summary>
        /// Variable to store the teaching file group
        /// </summary>
        public const string TeachingFileGroup = "TeachingFile";
        #endregion
    }


}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Critical Finding
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Classe de wrapper pour Critical Finding
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class CriticalFinding
    {
        /// <summary>
        /// The empty subclass CriticalFindingInfo inherits these members. Its serialized data
        /// includes them under this base contract, while its own type name is distinct, so both
        /// sides must know the derived type.
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }
        [DataMember]
        public virtual string Name { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Datasets Critical Findings
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Classe de wrapper pour Datasets Critical Findings
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DatasetsCriticalFinding
    {
        [DataMember]
        public virtual int ID { get; set; }
        /// <summary>
        /// Int64 to match Dataset.ID, which this value refers to. It is narrower types that would
        /// overflow for large identifiers.
        /// </summary>
        [DataMember]
        public virtual Int64 Dataset { get; set; }
        [DataMember]
        public virtual string Finding { get; set; }
        [DataMember]
        public virtual int UserID { get; set; }
        [DataMember]
        public virtual DateTime ModifiedDate { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for DatasetsCriticalFindings
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les Datasets des critical findings.
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DatasetsCriticalFindingsInfo
    {
        /// <summary>
        /// Uses Int32 and Int64 explicitly. These are the same types as int and long in
        /// DatasetsCriticalFinding, so the values are compatible although the member order and
        /// extras differ.
        /// </summary>
        [DataMember]
        public Int32 ID { get; set; }
        [DataMember]
        public Int64 Dataset { get; set; }
        [DataMember]
        public string Finding { get; set; }
        [DataMember]
        public Int32 UserID { get; set; }
        [DataMember]
        public DateTime ModifiedDate { get; set; }
        /// <summary>
        /// InstanceUID and SeriesUID carry explicit Order values. The serializer writes members
        /// without Order first, in alphabetical order, and then these two, so they always come last
        /// in the serialized form.
        /// </summary>
        private string _InstanceUID;
        /// <summary xml:lang="en">
        /// Dicom InstanceUID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SOPInstanceUID d'un dataset Dicom.
        /// </summaryfr>
        [DataMember(Order = 6)]
        public string InstanceUID
        {
            get { return _InstanceUID; }
            set
            {
                // The equality check only skips assigning an equal string. The result is the same
                // as a plain assignment, and null is accepted.
                if (_InstanceUID != value)
                {
                    _InstanceUID = value;
                }
            }
        }
        private string _SeriesUID;
        /// <summary xml:lang="en">
        /// Dicom series UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SeriesInstanceUID d'un dataset Dicom.
        /// </summaryfr>
        [DataMember(Order = 7)]
        public string SeriesUID
        {
            get { return _SeriesUID; }
            set
            {
                // Same equality-guarded assignment as InstanceUID. Null is accepted.
                if (_SeriesUID != value)
                {
                    _SeriesUID = value;
                }
            }
        }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for dataset uid information.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DatasetUIDInfo
    {
        /// <summary xml:lang="en">
        /// Dicom Patient ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Dicom Patient ID
        /// </summaryfr>
        [DataMember]
        public string PatientID { get; set; }

        /// <summary xml:lang="en">
        /// Dicom Patient Group
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Dicom Patient Group
        /// </summaryfr>
        [DataMember]
        public string PatientGroup { get; set; }

        /// <summary xml:lang="en">
        /// Study UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Study UID
        /// </summaryfr>
        [DataMember]
        public string StudyUID { get; set; }

        /// <summary xml:lang="en">
        /// Series UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier unique de la série
        /// </summaryfr>
        [DataMember]
        public string SeriesUID { get; set; }

        /// <summary xml:lang="en">
        /// Image modality
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Modalité de l'image
        /// </summaryfr>
        [DataMember]
        public string Modality { get; set; }

        /// <summary xml:lang="en">
        /// Sequence number
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numéro de séquence
        /// </summaryfr>
        [DataMember]
        public int InstanceNumber { get; set; }

        /// <summary xml:lang="en">
        /// Image unique ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier unique globalement de l'image
        /// </summaryfr>
        [DataMember]
        public string InstanceUID { get; set; }

        /// <summary xml:lang="en">
        /// Modified date
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date modifiée
        /// </summaryfr>
        [DataMember]
        public DateTime ModifiedDate { get; set;}

        /// <summary xml:lang="en">
        /// Internal reference to the physical location
        /// </summary>
        [DataMember]
        public Int64? StorageReference {get; set;}
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for Dicom Label Info
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DicomLabel
    {
        /// <summary>
        /// Stored as Int64 so that the full unsigned 32-bit tag range fits in a signed column and
        /// on the wire. Because it is private, the serialized member name is "m_DicomTag", and
        /// renaming it changes the contract. Callers use DicomTag instead.
        /// </summary>
        [DataMember]
        private Int64 m_DicomTag { get; set; }

        /// <summary>
        /// Modality and Name are plain strings with no validation.
        /// </summary>
        [DataMember]
        public virtual string Modality { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual string Label { get; set; }

        /// <summary>
        /// Private backing value for Level, serialized as a plain int under the member name
        /// "m_Level". Renaming it changes the contract just as renaming m_DicomTag would.
        /// </summary>
        [DataMember]
        private int m_Level { get; set; }

        /// <summary>
        /// Widening from uint to Int64 on set never loses data, so values from 0 to 4294967295
        /// round-trip unchanged. On get, a stored value above uint.MaxValue or below zero keeps
        /// only its low 32 bits in the default unchecked context. For example, 4294967296 reads
        /// back as 0.
        /// </summary>
        public uint DicomTag
        {
            get { return (uint)m_DicomTag; }
            set { m_DicomTag = value; }
        }

        /// <summary>
        /// The int is cast to DicomLabelLevel with no range check, so a number with no matching
        /// enum member comes back as an unnamed enum value rather than failing.
        /// </summary>
        public DicomLabelLevel Level
        {
            get { return (DicomLabelLevel)m_Level; }
            set { m_Level = (int)value; }
        }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for Dicom Label Info
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DicomLabelInfo
    {
        /// <summary>
        /// Holds the same value as DicomLabel's private m_DicomTag but under the name "DicomTag".
        /// The two types are therefore not interchangeable on the wire even though their data
        /// match.
        /// </summary>
        [DataMember]
        public Int64 DicomTag { get; set; }

        [DataMember]
        public string Modality { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Label { get; set; }

        /// <summary>
        /// Raw int form of DicomLabelLevel. No conversion or validation happens here.
        /// </summary>
        [DataMember]
        public int Level { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Dicom Series Response Info.
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les series DICOM
    /// </summaryfr>
    [Serializable()]
    [DataContract]

    public class DicomSeriesResponseInfo
    {
        /// <summary xml:lang="en">
        /// Study Instance UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// UID de l'étude (Study Instance UID)
        /// </summaryfr>
        [DataMember]
        public string StudyUID { get; set; }
        /// <summary xml:lang="en">
        /// Series Instance UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// UID de la serie (Sereis Instance UID)
        /// </summaryfr>
        [DataMember]
        public string SeriesUID { get; set; }
        /// <summary xml:lang="en">
        /// Series ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifiant de la serie
        /// </summaryfr>
        [DataMember]
        public string SeriesID { get; set; }
        /// <summary xml:lang="en">
        /// Series Modality
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Modality de la serie
        /// </summaryfr>
        [DataMember]
        public string SeriesModality { get; set; }
        /// <summary xml:lang="en">
        /// Series Description
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Description de la serie
        /// </summaryfr>
        [DataMember]
        public string SeriesDescription { get; set; }
        /// <summary xml:lang="en">
        /// Number of images
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nombre d'images
        /// </summaryfr>
        [DataMember]
        public int NumImagesInSeries { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for Dicom Source Information
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DicomSource
    {
        /// <summary>
        /// The empty subclass DicomSourceInfo serializes these inherited members unchanged under
        /// its own type name.
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }
        [DataMember]
        public virtual string AETitle { get; set; }
        [DataMember]
        public virtual string Name { get; set; }
        [DataMember]

        public virtual string Address { get; set; }
        /// <summary>
        /// Port is an int with no range check, so values outside 0 to 65535 pass through.
        /// </summary>
        [DataMember]
        public virtual int Port { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for DICOM Study Information.
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les etudes DICOM
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DicomStudyResponseInfo
    {
        /// <summary xml:lang="en">
        /// Patient ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du patient
        /// </summaryfr>
        [DataMember]
        public string PatientID { get; set; }
        /// <summary xml:lang="en">
        /// Patient Group
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Groupe du patient
        /// </summaryfr>
        [DataMember]
        public string PatientGroup { get; set; }
        /// <summary xml:lang="en">
        /// Last Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom du patient
        /// </summaryfr>
        [DataMember]
        public string LastName { get; set; }
        /// <summary xml:lang="en">
        /// First Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Prénom du patient
        /// </summaryfr>
        [DataMember]
        public string FirstName { get; set; }
        /// <summary xml:lang="en">
        /// Birth Time
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de naissance du patient
        /// </summaryfr>
        [DataMember]
        public DateTime? BirthTime { get; set; }
        /// <summary xml:lang="en">
        /// Gender
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Sexe du patient
        /// </summaryfr>
        [DataMember]
        public string Gender { get; set; }
        /// <summary xml:lang="en">
        /// Study Id
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifiant de l'etude
        /// </summaryfr>
        [DataMember]
        public string StudyID { get; set; }
        /// <summary xml:lang="en">
        /// Study Unique Id
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier unique de l'étude
        /// </summaryfr>
        [DataMember]
        public string StudyUID { get; set; }
        /// <summary xml:lang="en">
        /// Accession  Number
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numéro de l'examen
        /// </summaryfr>
        [DataMember]
        public string Accession { get; set; }
        /// <summary xml:lang="en">
        /// Institution name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom de l'établissement
        /// </summaryfr>
        [DataMember]
        public string Institution { get; set; }
        /// <summary xml:lang="en">
        /// Site ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du site
        /// </summaryfr>
        [DataMember]
        public string SiteCode { get; set; }
        /// <summary xml:lang="en">
        /// Study Date
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de l'étude
        /// </summaryfr>
        [DataMember]
        public DateTime StudyDate { get; set; }
        /// <summary xml:lang="en">
        /// Modality
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Modalité
        /// </summaryfr>
        [DataMember]
        public string StudyModality { get; set; }
        /// <summary xml:lang="en">
        /// Anatomical Area
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Aire Anatomique
        /// </summaryfr>
        [DataMember]
        public string AnatomicalArea { get; set; }
        /// <summary xml:lang="en">
        /// Images in Patient
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nombre d'images de chacun des patients
        /// </summaryfr>
        [DataMember]
        public int? NumImagesInPatient { get; set; }
        /// <summary xml:lang="en">
        /// Images in Study
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nombre d'images dans chacune des études
        /// </summaryfr>
        [DataMember]
        public int? NumImagesInStudy { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Difficulty
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Classe de wrapper pour Difficulty
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class Difficulty
    {
        /// <summary>
        /// Plain identifier and description pair with no constraints of its own.
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }
        [DataMember]
        public virtual string Description { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Commitment Request
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Commitment request
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class CommitmentRequest
    {
        /// <summary>
        /// Int64 key. CommitmentRequestReference.CommitmentRequest holds this same value to link
        /// references to their request.
        /// </summary>
        [DataMember]
        public virtual Int64 ID { get; set; }
        [DataMember]
        public virtual string TransactionUID { get; set; }
        /// <summary>
        /// A non-nullable DateTime, as is ExpirationDate, so unset values serialize as
        /// DateTime.MinValue. Nothing here orders expiration after creation.
        /// </summary>
        [DataMember]

        public virtual DateTime CreationDate { get; set; }
        [DataMember]
        public virtual DateTime ExpirationDate { get; set; }
        [DataMember]
        public virtual string AeTitle { get; set; }
        /// <summary>
        /// Raw byte code. Its values are interpreted outside this type and are not validated here.
        /// </summary>
        [DataMember]
        public virtual byte CommitType { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Commitment Request Reference
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Commitment request
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class CommitmentRequestReference
    {
        [DataMember]
        public virtual Int64 ID { get; set; }
        /// <summary>
        /// Holds the ID of the owning CommitmentRequest, not the object itself, so only the number
        /// crosses the wire.
        /// </summary>
        [DataMember]
        public virtual Int64 CommitmentRequest { get; set; }
        [DataMember]
        public virtual string ClassUID { get; set; }
        [DataMember]
        public virtual string InstanceUID { get; set; }
        /// <summary>
        /// Raw byte status code, unvalidated here.
        /// </summary>
        [DataMember]
        public virtual byte Status { get; set; }
        /// <summary>
        /// Nullable, so a reference can exist with no dataset. Readers must handle null before
        /// using it as a Dataset.ID.
        /// </summary>
        [DataMember]
        public virtual Int64? DatasetID { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Database Dataset object 
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les datasets de la base de données 
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class Dataset
    {
        /// <summary xml:lang="en">
        /// Dataset Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du dataset
        /// </summaryfr>
        [DataMember]
        public virtual Int64 ID { get; set; }

        /// <summary xml:lang="en">
        /// SOPInstanceUID of a Dicom dataset.
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SOPInstanceUID d'un dataset Dicom.
        /// </summaryfr>
        [DataMember]
        public virtual string InstanceUID { get; set; }

        /// <summary xml:lang="en">
        /// Series Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier de la série
        /// </summaryfr>
        [DataMember]
        public virtual Int64 Series { get; set; }

        /// <summary xml:lang="en">
        /// Image numerical order within a series
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numeration d'une image dans une serie
        /// </summaryfr>
        [DataMember]
        public virtual Int32 InstanceNumber { get; set; }

        /// <summary xml:lang="en">
        /// Modification date
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de modification
        /// </summaryfr>
        [DataMember]
        public virtual DateTime ModifiedDate { get; set; }

        /// <summary xml:lang="en">
        /// Internal version number used for backwards compatiblity
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numero de version interne pour la compatibilité arrière
        /// </summaryfr>
        [DataMember]
        public virtual byte Version { get; set; }
        /// <summary xml:lang="en">
        /// Has a voice annotation
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// A une annotation vocale
        /// </summaryfr>
        [DataMember]
        public virtual bool HasVoiceAnnotation { get; set; }

        /// <summary xml:lang="en">
        /// Total file size (Hdr + Data + PrivateData). Note that we can
        /// have a dataset of size (0,0) in the headers
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Taille totale du fichier (Hdr + Data + PrivateData). Nous avons
        /// vraisemblablement un dataset de taille (0,0) en en-têtes
        /// </summaryfr>
        [DataMember]
        public virtual Int32? FileSize { get; set; }

        /// <summary xml:lang="en">
        /// Internal reference to the physical location
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Reférence interne à la localisation physique
        /// </summaryfr>
        [DataMember]
        public virtual Int64? StorageReference { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for graphic custom options
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DatasetGraphicOptions
    {
        /// <summary xml:lang="en">
        /// Token defining the graphic to return
        /// </summary>
        [DataMember]
        public DatasetGraphicFormat Format { get; set; }
        /// <summary xml:lang="en">
        /// Token defining the width of the image to return
        /// </summary>
        [DataMember]
        public int Width { get; set; }
        /// <summary xml:lang="en">
        /// Token defining the height of the image to return
        /// </summary>
        [DataMember]
        public int Height { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for CommitmentRequest object 
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les CommitmentRequest de la base de données 
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class CommitmentRequestInfo : CommitmentRequest
    {
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for CommitmentRequestReference object 
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les CommitmentRequestReference de la base de données 
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class CommitmentRequestReferencesInfo : CommitmentRequestReference
    {
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for CriticalFinding object 
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les CriticalFinding de la base de données 
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class CriticalFindingInfo : CriticalFinding
    {
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for dataset reconciliation information.
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour la réconciliation des datasets
    /// </summaryfr>
    [Serializable]
    [DataContract]
    public class DatasetReconciliationInfo
    {
        /// <summary xml:lang="en">
        /// Date of procedure
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de la procédure
        /// </summaryfr>
        [DataMember]
        public DateTime? ProcedureDateStart { get; set; }
        /// <summary xml:lang="en">
        /// Patient ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du patient
        /// </summaryfr>
        [DataMember]
        public string PatientID { get; set; }
        /// <summary xml:lang="en">
        /// First Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Prénom du patient
        /// </summaryfr>
        [DataMember]
        public string FirstName { get; set; }
        /// <summary xml:lang="en">
        /// Last Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom du patient
        /// </summaryfr>
        [DataMember]
        public string LastName { get; set; }
        /// <summary xml:lang="en">
        /// Procedure Text
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom de la procédure
        /// </summaryfr>
        [DataMember]
        public string ProcedureName { get; set; }
        /// <summary xml:lang="en">
        /// Order status
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Statut de la procédure
        /// </summaryfr>
        [DataMember]
        public string Status { get; set; }
        /// <summary xml:lang="en">
        /// Modality
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom de la modality.
        /// </summaryfr>

        [DataMember]
        public string Modality { get; set; }
        /// <summary xml:lang="en">
        /// Accession Number
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numéro d'acquisition
        /// </summaryfr>

        [DataMember]
        public string Accession { get; set; }
        /// <summary xml:lang="en">
        /// Instance UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// UID de l'instance
        /// </summaryfr>

        [DataMember]
        public string InstanceUID { get; set; }
        /// <summary xml:lang="en">
        /// Study UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// UID de l'étude
        /// </summaryfr>

        [DataMember]
        public string StudyUID { get; set; }
        /// <summary xml:lang="en">
        /// Patient has been archived
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Le patient a été archivé
        /// </summaryfr>

        [DataMember]
        public bool Archived { get; set; }
        /// <summary xml:lang="en">
        /// Institution name
        /// </summary> 
        /// <summaryfr xml:lang="fr">
        /// Nom de l'afficilié
        /// </summaryfr>
        [DataMember]
        public string InstitutionalDepartmentName { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for DatasetsCriticalFindings
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les Datasets des critical findings.
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DatasetsCriticalFindingsStudyInfo : DatasetsCriticalFindingsInfo
    {
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for DatasetsRouteRulesStudies
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DatasetsRouteRulesStudiesDestinationsInfo
    {
        /// <summary>
        /// Links a study, a dataset and a destination by identifier. DestinationID matches
        /// Destination.DestinationID and DatasetID matches Dataset.ID.
        /// </summary>
        [DataMember]
        public String StudyUID { get; set; }
        /// <summary>
        /// Byte range limits priority to 0 through 255.
        /// </summary>
        [DataMember]
        public Byte Priority { get; set; }
        [DataMember]
        public Int32 Status { get; set; }
        [DataMember]
        public Int64 DatasetID { get; set; }
        /// <summary>
        /// Counter kept beside Destination.NumTries. Nothing in this type compares the two.
        /// </summary>
        [DataMember]
        public Int32 NumTries { get; set; }
        [DataMember]
        public Int32 DestinationID { get; set; }

    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for DatasetsSeriesAvailabilityInfo
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DatasetsSeriesAvailabilityInfo
    {
        /// <summary xml:lang="en">
        /// Dataset Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du dataset
        /// </summaryfr>
        [DataMember]
        public   Int64 ID { get; set; }

        /// <summary xml:lang="en">
        /// SOPInstanceUID of a Dicom dataset.
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SOPInstanceUID d'un dataset Dicom.
        /// </summaryfr>
        [DataMember]
        public   string InstanceUID { get; set; }

        /// <summary xml:lang="en">
        /// Series Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier de la série
        /// </summaryfr>
        [DataMember]
        public   Int64 Series { get; set; }

        /// <summary xml:lang="en">
        /// Image numerical order within a series
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numeration d'une image dans une serie
        /// </summaryfr>
        [DataMember]
        public   Int32 InstanceNumber { get; set; }

        /// <summary xml:lang="en">
        /// Modification date
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de modification
        /// </summaryfr>
        [DataMember]
        public   DateTime ModifiedDate { get; set; }

        /// <summary xml:lang="en">
        /// Internal version number used for backwards compatiblity
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numero de version interne pour la compatibilité arrière
        /// </summaryfr>
        [DataMember]
        public   Byte Version { get; set; }
        /// <summary xml:lang="en">
        /// Has a voice annotation
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// A une annotation vocale
        /// </summaryfr>
        [DataMember]
        public   bool HasVoiceAnnotation { get; set; }

        /// <summary xml:lang="en">
        /// Total file size (Hdr + Data + PrivateData). Note that we can
        /// have a dataset of size (0,0) in the headers
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Taille totale du fichier (Hdr + Data + PrivateData). Nous avons
        /// vraisemblablement un dataset de taille (0,0) en en-têtes
        /// </summaryfr>
        [DataMember]
        public   Int32? FileSize { get; set; }

        /// <summary xml:lang="en">
        /// Internal reference to the physical location
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Reférence interne à la localisation physique
        /// </summaryfr>
        [DataMember]
        public   Int64? StorageReference { get; set; }

        /// <summary xml:lang="en">
        /// SeriesUID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SeriesUID
        /// </summaryfr>
        [DataMember]
        public string SeriesUID { get; set; }

        /// <summary>
        /// Byte code with the same type as DatasetStatus.Availability. Its meaning is not defined
        /// here.
        /// </summary>
        [DataMember]
        public byte Availability { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for DatasetsSeriesInfo
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DatasetsSeriesInfo
    {
        /// <summary xml:lang="en">
        /// Dataset Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du dataset
        /// </summaryfr>
        [DataMember]
        public   Int64 ID { get; set; }

        /// <summary xml:lang="en">
        /// SOPInstanceUID of a Dicom dataset.
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SOPInstanceUID d'un dataset Dicom.
        /// </summaryfr>
        [DataMember]
        public   string InstanceUID { get; set; }

        /// <summary xml:lang="en">
        /// Series Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier de la série
        /// </summaryfr>
        [DataMember]
        public   Int64 Series { get; set; }

        /// <summary xml:lang="en">
        /// Image numerical order within a series
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numeration d'une image dans une serie
        /// </summaryfr>
        [DataMember]
        public   Int32 InstanceNumber { get; set; }

        /// <summary xml:lang="en">
        /// Modification date
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de modification
        /// </summaryfr>
        [DataMember]
        public   DateTime ModifiedDate { get; set; }

        /// <summary xml:lang="en">
        /// Internal version number used for backwards compatiblity
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numero de version interne pour la compatibilité arrière
        /// </summaryfr>
        [DataMember]
        public   Byte Version { get; set; }
        /// <summary xml:lang="en">
        /// Has a voice annotation
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// A une annotation vocale
        /// </summaryfr>
        [DataMember]
        public   bool HasVoiceAnnotation { get; set; }

        /// <summary xml:lang="en">
        /// Total file size (Hdr + Data + PrivateData). Note that we can
        /// have a dataset of size (0,0) in the headers
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Taille totale du fichier (Hdr + Data + PrivateData). Nous avons
        /// vraisemblablement un dataset de taille (0,0) en en-têtes
        /// </summaryfr>
        [DataMember]
        public   Int32? FileSize { get; set; }

        /// <summary xml:lang="en">
        /// Internal reference to the physical location
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Reférence interne à la localisation physique
        /// </summaryfr>
        [DataMember]
        public   Int64? StorageReference { get; set; }

        /// <summary xml:lang="en">
        /// SeriesUID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SeriesUID
        /// </summaryfr>
        [DataMember]
        public string SeriesUID { get; set; }

        /// <summary xml:lang="en">
        /// StudyUID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// StudyUID
        /// </summaryfr>
        [DataMember]
        public string StudyUID { get; set; }

        /// <summary>
        /// Plain strings and ints with no range checks. Zero Rows, Columns or NumberOfFrames are
        /// accepted as given.
        /// </summary>
        [DataMember]
        public string MIMEType { get; set; }

        /// <summary>
        /// Default is 0 when the sender omits the member.
        /// </summary>
        [DataMember]
        public int SamplesPerPixel { get; set; }

        /// <summary xml:lang="en">
        /// Number of frames of a Dicom dataset
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Number of frames of a Dicom dataset
        /// </summaryfr>
        [DataMember]
        public int NumberOfFrames { get; set; }

        /// <summary xml:lang="en">
        /// Rows of a Dicom dataset
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Rows of a Dicom dataset
        /// </summaryfr>
        [DataMember]
        public int Rows { get; set; }

        /// <summary xml:lang="en">
        /// Columns of a Dicom dataset
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Columns of a Dicom dataset
        /// </summaryfr>
        [DataMember]
        public int Columns { get; set; }
        
        /// <summary xml:lang="en">
        /// BitsAllocated of a Dicom dataset
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// BitsAllocated of a Dicom dataset
        /// </summaryfr>
        [DataMember]
        public int BitsAllocated { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for DatasetsSeriesStorageInfo
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DatasetsSeriesStorageInfo
    {
        /// <summary xml:lang="en">
        /// Dataset Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du dataset
        /// </summaryfr>
        [DataMember]
        public   Int64 ID { get; set; }

        /// <summary xml:lang="en">
        /// SOPInstanceUID of a Dicom dataset.
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SOPInstanceUID d'un dataset Dicom.
        /// </summaryfr>
        [DataMember]
        public   string InstanceUID { get; set; }

        /// <summary xml:lang="en">
        /// Series Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier de la série
        /// </summaryfr>
        [DataMember]
        public   Int64 Series { get; set; }

        /// <summary xml:lang="en">
        /// Image numerical order within a series
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numeration d'une image dans une serie
        /// </summaryfr>
        [DataMember]
        public   Int32 InstanceNumber { get; set; }

        /// <summary xml:lang="en">
        /// Modification date
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de modification
        /// </summaryfr>
        [DataMember]
        public   DateTime ModifiedDate { get; set; }

        /// <summary xml:lang="en">
        /// Internal version number used for backwards compatiblity
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numero de version interne pour la compatibilité arrière
        /// </summaryfr>
        [DataMember]
        public   Byte Version { get; set; }
        /// <summary xml:lang="en">
        /// Has a voice annotation
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// A une annotation vocale
        /// </summaryfr>
        [DataMember]
        public   bool HasVoiceAnnotation { get; set; }

        /// <summary xml:lang="en">
        /// Total file size (Hdr + Data + PrivateData). Note that we can
        /// have a dataset of size (0,0) in the headers
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Taille totale du fichier (Hdr + Data + PrivateData). Nous avons
        /// vraisemblablement un dataset de taille (0,0) en en-têtes
        /// </summaryfr>
        [DataMember]
        public   Int32? FileSize { get; set; }

        /// <summary xml:lang="en">
        /// Internal reference to the physical location
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Reférence interne à la localisation physique
        /// </summaryfr>
        [DataMember]
        public   Int64? StorageReference { get; set; }

        /// <summary xml:lang="en">
        /// SeriesUID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// SeriesUID
        /// </summaryfr>
        [DataMember]
        public string SeriesUID { get; set; }

        /// <summary>
        /// Location is a free string and StorageID is a nullable byte. Null means no storage is
        /// given, and the byte limits identifiers to 0 through 255.
        /// </summary>
        [DataMember]
        public string Location { get; set; }
        [DataMember]
        public Byte? StorageID { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for DatasetStatus object 
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour le datasetsstatus de la base de données 
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DatasetStatus
    {
        /// <summary xml:lang="en">
        /// Dataset Status Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du status du dataset
        /// </summaryfr>
        [DataMember]
        public virtual Int64 ID { get; set; }
        /// <summary xml:lang="en">
        /// Dataset Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du dataset
        /// </summaryfr>
        [DataMember]
        public virtual Int64 Dataset { get; set; }
        /// <summary xml:lang="en">
        /// State of local availability
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Immediatement disponible
        /// </summaryfr>
        [DataMember]
        public virtual Byte Availability { get; set; }
        /// <summary xml:lang="en">
        /// State of archive availability
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Disponible en archive
        /// </summaryfr>
        [DataMember]
        public virtual Boolean Archived { get; set; }

        /// <summary xml:lang="en">
        /// Dataset commited to permanent storage
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Dataset commited to permanent storage
        /// </summaryfr>
        [DataMember]
        public virtual Int16? CommitState { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for DatasetStatus object 
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour le datasetsstatus de la base de données 
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DatasetStatusInfo
    {
        /// <summary xml:lang="en">
        /// Dataset Status Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du status du dataset
        /// </summaryfr>
        [DataMember]
        public Int64 ID { get; set; }
        /// <summary xml:lang="en">
        /// Dataset Identifier
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du dataset
        /// </summaryfr>
        [DataMember]
        public Int64 Dataset { get; set; }
        /// <summary xml:lang="en">
        /// State of local availability
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Immediatement disponible
        /// </summaryfr>
        [DataMember]
        public Byte Availability { get; set; }
        /// <summary xml:lang="en">
        /// State of archive availability
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Disponible en archive
        /// </summaryfr>
        [DataMember]
        public Boolean Archived { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for deleted file information.
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les fichiers supprimés
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DeletedFileInfo
    {
        /// <summary>
        /// Name of the removed file. DeletedDate is a non-nullable DateTime, so an unset value
        /// serializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public DateTime DeletedDate { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for deleted dataset information.
    /// </summary>
    /// <summaryfr xml:lang="fr">
    /// Wrapper pour les datasets supprimés
    /// </summaryfr>
    [Serializable()]
    [DataContract]
    public class DeletedDatasetInfo
    {
        /// <summary xml:lang="en">
        /// Patient ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du patient
        /// </summaryfr>
        [DataMember]
        public string PatientID { get; set; }
        /// <summary xml:lang="en">
        /// Last Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom du patient
        /// </summaryfr>
        [DataMember]
        public string LastName { get; set; }
        /// <summary xml:lang="en">
        /// First Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Prénom du patient
        /// </summaryfr>
        [DataMember]
        public string FirstName { get; set; }
        /// <summary xml:lang="en">
        /// Birth Time
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de naissance du patient
        /// </summaryfr>
        [DataMember]
        public DateTime? BirthTime { get; set; }
        /// <summary xml:lang="en">
        /// Study Unique Id
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier unique de l'étude
        /// </summaryfr>
        [DataMember]
        public string StudyUID { get; set; }
        /// <summary xml:lang="en">
        /// Study Id
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifiant de l'etude
        /// </summaryfr>
        [DataMember]
        public string StudyID { get; set; }
        /// <summary xml:lang="en">
        /// Accession  Number
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numéro de l'examen
        /// </summaryfr>
        [DataMember]
        public string Accession { get; set; }
        /// <summary xml:lang="en">
        /// Site ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du site
        /// </summaryfr>
        [DataMember]
        public string SiteCode { get; set; }
        /// <summary xml:lang="en">
        /// Institution name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom de l'établissement
        /// </summaryfr>
        [DataMember]
        public string Institution { get; set; }
        /// <summary xml:lang="en">
        /// Study Date
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de l'étude
        /// </summaryfr>
        [DataMember]
        public DateTime StudyDate { get; set; }
        /// <summary xml:lang="en">
        /// Study Description
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Description de l'etude
        /// </summaryfr>
        [DataMember]
        public string StudyDescription { get; set; }
        /// <summary xml:lang="en">
        /// Patient Group
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Groupe du patient
        /// </summaryfr>
        [DataMember]
        public string PatientGroup { get; set; }
        /// <summary xml:lang="en">
        /// Series Unique Id
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifiant unique de la serie
        /// </summaryfr>
        [DataMember]
        public string SeriesUID { get; set; }
        /// <summary xml:lang="en">
        /// Series Id
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifiant de la serie
        /// </summaryfr>
        [DataMember]
        public string SeriesID { get; set; }
        /// <summary xml:lang="en">
        /// Modality
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Modalité
        /// </summaryfr>
        [DataMember]
        public string Modality { get; set; }
        /// <summary xml:lang="en">
        /// Description
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Description
        /// </summaryfr>
        [DataMember]
        public string Description { get; set; }
        /// <summary xml:lang="en">
        /// Instance global UID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Indentifier global de l'instance
        /// </summaryfr>
        [DataMember]
        public string InstanceUID { get; set; }
        /// <summary xml:lang="en">
        /// Instance Number
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Numero de l'instance
        /// </summaryfr>
        [DataMember]
        public int InstanceNumber { get; set; }
        /// <summary xml:lang="en">
        /// Restore Point
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Point de restauration
        /// </summaryfr>
        [DataMember]
        public string RestorePoint { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Destination Information
    /// </summary>
    [Serializable()]
    [DataContract]
    public class Destination
    {
        /// <summary>
        /// Int32 identifier that DatasetsRouteRulesStudiesDestinationsInfo.DestinationID refers to.
        /// </summary>
        [DataMember]
        public virtual Int32 DestinationID { get; set; }
        [DataMember]
        public virtual string Name { get; set; }
        [DataMember]
        public virtual string Address { get; set; }
        [DataMember]
        public virtual string AETitle { get; set; }
        [DataMember]
        public virtual Int32 Port { get; set; }
        /// <summary>
        /// Raw byte type code, interpreted outside this class.
        /// </summary>
        [DataMember]
        public virtual Byte Type { get; set; }
        /// <summary>
        /// A plain [DataMember] string, so it travels in every serialized Destination.
        /// </summary>
        [DataMember]
        public virtual string Password { get; set; }
        /// <summary>
        /// NumTries, Frequency and Compression are unbounded ints. Zero and negative values are not
        /// rejected here.
        /// </summary>
        [DataMember]
        public virtual Int32 NumTries { get; set; }
        [DataMember]
        public virtual Int32 Frequency { get; set; }
        [DataMember]
        public virtual Int32 Compression { get; set; }
        /// <summary>
        /// Raw byte status code, unvalidated here.
        /// </summary>
        [DataMember]
        public virtual byte Status { get; set; }
        [DataMember]
        public virtual bool RouteRelated { get; set; }
        [DataMember]
        public virtual string TransferSyntax { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Dicom Dataset Information
    /// </summary>
    [Serializable]
    [DataContract]
    public class DicomDatasetResponseInfo
    {
        /// <summary>
        /// Minimal per-instance reply. Series is referenced by UID here rather than by numeric
        /// identifier.
        /// </summary>
        [DataMember]
        public string SeriesUID { get; set; }
        [DataMember]
        public int InstanceNumber { get; set; }
        [DataMember]
        public string InstanceUID { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary xml:lang="en">
    /// Wrapper for Dicom Patient Information
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DicomPatientResponseInfo
    {
        /// <summary xml:lang="en">
        /// Patient ID
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Identifier du patient
        /// </summaryfr>
        [DataMember]
        public string PatientID { get; set; }
        /// <summary xml:lang="en">
        /// Patient group
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Groupe du patient
        /// </summaryfr>
        [DataMember]
        public string PatientGroup { get; set; }
        /// <summary xml:lang="en">
        /// Last Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nom du patient
        /// </summaryfr>
        [DataMember]
        public string LastName { get; set; }
        /// <summary xml:lang="en">
        /// First Name
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Prénom du patient
        /// </summaryfr>
        [DataMember]
        public string FirstName { get; set; }
        /// <summary xml:lang="en">
        /// Birth Time
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Date de naissance du patient
        /// </summaryfr>
        [DataMember]
        public DateTime? BirthTime { get; set; }
        /// <summary xml:lang="en">
        /// Gender
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Sexe du patient
        /// </summaryfr>
        [DataMember]
        public string Gender { get; set; }
        /// <summary xml:lang="en">
        /// Number of images of the patient
        /// </summary>
        /// <summaryfr xml:lang="fr">
        /// Nombre d'images du patient
        /// </summaryfr>
        [DataMember]
        public int? NumImagesInPatient { get; set; }
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Wrapper for DICOM Source Information
    /// </summary>
    [Serializable()]
    [DataContract]
    public class DicomSourceInfo : DicomSource
    {
    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Only [Serializable] is applied, so every field is serialized. See
    /// ExchangeCacheDatasetInfo.ID for the effect on the wire form.
    /// </summary>
    [Serializable]
    public class ExchangeCacheDatasetInfo
    {
        /// <summary>
        /// This type and ExchangeCachePatientInfo have [Serializable] but no [DataContract]. WCF's
        /// serializer then serializes every field by field name rather than by an opt-in property
        /// list. Adding fields, or replacing auto-properties with hand-written ones, changes the
        /// wire form.
        /// </summary>
        public Int64 ID {get; set;}
        public String InstanceUID {get; set;}
        public Int64 ExchangeCacheSeriesID {get; set;}
        public int InstanceNumber {get; set;}
        public bool HasVoiceAnnotation {get; set;}
        public string MimeType { get; set; }

    }
}
namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Same field-based serialization as ExchangeCacheDatasetInfo. BirthTime is nullable, so a
    /// missing birth date stays null.
    /// </summary>
    [Serializable]
    public class ExchangeCachePatientInfo
    {
        /// <summary>
        /// Every field is serialized here, so no member can be left out by omitting an attribute. A
        /// member is excluded only by marking its field [NonSerialized].
        /// </summary>
        public Int64 ID {get; set;}
        public String PatientID { get; set; }
        public String PatientGroup { get; set; }
        public String LastName { get; set; }
        public String FirstName { get; set; }
        public DateTime? BirthTime { get; set; }
        public String Gender { get; set; }
        public string MiddleName { get; set; }
        /// <summary>
        /// LocalPatientID and LocalPatientGroup sit alongside PatientID and PatientGroup as
        /// separate values. Nothing in this type links the two pairs or keeps them in step.
        /// </summary>
        public string LocalPatientID { get; set; }
        public string LocalPatientGroup { get; set; }
    }
}
