/*
 * Builds logging contexts for patient, study, series and instance scope by writing string keys
 * into the inherited Context indexer. Each level chains to the one above, so a SeriesContext holds
 * the patient and study keys plus Series, and an InstanceContext adds Instance on top.
 */
using System;
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.PACS.Services;

/// <summary>
/// Constructors that fill the logging context's patient keys at once. A null argument leaves its key out entirely, but an empty
/// string is still written.
/// </summary>
partial class PatientContext : Context
{
    public PatientContext()
    {
    }

    public PatientContext(string patientGroup, string patientID)
    {
        if (patientGroup != null)
        {
            this["Group"] = patientGroup;
        }

        if (patientID != null)
        {
            this["PID"] = patientID;
        }
    }

    /// <summary>
    /// Runs the two-key constructor first, then adds Name in "Last, First" form when at least one
    /// part is non-null. String.Format renders a null part as empty, so last name "Doe" with a null
    /// first name gives "Doe, ".
    /// </summary>
    public PatientContext(string patientGroup, string patientID, string patientFirstName, string patientLastName)
        : this(patientGroup, patientID)
    {
        if (patientFirstName != null || patientLastName != null)
        {
            this["Name"] = String.Format("{0}, {1}", patientLastName, patientFirstName);
        }
    }
}

partial class StudyContext : PatientContext
{
    public StudyContext()
    {
    }

    /// <summary>
    /// Passes null names, so this overload never writes Name.
    /// </summary>
    public StudyContext(string patientGroup, string patientID, string accession, DateTime? studyDate, string modality)
        : this(patientGroup, patientID, null, null, accession, studyDate, modality)
    {
    }

    public StudyContext(string patientGroup, string patientID, string patientFirstName, string patientLastName, string accession, DateTime? studyDate, string modality)
        : base(patientGroup, patientID, patientFirstName, patientLastName)
    {
        // Unlike the patient keys, modality and accession are skipped when empty as well as when
        // null.
        if (!String.IsNullOrEmpty(modality))
        {
            this["Modality"] = modality;
        }

        if (!String.IsNullOrEmpty(accession))
        {
            this["Accession"] = accession;
        }

        if (studyDate.HasValue)
        {
            // Date and time use the current culture's short patterns, so the text of StudyDate
            // varies with the thread culture.
            this["StudyDate"] = String.Format("{0} {1}", studyDate.Value.ToShortDateString(), studyDate.Value.ToShortTimeString());
        }
    }
}

partial class SeriesContext : StudyContext
{
    public SeriesContext()
    {
    }

    public SeriesContext(string patientGroup, string patientID, string accession, DateTime? studyDate, string seriesModality, string seriesID)
        : base(patientGroup, patientID, accession, studyDate, seriesModality)
    {
        if (!String.IsNullOrEmpty(seriesID))
        {
            this["Series"] = seriesID;
        }
    }

    public SeriesContext(string patientGroup, string patientID, string patientFirstName, string patientLastName, string accession, DateTime? studyDate, string seriesModality, string seriesID)
        : base(patientGroup, patientID, patientFirstName, patientLastName, accession, studyDate, seriesModality)
    {
        if (!String.IsNullOrEmpty(seriesID))
        {
            this["Series"] = seriesID;
        }
    }
}

internal sealed class InstanceContext : SeriesContext
{
    public InstanceContext(string patientGroup, string patientID, string patientFirstName, string patientLastName, string accession, DateTime? studyDate, string seriesModality, string seriesID, int instanceNumber)
        : base(patientGroup, patientID, patientFirstName, patientLastName, accession, studyDate, seriesModality, seriesID)
    {
        // Instance is written unconditionally, and the number is converted with the default int
        // formatting.
        this["Instance"] = instanceNumber.ToString();
    }
}
