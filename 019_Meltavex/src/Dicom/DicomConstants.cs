using System;
using System.Drawing;

namespace Meltavex.Dicom
{
    /// <summary>
    /// The reformatting operation applied to an image box; Unknown is the default value.
    /// </summary>
    public enum ImageBoxReformattingOperation
    {
        Unknown,

        MPR,

        Rendering_3D,

        Slab,

        Fusion,

        ECG,

        Doc
    }

    /// <summary>
    /// Modality of the acquired data.
    /// </summary>
    public enum Modality
    {
        /// <summary>
        /// Unknown is 0 so a default value means no modality. Names are matched to DICOM codes, so
        /// their spelling matters more than their order.
        /// </summary>
        Unknown,
        BD,
        CR,
        CT,
        MR,
        NM,
        US,
        OT,
        BI,
        CD,
        DD,
        DG,
        ES,
        LS,
        PT,
        RG,
        ST,
        TG,
        XA,
        RF,
        RTIMAGE,
        RTDOSE,
        RTSTRUCT,
        RTPLAN,
        RTRECORD,
        HC,
        DX,
        PX,
        GM,
        SM,
        XC,
        PR,
        AU,
        ECG,
        EPS,
        HD,
        SR,
        IVUS,
        OP,
        SMR,
        OCT,
        OPR,
        OPV,
        OPM,
        KO,
        SEG,
        REG,
        MG,
        SC,
        DOC,
        DR,
        DS,
        CF,
        DF,
        VF,
        AS,
        CS,
        EC,
        LP,
        FA,
        CP,
        DM,
        FS,
        MA,
        MS
    }

    /// <summary>
    /// Corresponds to Attribute SOP Instance Status (0100,0410)
    /// </summary>
    public enum SOPInstanceStatus
    {
        /// <summary>
        /// The status is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Not specified.
        /// </summary>
        NotSpecified,

        /// <summary>
        /// Original data.
        /// </summary>
        Original,

        /// <summary>
        /// Authorized original data.
        /// </summary>
        AuthorizedOriginal,

        /// <summary>
        /// Authorized copy of data.
        /// </summary>
        AuthorizedCopy
    }

    /// <summary>
    /// Unknown is the default value when no position is given.
    /// </summary>
    public enum PatientPosition
    {
        Unknown,

        HeadFirstProne,

        HeadFirstSupine,

        HeadFirstDecubitusRight,

        HeadFirstDecubitusLeft,

        FeetFirstDecubitusRight,

        FeetFirstDecubitusLeft,

        FeetFirstProne,

        FeetFirstSupine,
    }

    /// <summary>
    /// Reporting priority.
    /// </summary>
    public enum ReportingPriority : byte
    {
        /// <summary>
        /// Values are not in order of urgency: ROUTINE sits between HIGH and MEDIUM, so compare by
        /// name rather than by number.
        /// </summary>
        HIGH,
        ROUTINE,
        MEDIUM,
        LOW
    }

    /// <summary>
    /// Requested procedure priority.
    /// </summary>
    public enum RequestedProcedurePriority : byte
    {
        /// <summary>
        /// STAT is 0, the most urgent, and only this priority has it.
        /// </summary>
        STAT,
        HIGH,
        ROUTINE,
        MEDIUM,
        LOW
    }

    /// <summary>
    /// Scheduled procedure step priority.
    /// </summary>
    public enum ScheduledProcedureStepPriority : byte
    {
        HIGH,
        MEDIUM,
        LOW
    }

    /// <summary>
    /// ZoomType.ToFit is 0, so a default ZoomProperties is fit-to-window with a zero Level.
    /// </summary>
    public enum ZoomType
    {
        /// <summary>
        /// To fit.
        /// </summary>
        ToFit,

        /// <summary>
        /// To fill.
        /// </summary>
        ToFill,

        /// <summary>
        /// Custom.
        /// </summary>
        Custom,

        /// <summary>
        /// None.
        /// </summary>
        NoZoom,

        /// <summary>
        /// View settings.
        /// </summary>
        ViewSettings,

        /// <summary>
        /// Not defined.
        /// </summary>
        NotDefined,
        /// <summary>
        /// To fit but 1:1 pixel ratio.
        /// </summary>
        TrueSize
    }
}

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Mutable value type, so copies taken from IImageViewSettingsProvider.GetZoom can be changed
    /// without affecting what is stored.
    /// </summary>
    public struct ZoomProperties
    {
        /// <summary>
        /// The zoom level
        /// </summary>
        public float Level;
        /// <summary>
        /// The zoom type
        /// </summary>
        public Meltavex.Dicom.ZoomType Type;
        /// <summary>
        /// The zoom center in image coordinates
        /// </summary>
        public Point Center;
    }
}
