/*
 * Runs a floating tool window from which the user picks spine labels, either vertebral bodies or
 * discs, each shown as a button on one of two tabs. The text box always carries the label to use
 * next: picking a button copies its text in, and reading SpineLabel returns that text and then
 * steps the selection one button up or down the current tab's ordered list. On load, the start
 * tab, start button and direction come from a per-study preference lookup keyed by
 * StudyDescription and Modality. The hide/show button and the options dialog push visibility and
 * drawing settings for spine label references into DicomImageView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Common;

namespace Meltavex.Applications.PacsViewer
{
    public class SpineLabelForm : ViewerChildWindow
    {
        /// <summary>
        /// Designer controls must exist before InitializeButtonLists fills the ordered lists from
        /// them. SaveSize is set false after InitializeComponent, overriding the true it assigns
        /// there. The initial selections are written to the fields directly, bypassing the setters,
        /// so no highlight or text appears until OnLoad runs.
        /// </summary>
        public SpineLabelForm()
        {
            InitializeComponent();
            SaveSize = false;
            InitializeButtonLists();
            _selectedDirectionButton = _downButton;
            _selectedVertebralBodyButton = _vertebralBodyC2Button;
            _selectedDiscButton = _discC2_3Button;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, with the parent form and preference
        /// provider handed to the base window.
        /// </summary>
        public SpineLabelForm(Form parent, IDialogPreferenceProvider prefProvider)
            : base(parent, prefProvider)
        {
            InitializeComponent();
            SaveSize = false;
            InitializeButtonLists();
            _selectedDirectionButton = _downButton;
            _selectedVertebralBodyButton = _vertebralBodyC2Button;
            _selectedDiscButton = _discC2_3Button;
        }

        /// <summary>
        /// Read only in OnLoad to look up labeling preferences, so it must be set before the form
        /// is shown; later changes have no effect.
        /// </summary>
        public String StudyDescription { get; set; }

        public String Modality { get; set; }

        /// <summary>
        /// Applies the looked-up preferences, or fixed defaults when none are found, then syncs the
        /// text box and shows references.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            SpineLabelingOption spineLabelingOption =
                SpineLabelingPreferences.GetSpineLabelingOption(StudyDescription, this.Modality);

            if (spineLabelingOption != null)
            {
                // PerformClick routes through OnDirectionButtonClicked, so the highlight and
                // _currentDirection update exactly as for a user click.
                if (spineLabelingOption.Direction == SpineLabelOptionDirectionType.InferiorToSuperior)
                {
                    _upButton.PerformClick();
                }
                else
                {
                    _downButton.PerformClick();
                }

                // The preference's start label is turned into its localized name so it can be
                // compared with button captions, which come from localized resources.
                String startLabel = EnumRes.GetEnumLocaleName<SpineLabelOptionStartLabelType>(
                    spineLabelingOption.StartLabel);

                if (spineLabelingOption.SpinePart == SpineLabelOptionSpinePartType.VertebralBody)
                {
                    // The tab is chosen before any selection is made, because the selection
                    // setters refresh the text from whichever tab is active.
                    _spineLabelingTabControl.SelectedTab = _vertebralBodyTabPage;

                    // The match is an exact caption comparison. When nothing matches, C2 is used,
                    // and the disc tab is reset to its first button.
                    Button button = VertebralBodyButtonList.Find(delegate(Button button0) { return (button0.Text == startLabel); });
                    OnVertebralBodyButtonClicked(button != null ? button : _vertebralBodyC2Button, null); OnDiscButtonClicked(_discC2_3Button, null);
                }
                else
                {
                    _spineLabelingTabControl.SelectedTab = _discTabPage;

                    // Mirror of the vertebral branch: find the disc start by caption, fall back to
                    // C2-3, and reset the vertebral tab to C2.
                    Button button = DiscButtonList.Find(delegate(Button button0) { return (button0.Text == startLabel); });
                    OnDiscButtonClicked(button != null ? button : _discC2_3Button, null);
                    OnVertebralBodyButtonClicked(_vertebralBodyC2Button, null);
                }
            }
            else
            {
                // Without a stored option: vertebral tab, downward direction, and the first button
                // on each tab.
                _spineLabelingTabControl.SelectedTab = _vertebralBodyTabPage;
                _downButton.PerformClick();
                OnDiscButtonClicked(_discC2_3Button, null);
                OnVertebralBodyButtonClicked(_vertebralBodyC2Button, null);
            }

            UpdateSpineLabelText();
            // Going through the property also pushes the flag to DicomImageView and sets the
            // hide/show caption.
            HideSpineLabelReferences = false;
        }

        /// <summary>
        /// Focus is handed back to the text box so it stays the active control inside this window.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.ActiveControl = _labelTextBox;
        }

        /// <summary>
        /// Switching tabs replaces the text box contents, including anything typed, with the newly
        /// active tab's selected button caption.
        /// </summary>
        private void OnTabPageSelected(object sender, TabControlEventArgs e)
        {
            UpdateSpineLabelText();
        }

        /// <summary>
        /// Also called directly from OnLoad with a null EventArgs; sender must be a Button or the
        /// cast throws.
        /// </summary>
        private void OnVertebralBodyButtonClicked(object sender, EventArgs e)
        {
            SelectedVertebralBodyButton = (Button)sender;
            this.ActiveControl = _labelTextBox;
        }

        private void OnDiscButtonClicked(object sender, EventArgs e)
        {
            SelectedDiscButton = (Button)sender;
            this.ActiveControl = _labelTextBox;
        }

        private void OnDirectionButtonClicked(object sender, EventArgs e)
        {
            SelectedDirectionButton = (Button)sender;
            this.ActiveControl = _labelTextBox;
        }

        /// <summary>
        /// Background colors for unselected and selected label buttons. They take effect because
        /// the designer sets UseVisualStyleBackColor to false on those buttons.
        /// </summary>
        private static Color SpineLabelButtonBackgroundColor = SystemColors.Control;
        private static Color SelectedSpineLabelButtonBackgroundColor = SystemColors.GradientActiveCaption;

        /// <summary>
        /// The setter forwards the flag to DicomImageView and relabels the hide/show button to
        /// offer the opposite action.
        /// </summary>
        public bool HideSpineLabelReferences
        {
            get
            {
                return _hideSpineLabelReferences;
            }

            set
            {
                _hideSpineLabelReferences = value;
                DicomImageView.HideSpineLabelReferences = _hideSpineLabelReferences;
                UpdateHideShowButton();
            }
        }

        private bool _hideSpineLabelReferences;

        /// <summary>
        /// Reading this has a side effect. It returns the current text and then may advance the
        /// selection. Example: vertebral tab, direction Down, C3 selected with text "C3": the
        /// caller gets "C3", and C4 becomes selected with "C4" in the text box. Setting it only
        /// changes the text box. If that text no longer equals the selected caption, the next read
        /// does not advance.
        /// </summary>
        public String SpineLabel
        {
            get
            {
                String label = _labelTextBox.Text;
                CalculateNextLabel();
                return label;
            }

            set
            {
                _labelTextBox.Text = value;
            }
        }

        /// <summary>
        /// Each of these setters clears the highlight on the old button and applies it to the new
        /// one. Null is tolerated on either side.
        /// </summary>
        private Button SelectedDirectionButton
        {
            get
            {
                return _selectedDirectionButton;
            }

            set
            {
                if (_selectedDirectionButton != null)
                {
                    _selectedDirectionButton.BackColor = SpineLabelButtonBackgroundColor;
                }

                _selectedDirectionButton = value;

                if (_selectedDirectionButton != null)
                {
                    _selectedDirectionButton.BackColor = SelectedSpineLabelButtonBackgroundColor;
                }

                // Keeps _currentDirection in step with the highlighted direction button.
                OnSelectedDirectionButtonChanged();
            }
        }

        /// <summary>
        /// The text is refreshed even when this tab is inactive. UpdateSpineLabelText reads the
        /// active tab, so the box still shows that tab's selection.
        /// </summary>
        public Button SelectedVertebralBodyButton
        {
            get
            {
                return _selectedVertebralBodyButton;
            }

            set
            {
                if (_selectedVertebralBodyButton != null)
                {
                    _selectedVertebralBodyButton.BackColor = SpineLabelButtonBackgroundColor;
                }

                _selectedVertebralBodyButton = value;

                if (_selectedVertebralBodyButton != null)
                {
                    _selectedVertebralBodyButton.BackColor = SelectedSpineLabelButtonBackgroundColor;
                }

                UpdateSpineLabelText();
            }
        }

        public Button SelectedDiscButton
        {
            get
            {
                return _selectedDiscButton;
            }

            set
            {
                if (_selectedDiscButton != null)
                {
                    _selectedDiscButton.BackColor = SpineLabelButtonBackgroundColor;
                }

                _selectedDiscButton = value;

                if (_selectedDiscButton != null)
                {
                    _selectedDiscButton.BackColor = SelectedSpineLabelButtonBackgroundColor;
                }

                UpdateSpineLabelText();
            }
        }

        /// <summary>
        /// Any tab other than the disc page counts as the vertebral body tab.
        /// </summary>
        public Button SelectedButton
        {
            get
            {
                if (_spineLabelingTabControl.SelectedTab == _discTabPage)
                {
                    return SelectedDiscButton;
                }
                else
                {
                    return SelectedVertebralBodyButton;
                }
            }
        }

        public List<Button> VertebralBodyButtonList
        {
            get
            {
                return _vertebralBodyButtonList;
            }
        }

        public List<Button> DiscButtonList
        {
            get
            {
                return _discButtonList;
            }
        }

        /// <summary>
        /// Uses the same tab test as SelectedButton, so the two always refer to the same tab.
        /// </summary>
        public List<Button> CurrentButtonList
        {
            get
            {
                if (_spineLabelingTabControl.SelectedTab == _discTabPage)
                {
                    return DiscButtonList;
                }
                else
                {
                    return VertebralBodyButtonList;
                }
            }
        }

        /// <summary>
        /// With no selected button, the text box keeps whatever it currently holds.
        /// </summary>
        private void UpdateSpineLabelText()
        {
            if (SelectedButton != null)
            {
                _labelTextBox.Text = SelectedButton.Text;
            }
        }

        private void UpdateHideShowButton()
        {
            _hideShowButton.Text = _hideSpineLabelReferences ? Strings.SpineLabelingShowRefs : Strings.SpineLabelingHideRefs;
        }

        /// <summary>
        /// Any button other than up, including null, falls back to Down.
        /// </summary>
        private void OnSelectedDirectionButtonChanged()
        {
            if (_selectedDirectionButton == _downButton)
            {
                _currentDirection = SpineLabelDirection.Down;
            }
            else if (_selectedDirectionButton == _upButton)
            {
                _currentDirection = SpineLabelDirection.Up;
            }
            else
            {
                _currentDirection = SpineLabelDirection.Down;
            }
        }

        /// <summary>
        /// Clears the hide flag on close so references are not left hidden in the image views after
        /// this window goes away.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            HideSpineLabelReferences = false;
        }

        /// <summary>
        /// Moves the selection one place along the active list, with index + 1 for Down and index -
        /// 1 for Up, clamped by ignoring out-of-range moves. At C2 going Up, 0 - 1 = -1, so nothing
        /// changes. At S1 going Down, 23 + 1 = 24 equals the count of 24, so nothing changes. A
        /// selected button not found in the list gives IndexOf -1, so Down lands on index 0 and Up
        /// does nothing.
        /// </summary>
        private void CalculateNextLabel()
        {
            Button selectedButton = SelectedButton;
            List<Button> buttonList = CurrentButtonList;

            if (selectedButton == null)
            {
                return;
            }

            // Typed custom text suppresses stepping, so the user's edit remains in the box for the
            // next read.
            if (_labelTextBox.Text != selectedButton.Text)
            {
                return;
            }

            int nextIndex = buttonList.IndexOf(selectedButton) + (_currentDirection == SpineLabelDirection.Down ? 1 : -1);

            if ((nextIndex >= 0) && (nextIndex < buttonList.Count))
            {
                selectedButton = buttonList[nextIndex];
                // Clicking programmatically runs the tab's click handler, which updates highlight
                // and text together.
                selectedButton.PerformClick();
            }
        }

        /// <summary>
        /// The order added here, from C2 down to S1, is the stepping order used by
        /// CalculateNextLabel. It does not follow the designer's Controls order, which runs
        /// differently. Counts are 24 bodies and 23 discs.
        /// </summary>
        private void InitializeButtonLists()
        {
            _vertebralBodyButtonList.Add(_vertebralBodyC2Button);
            _vertebralBodyButtonList.Add(_vertebralBodyC3Button);
            _vertebralBodyButtonList.Add(_vertebralBodyC4Button);
            _vertebralBodyButtonList.Add(_vertebralBodyC5Button);
            _vertebralBodyButtonList.Add(_vertebralBodyC6Button);
            _vertebralBodyButtonList.Add(_vertebralBodyC7Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT1Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT2Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT3Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT4Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT5Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT6Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT7Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT8Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT9Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT10Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT11Button);
            _vertebralBodyButtonList.Add(_vertebralBodyT12Button);
            _vertebralBodyButtonList.Add(_vertebralBodyL1Button);
            _vertebralBodyButtonList.Add(_vertebralBodyL2Button);
            _vertebralBodyButtonList.Add(_vertebralBodyL3Button);
            _vertebralBodyButtonList.Add(_vertebralBodyL4Button);
            _vertebralBodyButtonList.Add(_vertebralBodyL5Button);
            _vertebralBodyButtonList.Add(_vertebralBodyS1Button);

            _discButtonList.Add(_discC2_3Button);
            _discButtonList.Add(_discC3_4Button);
            _discButtonList.Add(_discC4_5Button);
            _discButtonList.Add(_discC5_6Button);
            _discButtonList.Add(_discC6_7Button);
            _discButtonList.Add(_discC7_T1Button);
            _discButtonList.Add(_discT1_2Button);
            _discButtonList.Add(_discT2_3Button);
            _discButtonList.Add(_discT3_4Button);
            _discButtonList.Add(_discT4_5Button);
            _discButtonList.Add(_discT5_6Button);
            _discButtonList.Add(_discT6_7Button);
            _discButtonList.Add(_discT7_8Button);
            _discButtonList.Add(_discT8_9Button);
            _discButtonList.Add(_discT9_10Button);
            _discButtonList.Add(_discT10_11Button);
            _discButtonList.Add(_discT11_12Button);
            _discButtonList.Add(_discT12_L1Button);
            _discButtonList.Add(_discL1_2Button);
            _discButtonList.Add(_discL2_3Button);
            _discButtonList.Add(_discL3_4Button);
            _discButtonList.Add(_discL4_5Button);
            _discButtonList.Add(_discL5_S1Button);
        }

        private void OnOptionsButtonClicked(object sender, EventArgs e)
        {
            SpineLabelingOptionsForm optionsForm = new SpineLabelingOptionsForm(this);

            // Settings are applied only when the dialog returns OK. Each value is re-read from the
            // application preferences, which the dialog is expected to have updated.
            if (optionsForm.ShowDialog(this) == DialogResult.OK)
            {
                DicomImageView.DisplaySpineLabelReferencesCoplanarMatching = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarMatching;
                DicomImageView.DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries;
                DicomImageView.DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries;

                // The preference holds a packed 32-bit ARGB integer. Pen and brush are both built
                // from that one color so lines and text match.
                Color spineLabelColor = Color.FromArgb(App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceColorARGB);
                DicomImageView.SpineLabelReferencePen = new Pen(spineLabelColor);
                DicomImageView.SpineLabelReferenceBrush = new SolidBrush(spineLabelColor);
                DicomImageView.SpineLabelReferenceFont = new Font(
                    App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontName,
                    App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontSize,
                    App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontStyle,
                    App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGraphicsUnit,
                    App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiCharSet,
                    App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiVerticalFont);
                // Redrawing makes the new colors, font and coplanar display flags visible
                // immediately in every view.
                DicomImageView.RedrawAllViews();
            }
        }

        private void OnHideShowButtonClicked(object sender, EventArgs e)
        {
            // Toggles the flag through the property, so the views and the button caption change
            // with it.
            HideSpineLabelReferences = (_hideSpineLabelReferences == false);
        }

        #region Designer Code

        /// <summary>
        /// Initial capacities match the 24 and 23 buttons added in InitializeButtonLists.
        /// </summary>
        private List<Button> _vertebralBodyButtonList = new List<Button>(24);
        private List<Button> _discButtonList = new List<Button>(23);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, size and layout of each control come from the form's resources. Each label
        /// button's Click is bound to the handler for its tab, and the window is a fixed tool
        /// window kept on top and out of the taskbar. SaveSize = true here is overridden in both
        /// constructors.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpineLabelForm));
            this._spineLabelLabel = new System.Windows.Forms.Label();
            this._upButton = new System.Windows.Forms.Button();
            this._downButton = new System.Windows.Forms.Button();
            this._directionLabel = new System.Windows.Forms.Label();
            this._spineLabelingTabControl = new System.Windows.Forms.TabControl();
            this._vertebralBodyTabPage = new System.Windows.Forms.TabPage();
            this._vertebralBodyC2Button = new System.Windows.Forms.Button();
            this._vertebralBodyS1Button = new System.Windows.Forms.Button();
            this._vertebralBodyL5Button = new System.Windows.Forms.Button();
            this._vertebralBodyL4Button = new System.Windows.Forms.Button();
            this._vertebralBodyL3Button = new System.Windows.Forms.Button();
            this._vertebralBodyL2Button = new System.Windows.Forms.Button();
            this._vertebralBodyL1Button = new System.Windows.Forms.Button();
            this._vertebralBodyT12Button = new System.Windows.Forms.Button();
            this._vertebralBodyT11Button = new System.Windows.Forms.Button();
            this._vertebralBodyT10Button = new System.Windows.Forms.Button();
            this._vertebralBodyT9Button = new System.Windows.Forms.Button();
            this._vertebralBodyT8Button = new System.Windows.Forms.Button();
            this._vertebralBodyT7Button = new System.Windows.Forms.Button();
            this._vertebralBodyT6Button = new System.Windows.Forms.Button();
            this._vertebralBodyT5Button = new System.Windows.Forms.Button();
            this._vertebralBodyT4Button = new System.Windows.Forms.Button();
            this._vertebralBodyT3Button = new System.Windows.Forms.Button();
            this._vertebralBodyT2Button = new System.Windows.Forms.Button();
            this._vertebralBodyT1Button = new System.Windows.Forms.Button();
            this._vertebralBodyC7Button = new System.Windows.Forms.Button();
            this._vertebralBodyC6Button = new System.Windows.Forms.Button();
            this._vertebralBodyC5Button = new System.Windows.Forms.Button();
            this._vertebralBodyC4Button = new System.Windows.Forms.Button();
            this._vertebralBodyC3Button = new System.Windows.Forms.Button();
            this._discTabPage = new System.Windows.Forms.TabPage();
            this._discL5_S1Button = new System.Windows.Forms.Button();
            this._discL4_5Button = new System.Windows.Forms.Button();
            this._discL3_4Button = new System.Windows.Forms.Button();
            this._discL2_3Button = new System.Windows.Forms.Button();
            this._discL1_2Button = new System.Windows.Forms.Button();
            this._discT12_L1Button = new System.Windows.Forms.Button();
            this._discT11_12Button = new System.Windows.Forms.Button();
            this._discT10_11Button = new System.Windows.Forms.Button();
            this._discT9_10Button = new System.Windows.Forms.Button();
            this._discT8_9Button = new System.Windows.Forms.Button();
            this._discT7_8Button = new System.Windows.Forms.Button();
            this._discT6_7Button = new System.Windows.Forms.Button();
            this._discT5_6Button = new System.Windows.Forms.Button();
            this._discT4_5Button = new System.Windows.Forms.Button();
            this._discT3_4Button = new System.Windows.Forms.Button();
            this._discT2_3Button = new System.Windows.Forms.Button();
            this._discT1_2Button = new System.Windows.Forms.Button();
            this._discC7_T1Button = new System.Windows.Forms.Button();
            this._discC6_7Button = new System.Windows.Forms.Button();
            this._discC5_6Button = new System.Windows.Forms.Button();
            this._discC4_5Button = new System.Windows.Forms.Button();
            this._discC3_4Button = new System.Windows.Forms.Button();
            this._discC2_3Button = new System.Windows.Forms.Button();
            this._labelTextBox = new System.Windows.Forms.TextBox();
            this._optionsButton = new System.Windows.Forms.Button();
            this._hideShowButton = new System.Windows.Forms.Button();
            this._spineLabelingTabControl.SuspendLayout();
            this._vertebralBodyTabPage.SuspendLayout();
            this._discTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // _spineLabelLabel
            // 
            resources.ApplyResources(this._spineLabelLabel, "_spineLabelLabel");
            this._spineLabelLabel.Name = "_spineLabelLabel";
            // 
            // _upButton
            // 
            this._upButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._upButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._upButton, "_upButton");
            this._upButton.Name = "_upButton";
            this._upButton.UseVisualStyleBackColor = false;
            this._upButton.Click += new System.EventHandler(this.OnDirectionButtonClicked);
            // 
            // _downButton
            // 
            this._downButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._downButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._downButton, "_downButton");
            this._downButton.Name = "_downButton";
            this._downButton.UseVisualStyleBackColor = false;
            this._downButton.Click += new System.EventHandler(this.OnDirectionButtonClicked);
            // 
            // _directionLabel
            // 
            resources.ApplyResources(this._directionLabel, "_directionLabel");
            this._directionLabel.Name = "_directionLabel";
            // 
            // _spineLabelingTabControl
            // 
            this._spineLabelingTabControl.Controls.Add(this._vertebralBodyTabPage);
            this._spineLabelingTabControl.Controls.Add(this._discTabPage);
            resources.ApplyResources(this._spineLabelingTabControl, "_spineLabelingTabControl");
            this._spineLabelingTabControl.Name = "_spineLabelingTabControl";
            this._spineLabelingTabControl.SelectedIndex = 0;
            this._spineLabelingTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.OnTabPageSelected);
            // 
            // _vertebralBodyTabPage
            // 
            this._vertebralBodyTabPage.BackColor = System.Drawing.SystemColors.Control;
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyC2Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyS1Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyL5Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyL4Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyL3Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyL2Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyL1Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT12Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT11Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT10Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT9Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT8Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT7Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT6Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT5Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT4Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT3Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT2Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyT1Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyC7Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyC6Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyC5Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyC4Button);
            this._vertebralBodyTabPage.Controls.Add(this._vertebralBodyC3Button);
            resources.ApplyResources(this._vertebralBodyTabPage, "_vertebralBodyTabPage");
            this._vertebralBodyTabPage.Name = "_vertebralBodyTabPage";
            // 
            // _vertebralBodyC2Button
            // 
            this._vertebralBodyC2Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyC2Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyC2Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyC2Button, "_vertebralBodyC2Button");
            this._vertebralBodyC2Button.Name = "_vertebralBodyC2Button";
            this._vertebralBodyC2Button.UseVisualStyleBackColor = false;
            this._vertebralBodyC2Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyS1Button
            // 
            this._vertebralBodyS1Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyS1Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyS1Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyS1Button, "_vertebralBodyS1Button");
            this._vertebralBodyS1Button.Name = "_vertebralBodyS1Button";
            this._vertebralBodyS1Button.UseVisualStyleBackColor = false;
            this._vertebralBodyS1Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyL5Button
            // 
            this._vertebralBodyL5Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyL5Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyL5Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyL5Button, "_vertebralBodyL5Button");
            this._vertebralBodyL5Button.Name = "_vertebralBodyL5Button";
            this._vertebralBodyL5Button.UseVisualStyleBackColor = false;
            this._vertebralBodyL5Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyL4Button
            // 
            this._vertebralBodyL4Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyL4Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyL4Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyL4Button, "_vertebralBodyL4Button");
            this._vertebralBodyL4Button.Name = "_vertebralBodyL4Button";
            this._vertebralBodyL4Button.UseVisualStyleBackColor = false;
            this._vertebralBodyL4Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyL3Button
            // 
            this._vertebralBodyL3Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyL3Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyL3Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyL3Button, "_vertebralBodyL3Button");
            this._vertebralBodyL3Button.Name = "_vertebralBodyL3Button";
            this._vertebralBodyL3Button.UseVisualStyleBackColor = false;
            this._vertebralBodyL3Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyL2Button
            // 
            this._vertebralBodyL2Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyL2Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyL2Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyL2Button, "_vertebralBodyL2Button");
            this._vertebralBodyL2Button.Name = "_vertebralBodyL2Button";
            this._vertebralBodyL2Button.UseVisualStyleBackColor = false;
            this._vertebralBodyL2Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyL1Button
            // 
            this._vertebralBodyL1Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyL1Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyL1Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyL1Button, "_vertebralBodyL1Button");
            this._vertebralBodyL1Button.Name = "_vertebralBodyL1Button";
            this._vertebralBodyL1Button.UseVisualStyleBackColor = false;
            this._vertebralBodyL1Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT12Button
            // 
            this._vertebralBodyT12Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT12Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT12Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT12Button, "_vertebralBodyT12Button");
            this._vertebralBodyT12Button.Name = "_vertebralBodyT12Button";
            this._vertebralBodyT12Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT12Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT11Button
            // 
            this._vertebralBodyT11Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT11Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT11Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT11Button, "_vertebralBodyT11Button");
            this._vertebralBodyT11Button.Name = "_vertebralBodyT11Button";
            this._vertebralBodyT11Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT11Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT10Button
            // 
            this._vertebralBodyT10Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT10Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT10Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT10Button, "_vertebralBodyT10Button");
            this._vertebralBodyT10Button.Name = "_vertebralBodyT10Button";
            this._vertebralBodyT10Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT10Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT9Button
            // 
            this._vertebralBodyT9Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT9Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT9Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT9Button, "_vertebralBodyT9Button");
            this._vertebralBodyT9Button.Name = "_vertebralBodyT9Button";
            this._vertebralBodyT9Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT9Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT8Button
            // 
            this._vertebralBodyT8Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT8Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT8Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT8Button, "_vertebralBodyT8Button");
            this._vertebralBodyT8Button.Name = "_vertebralBodyT8Button";
            this._vertebralBodyT8Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT8Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT7Button
            // 
            this._vertebralBodyT7Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT7Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT7Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT7Button, "_vertebralBodyT7Button");
            this._vertebralBodyT7Button.Name = "_vertebralBodyT7Button";
            this._vertebralBodyT7Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT7Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT6Button
            // 
            this._vertebralBodyT6Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT6Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT6Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT6Button, "_vertebralBodyT6Button");
            this._vertebralBodyT6Button.Name = "_vertebralBodyT6Button";
            this._vertebralBodyT6Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT6Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT5Button
            // 
            this._vertebralBodyT5Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT5Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT5Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT5Button, "_vertebralBodyT5Button");
            this._vertebralBodyT5Button.Name = "_vertebralBodyT5Button";
            this._vertebralBodyT5Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT5Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT4Button
            // 
            this._vertebralBodyT4Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT4Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT4Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT4Button, "_vertebralBodyT4Button");
            this._vertebralBodyT4Button.Name = "_vertebralBodyT4Button";
            this._vertebralBodyT4Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT4Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT3Button
            // 
            this._vertebralBodyT3Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT3Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT3Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT3Button, "_vertebralBodyT3Button");
            this._vertebralBodyT3Button.Name = "_vertebralBodyT3Button";
            this._vertebralBodyT3Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT3Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT2Button
            // 
            this._vertebralBodyT2Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT2Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT2Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT2Button, "_vertebralBodyT2Button");
            this._vertebralBodyT2Button.Name = "_vertebralBodyT2Button";
            this._vertebralBodyT2Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT2Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyT1Button
            // 
            this._vertebralBodyT1Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyT1Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyT1Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyT1Button, "_vertebralBodyT1Button");
            this._vertebralBodyT1Button.Name = "_vertebralBodyT1Button";
            this._vertebralBodyT1Button.UseVisualStyleBackColor = false;
            this._vertebralBodyT1Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyC7Button
            // 
            this._vertebralBodyC7Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyC7Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyC7Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyC7Button, "_vertebralBodyC7Button");
            this._vertebralBodyC7Button.Name = "_vertebralBodyC7Button";
            this._vertebralBodyC7Button.UseVisualStyleBackColor = false;
            this._vertebralBodyC7Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyC6Button
            // 
            this._vertebralBodyC6Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyC6Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyC6Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyC6Button, "_vertebralBodyC6Button");
            this._vertebralBodyC6Button.Name = "_vertebralBodyC6Button";
            this._vertebralBodyC6Button.UseVisualStyleBackColor = false;
            this._vertebralBodyC6Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyC5Button
            // 
            this._vertebralBodyC5Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyC5Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyC5Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyC5Button, "_vertebralBodyC5Button");
            this._vertebralBodyC5Button.Name = "_vertebralBodyC5Button";
            this._vertebralBodyC5Button.UseVisualStyleBackColor = false;
            this._vertebralBodyC5Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyC4Button
            // 
            this._vertebralBodyC4Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyC4Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyC4Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyC4Button, "_vertebralBodyC4Button");
            this._vertebralBodyC4Button.Name = "_vertebralBodyC4Button";
            this._vertebralBodyC4Button.UseVisualStyleBackColor = false;
            this._vertebralBodyC4Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _vertebralBodyC3Button
            // 
            this._vertebralBodyC3Button.FlatAppearance.BorderSize = 0;
            this._vertebralBodyC3Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._vertebralBodyC3Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._vertebralBodyC3Button, "_vertebralBodyC3Button");
            this._vertebralBodyC3Button.Name = "_vertebralBodyC3Button";
            this._vertebralBodyC3Button.UseVisualStyleBackColor = false;
            this._vertebralBodyC3Button.Click += new System.EventHandler(this.OnVertebralBodyButtonClicked);
            // 
            // _discTabPage
            // 
            this._discTabPage.BackColor = System.Drawing.SystemColors.Control;
            this._discTabPage.Controls.Add(this._discL5_S1Button);
            this._discTabPage.Controls.Add(this._discL4_5Button);
            this._discTabPage.Controls.Add(this._discL3_4Button);
            this._discTabPage.Controls.Add(this._discL2_3Button);
            this._discTabPage.Controls.Add(this._discL1_2Button);
            this._discTabPage.Controls.Add(this._discT12_L1Button);
            this._discTabPage.Controls.Add(this._discT11_12Button);
            this._discTabPage.Controls.Add(this._discT10_11Button);
            this._discTabPage.Controls.Add(this._discT9_10Button);
            this._discTabPage.Controls.Add(this._discT8_9Button);
            this._discTabPage.Controls.Add(this._discT7_8Button);
            this._discTabPage.Controls.Add(this._discT6_7Button);
            this._discTabPage.Controls.Add(this._discT5_6Button);
            this._discTabPage.Controls.Add(this._discT4_5Button);
            this._discTabPage.Controls.Add(this._discT3_4Button);
            this._discTabPage.Controls.Add(this._discT2_3Button);
            this._discTabPage.Controls.Add(this._discT1_2Button);
            this._discTabPage.Controls.Add(this._discC7_T1Button);
            this._discTabPage.Controls.Add(this._discC6_7Button);
            this._discTabPage.Controls.Add(this._discC5_6Button);
            this._discTabPage.Controls.Add(this._discC4_5Button);
            this._discTabPage.Controls.Add(this._discC3_4Button);
            this._discTabPage.Controls.Add(this._discC2_3Button);
            resources.ApplyResources(this._discTabPage, "_discTabPage");
            this._discTabPage.Name = "_discTabPage";
            // 
            // _discL5_S1Button
            // 
            this._discL5_S1Button.FlatAppearance.BorderSize = 0;
            this._discL5_S1Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discL5_S1Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discL5_S1Button, "_discL5_S1Button");
            this._discL5_S1Button.Name = "_discL5_S1Button";
            this._discL5_S1Button.UseVisualStyleBackColor = false;
            this._discL5_S1Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discL4_5Button
            // 
            this._discL4_5Button.FlatAppearance.BorderSize = 0;
            this._discL4_5Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discL4_5Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discL4_5Button, "_discL4_5Button");
            this._discL4_5Button.Name = "_discL4_5Button";
            this._discL4_5Button.UseVisualStyleBackColor = false;
            this._discL4_5Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discL3_4Button
            // 
            this._discL3_4Button.FlatAppearance.BorderSize = 0;
            this._discL3_4Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discL3_4Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discL3_4Button, "_discL3_4Button");
            this._discL3_4Button.Name = "_discL3_4Button";
            this._discL3_4Button.UseVisualStyleBackColor = false;
            this._discL3_4Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discL2_3Button
            // 
            this._discL2_3Button.FlatAppearance.BorderSize = 0;
            this._discL2_3Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discL2_3Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discL2_3Button, "_discL2_3Button");
            this._discL2_3Button.Name = "_discL2_3Button";
            this._discL2_3Button.UseVisualStyleBackColor = false;
            this._discL2_3Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discL1_2Button
            // 
            this._discL1_2Button.FlatAppearance.BorderSize = 0;
            this._discL1_2Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discL1_2Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discL1_2Button, "_discL1_2Button");
            this._discL1_2Button.Name = "_discL1_2Button";
            this._discL1_2Button.UseVisualStyleBackColor = false;
            this._discL1_2Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT12_L1Button
            // 
            this._discT12_L1Button.FlatAppearance.BorderSize = 0;
            this._discT12_L1Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT12_L1Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT12_L1Button, "_discT12_L1Button");
            this._discT12_L1Button.Name = "_discT12_L1Button";
            this._discT12_L1Button.UseVisualStyleBackColor = false;
            this._discT12_L1Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT11_12Button
            // 
            this._discT11_12Button.FlatAppearance.BorderSize = 0;
            this._discT11_12Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT11_12Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT11_12Button, "_discT11_12Button");
            this._discT11_12Button.Name = "_discT11_12Button";
            this._discT11_12Button.UseVisualStyleBackColor = false;
            this._discT11_12Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT10_11Button
            // 
            this._discT10_11Button.FlatAppearance.BorderSize = 0;
            this._discT10_11Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT10_11Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT10_11Button, "_discT10_11Button");
            this._discT10_11Button.Name = "_discT10_11Button";
            this._discT10_11Button.UseVisualStyleBackColor = false;
            this._discT10_11Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT9_10Button
            // 
            this._discT9_10Button.FlatAppearance.BorderSize = 0;
            this._discT9_10Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT9_10Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT9_10Button, "_discT9_10Button");
            this._discT9_10Button.Name = "_discT9_10Button";
            this._discT9_10Button.UseVisualStyleBackColor = false;
            this._discT9_10Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT8_9Button
            // 
            this._discT8_9Button.FlatAppearance.BorderSize = 0;
            this._discT8_9Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT8_9Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT8_9Button, "_discT8_9Button");
            this._discT8_9Button.Name = "_discT8_9Button";
            this._discT8_9Button.UseVisualStyleBackColor = false;
            this._discT8_9Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT7_8Button
            // 
            this._discT7_8Button.FlatAppearance.BorderSize = 0;
            this._discT7_8Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT7_8Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT7_8Button, "_discT7_8Button");
            this._discT7_8Button.Name = "_discT7_8Button";
            this._discT7_8Button.UseVisualStyleBackColor = false;
            this._discT7_8Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT6_7Button
            // 
            this._discT6_7Button.FlatAppearance.BorderSize = 0;
            this._discT6_7Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT6_7Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT6_7Button, "_discT6_7Button");
            this._discT6_7Button.Name = "_discT6_7Button";
            this._discT6_7Button.UseVisualStyleBackColor = false;
            this._discT6_7Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT5_6Button
            // 
            this._discT5_6Button.FlatAppearance.BorderSize = 0;
            this._discT5_6Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT5_6Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT5_6Button, "_discT5_6Button");
            this._discT5_6Button.Name = "_discT5_6Button";
            this._discT5_6Button.UseVisualStyleBackColor = false;
            this._discT5_6Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT4_5Button
            // 
            this._discT4_5Button.FlatAppearance.BorderSize = 0;
            this._discT4_5Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT4_5Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT4_5Button, "_discT4_5Button");
            this._discT4_5Button.Name = "_discT4_5Button";
            this._discT4_5Button.UseVisualStyleBackColor = false;
            this._discT4_5Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT3_4Button
            // 
            this._discT3_4Button.FlatAppearance.BorderSize = 0;
            this._discT3_4Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT3_4Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT3_4Button, "_discT3_4Button");
            this._discT3_4Button.Name = "_discT3_4Button";
            this._discT3_4Button.UseVisualStyleBackColor = false;
            this._discT3_4Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT2_3Button
            // 
            this._discT2_3Button.FlatAppearance.BorderSize = 0;
            this._discT2_3Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT2_3Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT2_3Button, "_discT2_3Button");
            this._discT2_3Button.Name = "_discT2_3Button";
            this._discT2_3Button.UseVisualStyleBackColor = false;
            this._discT2_3Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discT1_2Button
            // 
            this._discT1_2Button.FlatAppearance.BorderSize = 0;
            this._discT1_2Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discT1_2Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discT1_2Button, "_discT1_2Button");
            this._discT1_2Button.Name = "_discT1_2Button";
            this._discT1_2Button.UseVisualStyleBackColor = false;
            this._discT1_2Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discC7_T1Button
            // 
            this._discC7_T1Button.FlatAppearance.BorderSize = 0;
            this._discC7_T1Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discC7_T1Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discC7_T1Button, "_discC7_T1Button");
            this._discC7_T1Button.Name = "_discC7_T1Button";
            this._discC7_T1Button.UseVisualStyleBackColor = false;
            this._discC7_T1Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discC6_7Button
            // 
            this._discC6_7Button.FlatAppearance.BorderSize = 0;
            this._discC6_7Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discC6_7Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discC6_7Button, "_discC6_7Button");
            this._discC6_7Button.Name = "_discC6_7Button";
            this._discC6_7Button.UseVisualStyleBackColor = false;
            this._discC6_7Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discC5_6Button
            // 
            this._discC5_6Button.FlatAppearance.BorderSize = 0;
            this._discC5_6Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discC5_6Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discC5_6Button, "_discC5_6Button");
            this._discC5_6Button.Name = "_discC5_6Button";
            this._discC5_6Button.UseVisualStyleBackColor = false;
            this._discC5_6Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discC4_5Button
            // 
            this._discC4_5Button.FlatAppearance.BorderSize = 0;
            this._discC4_5Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discC4_5Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discC4_5Button, "_discC4_5Button");
            this._discC4_5Button.Name = "_discC4_5Button";
            this._discC4_5Button.UseVisualStyleBackColor = false;
            this._discC4_5Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discC3_4Button
            // 
            this._discC3_4Button.FlatAppearance.BorderSize = 0;
            this._discC3_4Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discC3_4Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discC3_4Button, "_discC3_4Button");
            this._discC3_4Button.Name = "_discC3_4Button";
            this._discC3_4Button.UseVisualStyleBackColor = false;
            this._discC3_4Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _discC2_3Button
            // 
            this._discC2_3Button.FlatAppearance.BorderSize = 0;
            this._discC2_3Button.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this._discC2_3Button.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this._discC2_3Button, "_discC2_3Button");
            this._discC2_3Button.Name = "_discC2_3Button";
            this._discC2_3Button.UseVisualStyleBackColor = false;
            this._discC2_3Button.Click += new System.EventHandler(this.OnDiscButtonClicked);
            // 
            // _labelTextBox
            // 
            resources.ApplyResources(this._labelTextBox, "_labelTextBox");
            this._labelTextBox.Name = "_labelTextBox";
            // 
            // _optionsButton
            // 
            resources.ApplyResources(this._optionsButton, "_optionsButton");
            this._optionsButton.Name = "_optionsButton";
            this._optionsButton.UseVisualStyleBackColor = true;
            this._optionsButton.Click += new System.EventHandler(this.OnOptionsButtonClicked);
            // 
            // _hideShowButton
            // 
            resources.ApplyResources(this._hideShowButton, "_hideShowButton");
            this._hideShowButton.Name = "_hideShowButton";
            this._hideShowButton.UseVisualStyleBackColor = true;
            this._hideShowButton.Click += new System.EventHandler(this.OnHideShowButtonClicked);
            // 
            // SpineLabelForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._hideShowButton);
            this.Controls.Add(this._optionsButton);
            this.Controls.Add(this._directionLabel);
            this.Controls.Add(this._downButton);
            this.Controls.Add(this._upButton);
            this.Controls.Add(this._labelTextBox);
            this.Controls.Add(this._spineLabelingTabControl);
            this.Controls.Add(this._spineLabelLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SpineLabelForm";
            this.SaveLocation = true;
            this.SaveSize = true;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this._spineLabelingTabControl.ResumeLayout(false);
            this._vertebralBodyTabPage.ResumeLayout(false);
            this._discTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        /// <summary>
        /// The currently highlighted button per tab and for direction. The constructors seed them
        /// without highlighting, and after that only the property setters change them.
        /// </summary>
        private System.Windows.Forms.Button _selectedVertebralBodyButton;
        private System.Windows.Forms.Button _selectedDiscButton;
        private System.Windows.Forms.Button _selectedDirectionButton;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _spineLabelLabel;
        private System.Windows.Forms.Button _upButton;
        private System.Windows.Forms.Button _downButton;
        private System.Windows.Forms.TabControl _spineLabelingTabControl;
        private System.Windows.Forms.TabPage _vertebralBodyTabPage;
        private System.Windows.Forms.Button _vertebralBodyS1Button;
        private System.Windows.Forms.Button _vertebralBodyL5Button;
        private System.Windows.Forms.Button _vertebralBodyL4Button;
        private System.Windows.Forms.Button _vertebralBodyL3Button;
        private System.Windows.Forms.Button _vertebralBodyL2Button;
        private System.Windows.Forms.Button _vertebralBodyL1Button;
        private System.Windows.Forms.Button _vertebralBodyT12Button;
        private System.Windows.Forms.Button _vertebralBodyT11Button;
        private System.Windows.Forms.Button _vertebralBodyT10Button;
        private System.Windows.Forms.Button _vertebralBodyT9Button;
        private System.Windows.Forms.Button _vertebralBodyT8Button;
        private System.Windows.Forms.Button _vertebralBodyT7Button;
        private System.Windows.Forms.Button _vertebralBodyT6Button;
        private System.Windows.Forms.Button _vertebralBodyT5Button;
        private System.Windows.Forms.Button _vertebralBodyT4Button;
        private System.Windows.Forms.Button _vertebralBodyT3Button;
        private System.Windows.Forms.Button _vertebralBodyT2Button;
        private System.Windows.Forms.Button _vertebralBodyT1Button;
        private System.Windows.Forms.Button _vertebralBodyC7Button;
        private System.Windows.Forms.Button _vertebralBodyC6Button;
        private System.Windows.Forms.Button _vertebralBodyC5Button;
        private System.Windows.Forms.Button _vertebralBodyC4Button;
        private System.Windows.Forms.Button _vertebralBodyC3Button;
        private System.Windows.Forms.TabPage _discTabPage;
        private System.Windows.Forms.Button _discT6_7Button;
        private System.Windows.Forms.Button _discT5_6Button;
        private System.Windows.Forms.Button _discT4_5Button;
        private System.Windows.Forms.Button _discT3_4Button;
        private System.Windows.Forms.Button _discT2_3Button;
        private System.Windows.Forms.Button _discT1_2Button;
        private System.Windows.Forms.Button _discC7_T1Button;
        private System.Windows.Forms.Button _discC6_7Button;
        private System.Windows.Forms.Button _discC5_6Button;
        private System.Windows.Forms.Button _discC4_5Button;
        private System.Windows.Forms.Button _discC3_4Button;
        private System.Windows.Forms.Button _discC2_3Button;
        private System.Windows.Forms.Button _discT12_L1Button;
        private System.Windows.Forms.Button _discT11_12Button;
        private System.Windows.Forms.Button _discT10_11Button;
        private System.Windows.Forms.Button _discT9_10Button;
        private System.Windows.Forms.Button _discT8_9Button;
        private System.Windows.Forms.Button _discT7_8Button;
        private System.Windows.Forms.Button _discL5_S1Button;
        private System.Windows.Forms.Button _discL4_5Button;
        private System.Windows.Forms.Button _discL3_4Button;
        private System.Windows.Forms.Button _discL2_3Button;
        private System.Windows.Forms.Button _discL1_2Button;
        private System.Windows.Forms.Button _vertebralBodyC2Button;
        private System.Windows.Forms.TextBox _labelTextBox;
        private System.Windows.Forms.Label _directionLabel;
        private System.Windows.Forms.Button _optionsButton;
        private System.Windows.Forms.Button _hideShowButton;
        #endregion
        #region Fields
        /// <summary>
        /// Set only in OnSelectedDirectionButtonChanged. It decides whether CalculateNextLabel
        /// steps forward or backward through the active list.
        /// </summary>
        private SpineLabelDirection _currentDirection;
        #endregion
    }
}
