/*
 * Holds a single read-write flag for comparison dictation.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    public interface IDictationSettings
    {
        bool AllowComparisonDictation { get; set; }   
    }
}
