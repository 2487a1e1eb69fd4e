/*
 * Pairs patient data access with the integer ID of the current user.
 */
namespace Meltavex.PACS.Data.Interfaces
{
    public interface IDataSource
    {
        IClientPatientData PatientData { get; }
        int UserID { get; }
    }
}
