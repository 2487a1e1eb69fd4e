/*
 * Three ordered connection security levels, from unsecure up to secure.
 */
namespace Meltavex.Libraries.Dicom
{
    internal enum ConnectionSecurityLevel
    {
        Unsecure = 0,
        Limited = 1,
        Secure = 2
    }
}
