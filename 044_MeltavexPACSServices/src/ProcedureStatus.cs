/*
 * Byte-backed, serializable procedure states. Unknown is 0 and each later member counts up by one
 * in declaration order, so Scan_Started is 1 and Report_Finalized is 7.
 */
namespace Meltavex.PACS.Services
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum ProcedureStatus : byte
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Scan_Started,
        [EnumMember]
        Scan_Complete,
        [EnumMember]
        Report_Dictated,
        [EnumMember]
        Report_Transcribed,
        [EnumMember]
        Report_Needs_Correction,
        [EnumMember]
        Report_Signed,
        [EnumMember]
        Report_Finalized,
    }
}
