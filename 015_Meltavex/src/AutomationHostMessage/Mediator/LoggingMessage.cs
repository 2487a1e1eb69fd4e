/*
 * Plain data holder: a log file path and a flag for deleting the previous file.
 */
namespace AutomationHostMessage.Mediator
{
    public class LoggingMessage
    {
        public string LoggingFile;
        public bool DeletePreviousFile;
    }
}
