/*
 * Edits a label font size, chosen from a five-entry combo, and a font color, held as the color
 * button's back color, with an optional reset to defaults the caller supplies.
 * DisplayPropertyChanged records user edits: the combo's change handler and a different dialog
 * color set it, while the FontSize setter and reset clear it after their own selection change.
 */
using Meltavex.Applications.PacsViewer.AppCore.Options;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	public partial class LabelDisplayPropertiesControl : UserControl
	{
		private bool _allowReset;
		/// <summary>
		/// Defaults used only by the reset button; callers replace them through the write-only
		/// DefaultFontSize and DefaultFontColor.
		/// </summary>
		private LabelPreferences.DicomLabelFontSizes _defaultFontSize = LabelPreferences.DicomLabelFontSizes.NORMAL;
		private Color _defaultFontColor = Color.White;

		public LabelDisplayPropertiesControl()
		{
			DisplayPropertyChanged = false;
			InitializeComponent();
			AllowReset = false;
			_fontSizeCombo.SelectedValueChanged += OnSelectedFontSizeChange;
			_fontSizeCombo.Items.Add(new EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>(LabelPreferences.DicomLabelFontSizes.SMALLEST));
			_fontSizeCombo.Items.Add(new EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>(LabelPreferences.DicomLabelFontSizes.SMALLER));
			_fontSizeCombo.Items.Add(new EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>(LabelPreferences.DicomLabelFontSizes.NORMAL));
			_fontSizeCombo.Items.Add(new EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>(LabelPreferences.DicomLabelFontSizes.LARGER));
			_fontSizeCombo.Items.Add(new EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>(LabelPreferences.DicomLabelFontSizes.LARGEST));
			// Given the order the items were added, index 2 is NORMAL.
			_fontSizeCombo.SelectedIndex = 2;
		}

		public LabelPreferences.DicomLabelFontSizes FontSize
		{
			get
			{
				return ((EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>)_fontSizeCombo.SelectedItem).EnumItem;
			}
			set
			{
				// ComboBox matches SelectedItem against its items with Equals, so a fresh wrapper
				// selects an entry only if it equals the listed one. The flag is cleared
				// afterwards because this change raises SelectedValueChanged.
				_fontSizeCombo.SelectedItem = new EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>(value);
				DisplayPropertyChanged = false;
			}
		}

		public Color FontColor
		{
			get
			{
				return _colorBtn.BackColor;
			}
			set
			{
				_colorBtn.BackColor = value;
			}
		}

		public LabelPreferences.DicomLabelFontSizes DefaultFontSize
		{
			set
			{
				_defaultFontSize = value;
			}
		}

		public Color DefaultFontColor
		{
			set
			{
				_defaultFontColor = value;
			}
		}

		public bool DisplayPropertyChanged { get; set; }

		public bool AllowReset
		{
			get
			{
				return _allowReset;
			}
			set
			{
				_allowReset = value;
				// Hidden and disabled together, so the defaults can be restored only when reset is
				// allowed.
				_reset.Visible = _reset.Enabled = value;
			}
		}

		private void OnSelectedFontSizeChange(object sender, EventArgs e)
		{
			DisplayPropertyChanged = true;
		}

		private void OnColorBtnClicked(object sender, EventArgs e)
		{
			_colorChooserDlg.AnyColor = true;

			// Seeds the dialog's custom colors and its selection with the current color; the flag
			// is set only if the accepted color differs.
			_colorChooserDlg.CustomColors = new int[] { System.Drawing.ColorTranslator.ToOle(_colorBtn.BackColor) };
			_colorChooserDlg.Color = _colorBtn.BackColor;

			if (_colorChooserDlg.ShowDialog() == DialogResult.OK)
			{
				if (_colorBtn.BackColor != _colorChooserDlg.Color)
				{
					DisplayPropertyChanged = true;
				}
				_colorBtn.BackColor = _colorChooserDlg.Color;
			}
		}

		private void OnResetClick(object sender, EventArgs e)
		{
			_colorBtn.BackColor = _defaultFontColor;
			_fontSizeCombo.SelectedItem = new EnumComboBoxItem<LabelPreferences.DicomLabelFontSizes>(_defaultFontSize);
			DisplayPropertyChanged = false;
		}
	}
}
