/*
 * Extends the external display contract with study notifications that take string dictionaries,
 * two checks against a study UID, a reports path and a StudyClosed event.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Libraries.Viewer.Extensions.Cardio
{
  /// <summary>External cardiology display.</summary>
  public interface ICardioProvider
    : IExternalDisplayProvider
  {
    void NotifyCloseStudy(Dictionary<string, string> patientStudyParameters);

    void NotifyActiveStudyChanged(Dictionary<string, string> patientStudyParameters);

    bool MatchesLastActiveStudy(string studyUID);

    bool MatchesCardioStudy(string studyUID);

    string ReportsPath { get; set; }

    event EventHandler StudyClosed;
  }
}
