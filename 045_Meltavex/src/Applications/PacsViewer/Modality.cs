/*
 * Modality codes, serialized to XML under the type name PacsViewerModality.
 */
namespace Meltavex.Applications.PacsViewer
{
    [System.Xml.Serialization.XmlType("PacsViewerModality")]
    public enum Modality
    {
        All,
        CR,
        CT,
        DX,
        ECG,
        EPS,
        ES,
        GM,
        HD,
        IO,
        IVUS,
        MR,
        MG,
        NM,
        PT,
        PX,
        RF,
        RG,
        RTIMAGE,
        SC,
        SM,
        US,
        XA,
        XC,
        /// <summary>
        /// NumFields is last, so its value, 24, equals the count of members before it, All
        /// included.
        /// </summary>
        NumFields
    }
}
