/*
 * Supplies the modality lists: localized names from the Modality enum, and a fixed set of 24
 * localized descriptions.
 */
namespace Meltavex.Applications.PacsViewer
{
    public class ModalityValues
    {
        public static string[] Abbreviations { get { return EnumRes.GetEnumLocaleNameList<Meltavex.Applications.PacsViewer.Modality>(); } }

        public static string[] Descriptions
        {
            get
            {
                // Each read builds a new array, so a caller's changes to it do not affect later
                // reads.
                return new string[] {Strings.R_MainForm0114,Strings.R_MainForm0115,Strings.R_MainForm0116,Strings.R_MainForm0117,Strings.R_MainForm0118,
                    Strings.R_MainForm0119,Strings.R_MainForm0120,Strings.R_MainForm0121,Strings.R_MainForm0122,Strings.R_MainForm0123,
                    Strings.R_MainForm0124,Strings.R_MainForm0125,Strings.R_MainForm0126,Strings.R_MainForm0127,Strings.R_MainForm0128,
                    Strings.R_MainForm0129,Strings.R_MainForm0130,Strings.R_MainForm0131,Strings.R_MainForm0132,Strings.R_MainForm0133,
                    Strings.R_MainForm0134,Strings.R_MainForm0135,Strings.R_MainForm0136,Strings.R_MainForm0137};
            }
        }
    }
}
