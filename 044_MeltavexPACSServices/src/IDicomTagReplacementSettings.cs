/*
 * Holds two read-write strings for DICOM filter tag replacement and selector attribute aliases.
 */
namespace Meltavex.PACS.Services
{
    public interface IDicomTagReplacementSettings
    {
        string DicomFilterReplacementTags { get; set; }
        string DicomFilterSelectorAttributeAliases { get; set; }
    }
}
