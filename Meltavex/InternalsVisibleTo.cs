// The PacsViewer exe starts the viewer through the library's internal classes (App, Bootstrapper,
// MainForm).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PacsViewer")]
// The tests drive what Main builds after the licence check (App, the container's registrations,
// DataSources, MainForm) and the hanging protocol controllers and image boxes, all internal.
[assembly: InternalsVisibleTo("Meltavex.Tests")]
