using System.Collections.Generic;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
  /// <summary>External mammography display.</summary>
  public interface IMammoProvider
    : IExternalDisplayProvider
  {
    /// <summary>
    /// The same launch as IExternalDisplayProvider's; callers name the findings provider.
    /// </summary>
    new void Launch(Dictionary<string, string> patientStudyParameters, IFindingsProvider findingsProvider);
  }
}
