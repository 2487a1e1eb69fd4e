/*
 * Dialog that records how a user tried to notify one physician of findings, kept as
 * FindingsNotification objects in lists the caller also holds. OnLoad fills the physician combo
 * from the given physician and from the recipients already in the edited list, and each selection
 * change runs LoadNotification, which copies the matching notification into the checkboxes and
 * text boxes. OnItemCheckChanged and OnPhysicianTextChanged keep the text boxes, "Unable to
 * contact" and the Add button enabled or disabled as the user edits. OnAdd writes the controls
 * back into an existing or new notification and appends a new one to the edited list.
 * OnSearch_Clicked adds physicians found through PhysicianSearchForm to the combo and to both
 * lists.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.PACS.Services;
using System.Drawing;
using Meltavex.Integration.RIS;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Form for collecting physician notifications
    /// </summary>
    public partial class AddNotificationForm : Form
    {
        /// <summary>
        /// Study passed on to PhysicianSearchForm; this form does not read it itself.
        /// </summary>
        private DicomViewer.StudyDocumentViewModel _study;
        /// <summary>
        /// Notification for the current recipient; LoadNotification sets it, OnAdd rebuilds it, and
        /// the Notification property returns it once the dialog has closed.
        /// </summary>
        private FindingsNotification _selectedNotification;
        /// <summary>
        /// Physician named by the caller; OnLoad tries to select it first.
        /// </summary>
        private string _physician;
        /// <summary>
        /// The initializers on these two fields are replaced in the constructor, so both fields end
        /// up as the caller's own list objects and every Add made here shows in the caller's lists.
        /// </summary>
        List<FindingsNotification> _editedNotifications = new List<FindingsNotification>();
        List<FindingsNotification> _notificationPool = new List<FindingsNotification>();

        /// <summary>
        /// Constructor
        /// </summary>
        public AddNotificationForm(DicomViewer.StudyDocumentViewModel study, string physician, ref List<FindingsNotification> editedNotifications, ref List<FindingsNotification> notificationPool)
        {
            _study = study;
            _physician = physician;

            InitializeComponent();

            pbSearch.Image = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("Search16.png");
            // Assigned after InitializeComponent; OnLoad, which reads these lists, runs later when
            // the form loads.
            _notificationPool = notificationPool;
            _editedNotifications = editedNotifications;
        }

        /// <summary>
        /// Get the newly created notificaiton
        /// </summary>
        internal FindingsNotification Notification
        {
            // Null until a physician with a stored notification is selected or Add is pressed.
            get { return _selectedNotification; }
        }

        /// <summary>
        /// Form load handler; set up initial collections
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoad(object sender, System.EventArgs e)
        {
            // Clearing first means a repeated Load does not add recipients twice.
            _comboPhysicians.Items.Clear();

            // Without a physician or any earlier notifications, only the
            // Strings.CriticalFindings013 entry is offered. Selecting it makes
            // OnPhysicianTextChanged disable the method fields, so the user must first pick a
            // physician through the search icon.
            if (string.IsNullOrEmpty(_physician) && (_editedNotifications.Count == 0))
            {
                _comboPhysicians.Items.Add(Strings.CriticalFindings013);
                _comboPhysicians.SelectedIndex = 0;
                return;
            }

            // The given physician goes in first, and the recipient loop skips names already
            // listed, so each name appears once.
            if (!string.IsNullOrEmpty(_physician) && !_comboPhysicians.Items.Contains(_physician))
            {
                _comboPhysicians.Items.Add(_physician);
            }

            foreach (FindingsNotification notify in _editedNotifications)
            {
                if (!_comboPhysicians.Items.Contains(notify.Recipient))
                    _comboPhysicians.Items.Add(notify.Recipient);
            }

            // If _physician is not among the items, IndexOf gives -1 and nothing is selected.
            // Otherwise selecting it fires OnPhysicianSelection_changed, which loads that
            // physician's notification.
            _comboPhysicians.SelectedIndex = _comboPhysicians.Items.IndexOf(_physician);
        }

        /// <summary>
        /// Form add button handler; add or edit selected notification
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAdd(object sender, System.EventArgs e)
        {
            // Nothing to save when the combo is empty.
            if (_comboPhysicians.Items.Count == 0)
                return;

            _selectedNotification = null;

            // Text rather than SelectedItem, so a name typed into the combo is also accepted as
            // the recipient.
            string physician = _comboPhysicians.Text;

            // Matching is an exact string comparison with the recipient, so an edit of a listed
            // physician updates that notification in place instead of adding a second one.
            foreach(FindingsNotification notification in _editedNotifications)
            {
                if(notification.Recipient == physician)
                {
                    _selectedNotification = notification;
                    break;
                }
            }

            // No earlier notification for this name: a new one is created and is appended to the
            // edited list below.
            if(_selectedNotification == null)
            {
                _selectedNotification = new FindingsNotification();
                _selectedNotification.Recipient = physician;
            }

            _selectedNotification.PersonalContact = cbPersonalContact.Checked;
            _selectedNotification.Comment = tbComment.Text;
            _selectedNotification.TextMessage = cbTextMessage.Checked;
            _selectedNotification.Email = cbEmail.Checked;
            _selectedNotification.Fax = cbFax.Checked;
            _selectedNotification.OfficePhone = cbOfficePhone.Checked;
            _selectedNotification.MobilePhone = cbMobilePhone.Checked;
            _selectedNotification.HomePhone = cbHomePhone.Checked;
            _selectedNotification.VoiceMessage = cbVoiceMessage.Checked;
            _selectedNotification.Other = cbOther.Checked;
            _selectedNotification.UnableToContact = cbUnableToContact.Checked;

            // The method map is rebuilt from the checkboxes, so a method unchecked during this
            // edit disappears from it. Each key is added at most once in this pass.
            _selectedNotification.NotificationMethods.Clear();
            if (cbEmail.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.Email, tbEmailAddress.Text.Trim());
            if (cbFax.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.Fax, tbFaxNumber.Text.Trim());
            if (cbOfficePhone.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.OfficePhone, tbOfficeNumber.Text.Trim());
            if (cbMobilePhone.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.MobilePhone, tbMobileNumber.Text.Trim());
            if (cbHomePhone.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.HomePhone, tbHomeNumber.Text.Trim());
            if (cbVoiceMessage.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.VoiceMessage, tbVoiceMessageNumber.Text.Trim());
            // Text message and person-to-person contact have no text box, so they are stored with
            // an empty value.
            if (cbTextMessage.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.TextMessage, "");
            if (cbPersonalContact.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.PersonalContact, "");
            if (cbOther.Checked)
                _selectedNotification.NotificationMethods.Add(NotificationType.Other, tbOther.Text.Trim());

            // Every notification saved through this dialog is marked Selected.
            _selectedNotification.Selected = true;

            // Guards against appending an updated notification that came from the edited list a
            // second time.
            if (!_editedNotifications.Contains(_selectedNotification))
                _editedNotifications.Add(_selectedNotification);

            // Setting DialogResult closes the modal dialog, and the caller can then read
            // Notification.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Close the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancel(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Enable our text fields when the user selects the appropriate checkboxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemCheckChanged(object sender, System.EventArgs e)
        {
            // Every method checkbox shares this handler, and cb.Name is used to pick which text
            // box follows the checkbox.
            if (sender is CheckBox)
            {
                CheckBox cb = sender as CheckBox;
                // cbTextMessage and cbPersonalContact have no case because they have no text box;
                // they still reach the checks below.
                switch (cb.Name)
                {
                    case "cbOfficePhone":
                        tbOfficeNumber.Enabled = cb.Checked;
                        break;
                    case "cbMobilePhone":
                        tbMobileNumber.Enabled = cb.Checked;
                        break;
                    case "cbHomePhone":
                        tbHomeNumber.Enabled = cb.Checked;
                        break;
                    case "cbFax":
                        tbFaxNumber.Enabled = cb.Checked;
                        break;
                    case "cbVoiceMessage":
                        tbVoiceMessageNumber.Enabled = cb.Checked;
                        break;
                    case "cbEmail":
                        tbEmailAddress.Enabled = cb.Checked;
                        break;
                    case "cbOther":
                        tbOther.Enabled = cb.Checked;
                        break;
                }

                // "Unable to contact" is offered only after some method other than personal
                // contact has been tried. For example, Fax checked and Personal contact unchecked
                // enables it; checking Personal contact as well clears and disables it again.
                if (cbOfficePhone.Checked ||
                    cbMobilePhone.Checked ||
                    cbHomePhone.Checked ||
                    cbFax.Checked ||
                    cbVoiceMessage.Checked ||
                    cbEmail.Checked ||
                    cbTextMessage.Checked ||
                    cbOther.Checked)
                {
                    cbUnableToContact.Enabled = true;

                    // A person-to-person contact counts as a success, so "Unable to contact"
                    // cannot stay checked next to it.
                    if (cbPersonalContact.Checked)
                    {
                        cbUnableToContact.Checked = false;
                        cbUnableToContact.Enabled = false;
                    }
                }
                else
                {
                    cbUnableToContact.Enabled = false;
                    cbUnableToContact.Checked = false;
                }

                // Add needs a real physician name, meaning not empty and not the
                // Strings.CriticalFindings013 entry, and at least one checked box.
                // OnPhysicianTextChanged repeats this rule, so both places must change together.
                btnAdd.Enabled = !string.IsNullOrEmpty(_comboPhysicians.Text)
                    && !_comboPhysicians.Text.Equals(Strings.CriticalFindings013)
                    && (cbOfficePhone.Checked ||
                        cbMobilePhone.Checked ||
                        cbFax.Checked ||
                        cbPersonalContact.Checked ||
                        cbHomePhone.Checked ||
                        cbTextMessage.Checked ||
                        cbVoiceMessage.Checked ||
                        cbEmail.Checked ||
                        cbOther.Checked ||
                        cbUnableToContact.Checked);
            }
        }

        /// <summary>
        /// Clear all notification method fields when a new physician is selected
        /// </summary>
        private void ClearAllNotificationFields()
        {
            // Setting each Checked to false raises OnItemCheckChanged for boxes that were checked,
            // which disables their text boxes and recomputes the Add button. cbTextMessage and
            // cbPersonalContact are not reset here.
            cbEmail.Checked = cbFax.Checked = cbVoiceMessage.Checked = cbHomePhone.Checked = cbMobilePhone.Checked = cbOfficePhone.Checked = cbOther.Checked = cbUnableToContact.Checked = false;
            tbOther.Text = tbComment.Text = tbVoiceMessageNumber.Text = tbHomeNumber.Text = tbMobileNumber.Text = tbOfficeNumber.Text = tbFaxNumber.Text = tbEmailAddress.Text = "";
        }

        /// <summary>
        /// Enable or disable all notification method fields when the physician changes
        /// </summary>
        private void EnableNotificationFields(bool enable)
        {
            // Text boxes are not included; they follow their checkboxes through
            // OnItemCheckChanged.
            tbComment.Enabled = cbUnableToContact.Enabled = cbPersonalContact.Enabled = cbOfficePhone.Enabled = cbMobilePhone.Enabled = cbHomePhone.Enabled = cbFax.Enabled = cbVoiceMessage.Enabled = cbEmail.Enabled = cbTextMessage.Enabled = cbOther.Enabled = enable;
        }

        /// <summary>
        /// Populate all notification method fields when a new physician is selected
        /// </summary>
        private void LoadNotification()
        {
            string method = "";

            // Reset first so a physician without a stored notification leaves the property null
            // rather than showing the previous physician's data.
            _selectedNotification = null;

            ClearAllNotificationFields();

            // find the selected physician and display their contact info if we have it
            foreach (FindingsNotification notification in _editedNotifications)
            {
                // Compares the recipient with the selected item object. Recipients come only from
                // the combo items and edited notifications, so an existing name finds its
                // notification.
                if (notification.Recipient.Equals(_comboPhysicians.SelectedItem))
                {
                    _selectedNotification = notification;
                    break;
                }
            }

            // With no match the fields stay as ClearAllNotificationFields left them.
            if (_selectedNotification != null)
            {

                tbComment.Text = _selectedNotification.Comment;
                cbPersonalContact.Checked = _selectedNotification.PersonalContact;
                cbTextMessage.Checked = _selectedNotification.TextMessage;
                cbUnableToContact.Checked = _selectedNotification.UnableToContact;

                // A checkbox is restored only when a stored value exists for that method. The text
                // box gets the stored value and the checkbox gets the flag, so a stored fax number
                // with Fax false fills the box but leaves it unchecked.
                if (GetNotificationMethod(NotificationType.Email, out method))
                {
                    tbEmailAddress.Text = method;
                    cbEmail.Checked = _selectedNotification.Email;
                }

                if (GetNotificationMethod(NotificationType.Fax, out method))
                {
                    tbFaxNumber.Text = method;
                    cbFax.Checked = _selectedNotification.Fax;
                }

                if (GetNotificationMethod(NotificationType.OfficePhone, out method))
                {
                    tbOfficeNumber.Text = method;
                    cbOfficePhone.Checked = _selectedNotification.OfficePhone;
                }

                if (GetNotificationMethod(NotificationType.MobilePhone, out method))
                {
                    tbMobileNumber.Text = method;
                    cbMobilePhone.Checked = _selectedNotification.MobilePhone;
                }

                if (GetNotificationMethod(NotificationType.HomePhone, out method))
                {
                    tbHomeNumber.Text = method;
                    cbHomePhone.Checked = _selectedNotification.HomePhone;
                }

                if (GetNotificationMethod(NotificationType.VoiceMessage, out method))
                {
                    tbVoiceMessageNumber.Text = method;
                    cbVoiceMessage.Checked = _selectedNotification.VoiceMessage;
                }

                if (GetNotificationMethod(NotificationType.Other, out method))
                {
                    tbOther.Text = method;
                    cbOther.Checked = _selectedNotification.Other;
                }
            }
        }

        private bool GetNotificationMethod(NotificationType type, out string method)
        {
            // Assumes _selectedNotification is not null; LoadNotification calls this only inside
            // its null check.
            return _selectedNotification.NotificationMethods.TryGetValue(type, out method);
        }

        /// <summary>
        /// Create a FindingsNotification from a physician
        /// </summary>
        /// <param name="physician"></param>
        /// <returns></returns>
        private FindingsNotification CreateNotification(Physician physician)
        {
            // The recipient is the physician's FullName, which is also the name shown in the combo
            // and used to match it.
            return new FindingsNotification()
            {
                Recipient = physician.FullName,
                NotificationMethods = physician.NotificationMethods
            };
        }

        /// <summary>
        /// Change the ability to edit notification method fields when the physician changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPhysicianTextChanged(object sender, System.EventArgs e)
        {
            // Fields are enabled only for a non-empty name other than Strings.CriticalFindings013.
            // Because this runs on every text change, typing a name enables them just as selecting
            // one does.
            EnableNotificationFields(Strings.CriticalFindings013 != _comboPhysicians.Text && !string.IsNullOrEmpty(_comboPhysicians.Text));
            btnAdd.Enabled = !string.IsNullOrEmpty(_comboPhysicians.Text)
                    && !_comboPhysicians.Text.Equals(Strings.CriticalFindings013)
                    && (cbOfficePhone.Checked ||
                        cbMobilePhone.Checked ||
                        cbFax.Checked ||
                        cbPersonalContact.Checked ||
                        cbHomePhone.Checked ||
                        cbTextMessage.Checked ||
                        cbVoiceMessage.Checked ||
                        cbEmail.Checked ||
                        cbOther.Checked ||
                        cbUnableToContact.Checked);
        }

        /// <summary>
        /// Load the selected physician's notification when the selection changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPhysicianSelection_changed(object sender, System.EventArgs e)
        {
            // Selection changes from OnLoad, from the user or from a new search result all go
            // through here.
            LoadNotification();
        }

        /// <summary>
        /// Launches the search physician form.
        /// </summary>
        private void OnSearch_Clicked(object sender, System.EventArgs e)
        {
            FindingsNotification notification = new FindingsNotification();
            // Shown modally; only an OK result with a physician selected changes this form.
            PhysicianSearchForm searchForm = new PhysicianSearchForm(_study);

            if (DialogResult.OK == searchForm.ShowDialog())
            {
                Physician physician = searchForm.SelectedPhysician;
                if (null != physician)
                {
                    bool added = false;

                    notification = CreateNotification(physician);

                    // check if it exists already
                    foreach (string recipient in _comboPhysicians.Items)
                    {
                        // A physician already in the combo is only selected, not added again to
                        // the pool or the edited list.
                        if (recipient == notification.Recipient)
                        {
                            added = true;
                            break;
                        }
                    }

                    // A new physician goes into the combo, the shared pool and the edited list
                    // together, so LoadNotification can find the new notification by its
                    // recipient.
                    if (!added)
                    {
                        _comboPhysicians.Items.Add(notification.Recipient);
                        _notificationPool.Add(notification);
                        _editedNotifications.Add(notification);
                    }

                    // Changing Text raises OnPhysicianTextChanged, which enables the method fields
                    // and recomputes the Add button for this name.
                    _comboPhysicians.Text = notification.Recipient;
                }
            }
        }
    }
}
