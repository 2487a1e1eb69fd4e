/*
 * Item type codes and the DICOM application context name used to encode and parse association
 * PDUs. Codes 0x10 to 0x40 are top-level and presentation-context items. Codes 0x51 to 0x56 are
 * sub-items of the user-information item, 0x50.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    //Defines some class and enums which are used in Associations
    public sealed class AssociationItems
    {
        public enum ItemType : byte
        {
            ApplicationContext = 0x10,
            PresentationContextRequest = 0x20,
            PresentationContextAccept = 0x21,
            AbstractSyntax = 0x30,
            TransferSyntax = 0x40,
            UserInfo = 0x50,
            MaxPduSize = 0x51,
            ImplementationUid = 0x52,
            AsyncronousOperations = 0x53,
            ScuScpRole = 0x54,
            ImplementationVersionName = 0x55,
            ExtendedSopClass = 0x56,
        };

        /// <summary>
        /// Written into every outgoing request's application context item, and the default for a
        /// parsed request.
        /// </summary>
        public static readonly Uid ApplicationContextName = new Uid("1.2.840.10008.3.1.1.1");
    }
}
