using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Lets the user choose a folder; FileName is the chosen folder's path.
    /// </summary>
    public class FolderSelectDialog
    {
        /// <summary>
        /// The chosen folder, or null until a folder is chosen.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Shows the dialog; true when a folder was chosen.
        /// </summary>
        public bool ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;

                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
