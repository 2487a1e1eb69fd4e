/*
 * Edits cine playback settings (sequencing order, frame rate, auto-start and the DICOM frame-rate
 * flag), each exposed as a property backed by one child control. Changes in the combo, numeric box
 * and auto-start box are re-raised as this control's PropertyChanged.
 */
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.DicomData;
using System;
using System.Windows.Forms;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public partial class CineLayoutControl : UserControl
    {
        public CineLayoutControl()
        {
            InitializeComponent();

            // Add the sequencing combobox items
            foreach (CinePlaybackSequencing sequencing in Enum.GetValues(typeof(CinePlaybackSequencing)))
            {
                // Every enum value is listed but none is preselected, so set PlaybackSequence
                // before reading it.
                _preferredPlaybackSequenceCombo.Items.Add(new EnumComboBoxItem<CinePlaybackSequencing>(sequencing));
            }
        }

        public event EventHandler PropertyChanged;

        private void OnPropertyChanged(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                // The sender becomes this control rather than the child that changed; the original
                // args pass through.
                PropertyChanged(this, e);
            }
        }

        public CinePlaybackSequencing PlaybackSequence
        {
            get
            {
                return ((EnumComboBoxItem<CinePlaybackSequencing>)_preferredPlaybackSequenceCombo.SelectedItem).EnumItem;
            }
            set
            {
                // A new item is built, so selection depends on EnumComboBoxItem comparing equal to
                // the listed one.
                _preferredPlaybackSequenceCombo.SelectedItem = new EnumComboBoxItem<CinePlaybackSequencing>(value);
            }
        }

        public uint DesiredFramerate
        {
            get
            {
                return (uint)_desiredFramerate.Value;
            }
            set
            {
                // Clamped to the designer range 5–60, so 100 becomes 60 and 2 becomes 5.
                _desiredFramerate.Value = Math.Max(_desiredFramerate.Minimum, Math.Min(_desiredFramerate.Maximum, value));
            }
        }

        public bool AutoStartCine
        {
            get
            {
                return _autoStartCheckBox.Checked;
            }
            set
            {
                _autoStartCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Toggling this box raises no PropertyChanged, since its CheckedChanged is not wired.
        /// </summary>
        public bool UseDicomFrameRate
        {
            get
            {
                return _useDicomFrameRate.Checked;
            }
            set
            {
                _useDicomFrameRate.Checked = value;
            }
        }
    }
}
