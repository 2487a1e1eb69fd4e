// The PacsViewer exe starts the viewer through the library's internal classes (App, Bootstrapper,
// MainForm).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PacsViewer")]
