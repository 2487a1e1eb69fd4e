using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// Makes the presentation state files of an anonymized study and keeps them for the caller to
    /// store.
    /// </summary>
    public interface IAnnotationFileCreator
    {
        List<DicomFile> PresentationStates { get; }
    }
}
