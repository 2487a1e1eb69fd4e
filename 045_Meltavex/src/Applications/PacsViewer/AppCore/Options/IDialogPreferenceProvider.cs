/*
 * Contract that maps a Windows Forms dialog to its DialogPreferences object.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    public interface IDialogPreferenceProvider
    {
        DialogPreferences GetPreferences( System.Windows.Forms.Form dialog );
    }
}
