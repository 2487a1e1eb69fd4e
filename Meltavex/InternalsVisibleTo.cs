// The PacsViewer exe starts the viewer through the library's internal classes (App, Bootstrapper,
// MainForm).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PacsViewer")]
// The PacsViewer tests build what Main builds after the licence check (App, the container's
// registrations, DataSources, MainForm), which are internal like the start that builds them.
[assembly: InternalsVisibleTo("Meltavex.Tests")]
