/*
 * Declares storing one image from a MemoryStream under a dataset identifier.
 */
using System.IO;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface INovaImageCache
    {
        void StoreImage(MemoryStream imageFile, DicomDatasetIdentifier dsi);
    }
}
