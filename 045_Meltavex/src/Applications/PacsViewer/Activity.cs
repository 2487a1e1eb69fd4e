using System;
using System.Diagnostics;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// A named piece of user-visible work (a command, a study open): traces its start and, when
    /// disposed, how long it took, noting when it concerned a study.
    /// </summary>
    public sealed class Activity : IDisposable
    {
        private readonly string _name;
        private readonly Meltavex.PACS.Services.StudyContext _study;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public Activity(string name)
            : this(name, null)
        {
        }

        public Activity(string name, Meltavex.PACS.Services.StudyContext study)
        {
            _name = name;
            _study = study;
            Trace.WriteLine(string.Format("Activity started: {0}", _name));
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            Trace.WriteLine(string.Format("Activity ended: {0}{1} took {2:N0} ms", _name, _study != null ? " (study)" : "", _stopwatch.Elapsed.TotalMilliseconds));
        }
    }
}
