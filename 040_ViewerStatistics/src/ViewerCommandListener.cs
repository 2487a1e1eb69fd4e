/*
 * Logs viewer menu commands, image clicks and mouse scroll actions as ViewerCommand entries. Each
 * handler accepts only a string payload and adds a label that tells the three sources apart.
 */
using Meltavex.Pacs.ViewerStatistics.Logging;
using Meltavex.Pacs.ViewerStatistics.Mediators;

internal class ViewerCommandListener
{
    /// <summary>
    /// Startup calls this at most once, guarded by its registered flag.
    /// </summary>
    public void RegisterHandlers()
    {
        ViewerEventsMediator.Instance.Register(ViewerEventsMessages.ViewerMenuCommandSelected, OnViewerCommand);
        ViewerEventsMediator.Instance.Register(ViewerEventsMessages.ImageClickedAction, OnViewerSecondaryCommand);
        ViewerEventsMediator.Instance.Register(ViewerEventsMessages.MouseScrollAction, OnMouseScrollAction);
    }

    private void OnMouseScrollAction(object data)
    {
        var viewerAction = data as string;
        if (viewerAction != null)
        {
            var message = string.Format("Viewer Mouse Scroll Action: {0}", viewerAction);
            Logger.Instance.Log(MessageTypes.ViewerCommand, message);
        }
    }

    private void OnViewerSecondaryCommand(object data)
    {
        var viewerAction = data as string;
        if (viewerAction != null)
        {
            var message = string.Format("Viewer Image Click Action: {0}", viewerAction);
            Logger.Instance.Log(MessageTypes.ViewerCommand, message);
        }
    }

    void OnViewerCommand(object data)
    {
        var viewerAction = data as string;
        if (viewerAction != null)
        {
            var message = string.Format("Viewer Command Executed: {0}", viewerAction);
            Logger.Instance.Log(MessageTypes.ViewerCommand, message);
        }
    }
}
