/*
 * Declares contracts for locating a server by URI and for archive and backup settings with
 * lossy-compression rules and study counts, plus an enum naming optional features.
 */
using System;


namespace Meltavex.PACS.Services
{
  # region Server lookup

  /// <summary>
  /// Implementations expose one settable server address.
  /// </summary>
  public interface IServerLookup
  {
    String ServerURI { get; set; }
  }

  #endregion

  #region Storage Interfaces

  #region Read

  /// <summary>
  /// Members take implicit values 0 through 17 in declaration order, so inserting a member mid-list
  /// changes the number of every member after it.
  /// </summary>
  public enum FeatureListEnum
  {
    UpdateDicomDetailsInStudyTable,
    RemoveDicomLabel,
    InprogressTeachingFiles,
    GetPartialPreferences,
    LimitedPatientGroups,
    SimplifiedFacilitiesInterface,
    SavePreferencePermission,
    AnonymizationServices,
    PreferenceBackup,
    PreferenceSaveAllAtOnce,
    PreferenceGetLastUpdate,
    PreliminaryReports,
    CustomPreliminaryResults,
    CalibrationOverride,
    SearchFilterOverride,
    PacsUserAuthenticationOptions,
    BypassReferringMedicalGroupRestrictions,
    RouteToUserDestinations
  }

  #endregion Storage Interfaces

  public interface IArchiveData
  {
    /// <summary>
    /// Lossy settings are keyed by phase, and compression ratios additionally by modality string.
    /// </summary>
    int ReadLossyDays(int phase);
    void UpdateLossyDays(int phase, int days);
    int ReadLossyCompression(int phase, string modality);
    void UpdateLossyCompression(int phase, string modality, int ratio);
    Boolean EnableLocalOrNetworkBackup { get; set; }
    String BackupIP { get; set; }
    Int32 BackupPort { get; set; }
    Boolean EnableOffsiteBackup { get; set; }
    /// <summary>
    /// Read-only here, unlike the settable CompressArchive below.
    /// </summary>
    Boolean EnableCompression { get; }
    String OffsiteIP { get; set; }
    Int32 OffsitePort { get; set; }
    String ArchiveDICOMIP { get; set; }
    Int32 ArchiveDICOMPort { get; set; }
    String ArchiveDICOMAETitle { get; set; }
    String ArchiveDICOMTransferSyntax { get; set; }
    String ArchiveType { get; set; }

    Boolean DelayBackup { get; set; }
    DateTime BackupDelayStart { get; set; }
    DateTime BackupDelayEnd { get; set; }
    Boolean CompressArchive { get; set; }
    Boolean DelayCompression { get; set; }
    DateTime CompressionDelayStart { get; set; }
    DateTime CompressionDelayEnd { get; set; }
    Boolean EnableMultiSourcePatientMatching { get; set; } // Flag that says if it's OK to match multiple MRNs
    /// <summary>
    /// Counts are returned as 64-bit integers.
    /// </summary>
    Int64 GetStudyCount();
    Int64 GetUnarchivedCount();
    Int64 GetArchivedCount();

    ArchiveStatus ArchiveStatus { get; }
  }

  #endregion Storage Interfaces
}
