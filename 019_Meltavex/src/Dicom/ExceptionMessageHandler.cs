using System;

namespace Meltavex.Dicom
{
    /// <summary>
    /// Delegate for passing an exception from a DICOM client to its listener.
    /// </summary>
    public delegate void ExceptionMessageHandler(object sender, Exception exception);
}
