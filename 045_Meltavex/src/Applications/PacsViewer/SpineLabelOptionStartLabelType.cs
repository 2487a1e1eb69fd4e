/*
 * Start label choices: 24 vertebral levels, C2 through S1 (values 0 to 23), then 23 disc levels,
 * C2_3 through L5_1 (values 24 to 46).
 */
namespace Meltavex.Applications.PacsViewer
{
    public enum SpineLabelOptionStartLabelType
    {
        C2,
        C3,
        C4,
        C5,
        C6,
        C7,
        T1,
        T2,
        T3,
        T4,
        T5,
        T6,
        T7,
        T8,
        T9,
        T10,
        T11,
        T12,
        L1,
        L2,
        L3,
        L4,
        L5,
        S1,
        /// <summary>
        /// First disc entry, value 24, directly after S1 at 23.
        /// </summary>
        C2_3,
        C3_4,
        C4_5,
        C5_6,
        C6_7,
        C7_1,
        T1_2,
        T2_3,
        T3_4,
        T4_5,
        T5_6,
        T6_7,
        T7_8,
        T8_9,
        T9_10,
        T10_11,
        T11_12,
        T12_1,
        L1_2,
        L2_3,
        L3_4,
        L4_5,
        L5_1,
    }
}
