using System.Collections.Generic;

namespace Meltavex.Instrumentation.AnalysisService
{
    /// <summary>
    /// Sends collected data somewhere (for example to the log).
    /// </summary>
    public interface IPublisher<T>
    {
        void Publish(T data);

        void Publish(IEnumerable<T> data);
    }
}
