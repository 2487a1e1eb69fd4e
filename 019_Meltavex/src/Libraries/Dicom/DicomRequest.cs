/*
 * Abstract base for requests, disposed through an empty virtual hook that subclasses override.
 */
using System;

namespace Meltavex.Libraries.Dicom
{
  public abstract class DicomRequest : IDisposable
  {
    protected DicomRequest()
    {
    }

    /// <summary>
    /// Does nothing here; DicomQuery overrides it and calls this base version first.
    /// </summary>
    public virtual void Dispose()
    {
    }
  }
}
