using System.Windows.Forms;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// A text box that takes the key combination typed into it (modifiers and one key) as its
    /// value instead of text, and shows it as text, e.g. "Ctrl+Shift+A".
    /// </summary>
    public class KeystrokeTextBox : TextBox
    {
        public delegate void KeyComboChangedDelegate(Keys keyCombo);

        /// <summary>
        /// Raised when a key combination is typed into the box.
        /// </summary>
        public event KeyComboChangedDelegate KeyComboChanged;

        private static readonly KeysConverter s_keysConverter = new KeysConverter();

        private Keys _keyCombo = Keys.None;

        /// <summary>
        /// The key combination shown; Keys.None shows an empty box. Setting it raises no event.
        /// </summary>
        public Keys KeyCombo
        {
            get { return _keyCombo; }
            set
            {
                _keyCombo = value;
                Text = value == Keys.None ? string.Empty : s_keysConverter.ConvertToString(value);
            }
        }

        /// <summary>
        /// Arrow and other navigation keys are keystrokes to take as well.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
            e.SuppressKeyPress = true;

            // A modifier alone is not a combination yet; the key that follows completes it.
            switch (e.KeyCode)
            {
                case Keys.ShiftKey:
                case Keys.ControlKey:
                case Keys.Menu:
                case Keys.LWin:
                case Keys.RWin:
                    return;
            }

            KeyCombo = e.KeyData;

            KeyComboChangedDelegate handler = KeyComboChanged;
            if (handler != null)
                handler(_keyCombo);
        }
    }
}
