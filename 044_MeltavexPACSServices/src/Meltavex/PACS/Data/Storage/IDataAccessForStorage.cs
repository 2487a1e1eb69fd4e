/*
 * Storage data-access contract with one operation that updates a dataset's availability.
 */
namespace Meltavex.PACS.Data.Storage
{
  public interface IDataAccessForStorage
  {
    void UpdateDatasetAvailability(Services.StorageDataInfo datasetInfo, Services.ImageFileAvailability availability);
  }
}
