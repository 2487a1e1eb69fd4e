namespace Meltavex.Common.DicomData
{
    /*lifted From AnatomicDirectionValue
 	UNSPECIFIED	Implies that the direction is undefined or unknown.
	Anterior, synonym "Ventral"	Direction towards the front of a person.
	Posterior, synonym "Dorsal"	Direction towards the back of a person.
	Right
	Left
	Head, synonym "Cranial", "Superior"	Direction towards the head of a person.
	Foot, synonyms "Caudal", "Inferior"	Direction towards the feet of a person.
 */
    public enum AnatomicDirection
    {
        /// <summary>
        /// Values are explicit and Unspecified is 0, so a default-initialised field reads as
        /// Unspecified.
        /// </summary>
        Unspecified = 0x0,
        Anterior = 0x1,
        Posterior = 0x2,
        Right = 0x3,
        Left = 0x4,
        Head = 0x5,
        Foot = 0x6,
    }
}
