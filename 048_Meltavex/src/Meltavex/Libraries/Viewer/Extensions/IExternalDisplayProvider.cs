/*
 * Contract for an external display: Initialize, two Launch overloads taking study parameters (one
 * also taking a findings provider), TearDown and a display name.
 */
using System.Collections.Generic;

namespace Meltavex.Libraries.Viewer.Extensions
{
  public interface IExternalDisplayProvider
  {
    void Initialize();

    void Launch(System.Collections.Generic.Dictionary<string, string> studyParameters);

    void Launch(Dictionary<string, string> patientStudyParameters, Meltavex.Pacs.ViewerDicomImaging.IFindingsProvider provider);

    void TearDown();

    string DisplayName { get; }
  }
}
