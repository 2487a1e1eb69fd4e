using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    /// <summary>
    /// Implement this interface on a UserControl when you would like
    /// to store its initialization and persistent state with the
    /// application preferences object when the application shuts
    /// down.
    /// 
    /// <para>For details on reference this MSDN documentation site:</para>
    /// <para>msdn2.microsoft.com/en-us/library/system.windows.forms.control.savepreferences.aspx</para>
    /// </summary>
    public interface ISavePreferences
    {
        /// <summary>
        /// Called at shutdown so the control can write its state into the shared preferences object
        /// before it is saved.
        /// </summary>
        void SavePreferences(Preferences preferences);        
    }
}
