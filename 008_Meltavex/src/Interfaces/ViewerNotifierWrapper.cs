#region Using Directives
using System;
using Meltavex.Common;


#endregion Using Directives



namespace Meltavex.Interfaces
{
  /// <summary>
  /// Interface to be used by Exam Imaging software to notify NovaPACS Viewer of a new image pushed into NovaPACS.
  /// </summary>
  public class ViewerNotifierWrapper : MarshalByRefObject
  {
    #region Public events
    /// <summary>
    /// Event that is fired when the Exam Imaging software notifies the NovaPACS Viewer of a new image in NovaPACS.
    /// </summary>
    public event NewImageReceivedHandler NewImageReceived;
    #endregion Public events

    #region Public methods
    /// <summary>
    /// Notifies NovaPACS Viewer that a new image has been pushed into NovaPACS.  
    /// </summary>
    /// <param name="studyUID">The StudyUID of the new image.</param>
    /// <param name="filename">The filename of the new image that has been pushed into NovaPACS.</param>
    public void LocallyHandleNewImageReceived(string studyUID, string filename)
    {
      // Raising the event with no subscribers is a no-op; the check avoids a null delegate call
      // when the viewer has not attached a handler.
      if (NewImageReceived != null)
        NewImageReceived(studyUID, filename);
    }

    /// <summary>
    /// Overrides the lifetime service for a MarshalByRefObject, provided so that instances of this object are garbage collected.
    /// See http://msdn2.microsoft.com/en-us/library/system.marshalbyrefobject.initializelifetimeservice.aspx for more information.
    /// </summary>
    /// <returns>null - which guarantees that instances of this class are garbage collected.</returns>
    public override object InitializeLifetimeService()
    {
      // A null lease keeps this remoted object alive for as long as the process holds it, so the
      // exam imaging software can keep notifying without the proxy expiring.
      return null;
    }
    #endregion Public methods
  }
}
