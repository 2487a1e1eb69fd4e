/*
 * Lets the user restore preferences from one of the primary archive's dated backups. The
 * constructor fills a combo box with backup dates fetched over remoting. Choosing a date enables
 * Restore, which loads that backup and closes.
 */
using System;
using System.Windows.Forms;
using Meltavex.Common.Remoting;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.Security;

namespace Meltavex.Applications.PacsViewer
{
    public partial class ImportArchivePrefs : System.Windows.Forms.Form
    {
        public ImportArchivePrefs()
        {
            InitializeComponent();

            populateArchiveList();
        }

        private void importBtn_Click(object sender, EventArgs e)
        {
            // SelectedItem is a DateTime because only dates are added to the list, and the button
            // is enabled only after a selection.
            App.Instance.Preferences.LoadArchivePreferencesFromDB((DateTime)archiveCombo.SelectedItem);
            Close();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void archiveCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            importBtn.Enabled = archiveCombo.SelectedIndex >= 0;

        }

        private void populateArchiveList()
        {
            DataSource pa = App.Instance.DataSources.PrimaryArchive;
            // Without a primary archive that supports preference backups, a message is shown and
            // the list stays empty, so Restore stays disabled.
            if (pa != null && pa.SupportsFeature(Meltavex.PACS.Services.FeatureListEnum.PreferenceBackup))
            {
                IUserData profiles = RemotingHelper.GetRemoteObject<IUserData>(ServiceNames.UserData.ToString(), pa.IPAddress, (int)pa.Port);
                foreach (DateTime dt in profiles.GetProfilesArchiveDates(pa.UserID))
                {
                    archiveCombo.Items.Add(dt);   
                }
            }
            else
                MessageBox.Show(Strings.FeatureNotSupportedByDataSource);
        }
    }
}
