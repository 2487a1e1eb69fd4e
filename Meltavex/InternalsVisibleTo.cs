// The PacsViewer exe starts the viewer through the library's internal classes (App, Bootstrapper,
// MainForm).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PacsViewer")]
// The tests drive the hanging protocol controllers and image boxes, which are internal too.
[assembly: InternalsVisibleTo("Meltavex.Tests")]
