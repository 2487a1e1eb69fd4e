/*
 * Dictation contract with Initialize, Dictate on a Hashtable of study parameters, and TearDown.
 */
using System.Collections;

namespace Meltavex.Libraries.Viewer.Extensions.Dictation
{
  /// <summary>External dictation.</summary>
  public interface IDictationProvider
  {
    void Initialize();

    void Dictate(Hashtable studyParameters);

    void TearDown();
  }
}
