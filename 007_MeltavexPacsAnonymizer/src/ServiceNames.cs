namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// The name the anonymizer is published under for remote access.
    /// </summary>
    public enum ServiceNames
    {
        AnonymizationService
    }
}
