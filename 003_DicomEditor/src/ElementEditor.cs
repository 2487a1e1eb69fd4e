/*
 * Dialog for one element. Setting Element fills the tag, VR and value boxes. OK checks the entries
 * and, only when they are valid, builds a new row and closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Dicom;

namespace DicomEditor
{
    /// <summary>
    /// Dialog that adds or edits one element: its tag (group,element in hexadecimal), its value
    /// representation and its value. <see cref="Element"/> holds the result after OK.
    /// </summary>
    internal class ElementEditor : Form
    {
        private TextBox _textTag = new TextBox();
        private ComboBox _comboType = new ComboBox();
        private TextBox _textValue = new TextBox();
        private Meltavex.Libraries.Dicom.DicomData.ElementsRow m_element;

        public ElementEditor()
        {
            Text = Strings.R_MainForm0025;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 130);

            _comboType.DropDownStyle = ComboBoxStyle.DropDownList;
            // The VR choices are the names of the VR enum, and the chosen name is stored as the
            // row's Type.
            _comboType.Items.AddRange(Enum.GetNames(typeof(VR)));

            // OK has no DialogResult of its own, so the dialog stays open after a failed check and
            // closes only when OnOk sets DialogResult.
            Button ok = new Button { Text = "OK", Location = new Point(250, 95), DialogResult = DialogResult.None };
            Button cancel = new Button { Text = "Cancel", Location = new Point(335, 95), DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            AcceptButton = ok;
            CancelButton = cancel;

            AddRow("Tag", _textTag, 10);
            AddRow("VR", _comboType, 38);
            AddRow("Value", _textValue, 66);
            Controls.Add(ok);
            Controls.Add(cancel);
        }

        /// <summary>
        /// The element shown on opening and, after OK, the element entered.
        /// </summary>
        public Meltavex.Libraries.Dicom.DicomData.ElementsRow Element
        {
            get { return m_element; }
            set {
                m_element = value;
                // The high 16 bits of the tag are the group and the low 16 bits the element; for
                // example, 0x00100010 gives 0x0010 and 0x0010.
                _textTag.Text = String.Format(Strings.MainForm0016, (short)(value.Tag >> 16), (short)value.Tag);
                _comboType.SelectedItem = value.Type;
                _textValue.Text = value.Value;
            }
        }

        private void AddRow(string label, Control control, int top)
        {
            Controls.Add(new Label { Text = label, Location = new Point(10, top + 3), Size = new Size(60, 20) });
            control.Location = new Point(75, top);
            control.Size = new Size(335, 20);
            Controls.Add(control);
        }

        private void OnOk(object sender, EventArgs e)
        {
            // The tag must be exactly two hexadecimal parts without a 0x prefix, such as "0010,
            // 0010", and spaces around each part are trimmed.
            string[] parts = _textTag.Text.Split(',');
            ushort group, number;
            if (parts.Length != 2
                || !ushort.TryParse(parts[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out group)
                || !ushort.TryParse(parts[1].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number)) {
                MessageBox.Show(this, Strings.ElementEditor0001, Text);
                return;
            }
            if (_comboType.SelectedItem == null) {
                MessageBox.Show(this, String.Format(Strings.ElementEditor0002, _comboType.Text), Text);
                return;
            }

            // The parts combine back into one tag; for example, 0028 and 0010 give 0x00280010.
            uint tag = ((uint)group << 16) | number;
            Meltavex.Libraries.Dicom.DicomData.ElementsRow row = new Meltavex.Libraries.Dicom.DicomData().Elements.NewElementsRow();
            row.Tag = tag;
            // The name comes from the DicomDataset.Tag member with this value; when there is none,
            // GetName returns null and the tag's decimal number is used.
            row.Name = Enum.GetName(typeof(DicomDataset.Tag), (DicomDataset.Tag)tag) ?? tag.ToString();
            row.Type = (string)_comboType.SelectedItem;
            row.Value = _textValue.Text;
            // Element now refers to the new row, and the row passed in is left unchanged.
            m_element = row;
            DialogResult = DialogResult.OK;
        }
    }
}
