/*
 * Builds a settings editor by reflection over the fields each SettingsBase lists in SettingFields,
 * adding one captioned group box per settings object with one row per field. Each row has a label
 * made from the field name and an editor chosen by field type: a color button, check box, combo
 * box, or text box with a drag square for numbers. Editors write straight into the field and call
 * OnDialogChanged. The _controls map, keyed by settings object and field name, lets
 * UpdateSettingValues reload those same controls later, and Apply fires the change signal of every
 * object in _settingsGroup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// Displays settings with graphic UI.
    /// </summary>
    public class SettingsDialog : DialogApplyResetCloseBase
    {
        private SettingsBase _settings;
        /// <summary>
        /// Maps each settings object to its section caption. The Apply handler in OnLoad walks its
        /// keys. Only the dictionary constructor fills it, so with the single-settings constructors
        /// it stays empty and Apply signals nothing.
        /// </summary>
        private Dictionary<SettingsBase, string> _settingsGroup = new Dictionary<SettingsBase, string>();
        /// <summary>
        /// The key pairs the settings object with the field name, so equal field names in two
        /// settings objects get separate controls. Dictionary.Add throws if the same pair is
        /// registered twice.
        /// </summary>
        private Dictionary<Tuple<SettingsBase, string>, Control> _controls = new Dictionary<Tuple<SettingsBase, string>, Control>();

        public SettingsDialog(SettingsBase settings)
        {
            _settings = settings;

            // Default caption used when the caller gives none.
            string settingName = "Setting Parameters";

            if (settings != null)
            {
                AddSettingSection(settings, settingName);
            }
        }

        public SettingsDialog(SettingsBase settings, string settingName)
        {
            _settings = settings;

            if (settings != null)
            {
                AddSettingSection(settings, settingName);
            }
        }

        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy. Sections are added in that
        /// dictionary's enumeration order.
        /// </summary>
        public SettingsDialog(Dictionary<SettingsBase, string> settingsGroup)
        {
            _settingsGroup = settingsGroup;

            if (settingsGroup != null && settingsGroup.Count > 0)
            {
                //The number of entries to have since we create a panel per 1 table
                ContentPanel.RowCount = settingsGroup.Keys.Count;

                foreach (KeyValuePair<SettingsBase, string> kvp in settingsGroup)
                {
                    AddSettingSection(kvp.Key, kvp.Value);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Attached on each load. Every settings object in the group fires its ChangeSignal
            // with a null container and false.
            DialogApply += (a, b) =>
            {
                foreach (var item in _settingsGroup.Keys)
                {
                    item.ChangeSignal.Fire((IDrawingContainer)null, false);
                }
            };
        }

        /// <summary>
        /// Splits a field name into words at uppercase letters and drops non-letter separators.
        /// Index 0 is never tested. For example, "lineWidth" splits at 'W' into "line Width", and
        /// "max_size" drops '_' to give "max size". The last character is never checked, so "SizeX"
        /// stays "SizeX". A name of length 0 or 1 skips the loop and returns an empty label.
        /// </summary>
        static string FormatLabel(string s)
        {
            List<string> words = new List<string>();

            int first = 0;
            for (int i = 1; i < s.Length; i++)
            {
                char c = s[i];
                if (i >= s.Length - 1)
                {
                    words.Add(s.Substring(first));
                    break;
                }
                else if (char.IsUpper(c))
                {
                    words.Add(s.Substring(first, i - first));
                    first = i;
                }
                else if (!char.IsLetter(c))
                {
                    words.Add(s.Substring(first, i - first));
                    first = i + 1;
                }
            }

            return string.Join(" ", words.ToArray());
        }

        /// <summary>
        /// Pushes current field values back into the controls registered for this settings object.
        /// Fields with no registered control are skipped.
        /// </summary>
        public void UpdateSettingValues(SettingsBase setting)
        {
            for (int i = 0; i < setting.SettingFields.Length; i++)
            {
                var field = setting.SettingFields[i];

                Control control;
                if (_controls.TryGetValue(Tuple.Create(setting, field.Name), out control))
                {
                    Type type = field.FieldType;

                    // Each cast must match the control type created for that branch in
                    // AddSettingSection, since the same type tests choose both.
                    if (type == typeof(PixelValue))
                    {
                        Button button = (control as Button);
                        button.BackColor = Color.FromArgb(((PixelValue)field.GetValue(setting)).ToArgb());
                    }
                    else if (type == typeof(bool))
                    {
                        CheckBox checkbox = (control as CheckBox);
                        checkbox.Checked = (bool)field.GetValue(setting);
                    }
                    else if (type.IsEnum)
                    {
                        ComboBox combobox = (control as ComboBox);

                        // Enum.GetValues order is the same order AddSettingSection used to fill
                        // the combo box, so index j names the same item in both places.
                        for (int j = 0; j < Enum.GetValues(type).Length; j++)
                        {
                            object o = Enum.GetValues(type).GetValue(j);

                            if (object.Equals(field.GetValue(setting), o))
                            {
                                combobox.SelectedIndex = j;
                            }
                        }
                    }
                    else if (type == typeof(int))
                    {
                        TextBox textbox = (control as TextBox);
                        textbox.Text = field.GetValue(setting).ToString();
                    }
                    else
                    {
                        // Any other field type, including float, is shown through ToString.
                        TextBox textbox = (control as TextBox);
                        textbox.Text = field.GetValue(setting).ToString();
                    }
                }
            }
        }

        private void AddSettingSection(SettingsBase setting, string settingName)
        {
            // One group box per settings object, docked into the dialog's ContentPanel. Its table
            // holds the field rows.
            var panel = new GroupBox();
            panel.Text = settingName;
            panel.AutoSize = true;
            panel.Dock = DockStyle.Fill;
            panel.Padding = new Padding(8);

            var table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.AutoSize = true;
            table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // One row per field: column 0 holds the label, column 1 the editor, and column 2 a
            // drag square for numeric fields.
            table.RowCount = setting.SettingFields.Length;
            table.ColumnCount = 3;
            table.Padding = new Padding(8);

            panel.Controls.Add(table);

            ContentPanel.Controls.Add(panel);

            for (int i = 0; i < setting.SettingFields.Length; i++)
            {
                var field = setting.SettingFields[i];

                var label = new Label();
                label.AutoSize = true;
                label.Text = FormatLabel(field.Name);
                table.Controls.Add(label, 0, i);

                // The same key UpdateSettingValues builds to find this row's editor.
                var test = Tuple.Create(setting, field.Name);
                {
                    Type type = field.FieldType;

                    if (type == typeof(PixelValue))
                    {
                        var button = new Button();
                        button.BackColor = Color.FromArgb(((PixelValue)field.GetValue(setting)).ToArgb());
                        // The color dialog opens on the button's current color. Only an OK result
                        // writes the new color back and raises OnDialogChanged; Cancel leaves the
                        // field unchanged.
                        button.Click += (s, e) =>
                        {
                            // Show color selection dialog

                            ColorDialog dialog = new ColorDialog();
                            dialog.Color = button.BackColor;

                            if (dialog.ShowDialog() == DialogResult.OK)
                            {
                                button.BackColor = dialog.Color;
                                field.SetValue(setting, PixelValue.FromArgb(dialog.Color.ToArgb()));

                                OnDialogChanged();
                            }
                        };

                        table.Controls.Add(button, 1, i);
                        _controls.Add(test, button);
                    }
                    else if (type == typeof(bool))
                    {
                        var checkbox = new CheckBox();
                        checkbox.Checked = (bool)field.GetValue(setting);
                        // For a CheckBox, Click fires after Checked has toggled, so the handler
                        // stores the new state.
                        checkbox.Click += (a, b) =>
                        {
                            field.SetValue(setting, checkbox.Checked);
                            OnDialogChanged();
                        };

                        table.Controls.Add(checkbox, 1, i);
                        _controls.Add(test, checkbox);
                    }
                    else if (type.IsEnum)
                    {
                        var combobox = new ComboBox();

                        // The selection is set while filling, before the SelectedValueChanged
                        // handler is attached. That way the initial value is not written back and
                        // does not raise OnDialogChanged.
                        for (int j = 0; j < Enum.GetValues(type).Length; j++)
                        {
                            object o = Enum.GetValues(type).GetValue(j);
                            combobox.Items.Add(o);

                            if (object.Equals(field.GetValue(setting), o))
                            {
                                combobox.SelectedIndex = j;
                            }
                        }

                        combobox.SelectedValueChanged += (a, b) =>
                        {
                            field.SetValue(setting, combobox.SelectedItem);
                            OnDialogChanged();
                        };

                        table.Controls.Add(combobox, 1, i);
                        _controls.Add(test, combobox);
                    }
                    else if (type == typeof(int))
                    {
                        var textbox = new TextBox();
                        textbox.Text = field.GetValue(setting).ToString();
                        // Typed text is committed only when the box loses focus. Text that does
                        // not parse as int reverts to the field's current value.
                        textbox.LostFocus += (a, b) =>
                        {
                            int value;
                            if (int.TryParse(textbox.Text, out value))
                            {
                                field.SetValue(setting, value);
                                OnDialogChanged();
                            }
                            else
                            {
                                // Invalid conversion, revert
                                textbox.Text = field.GetValue(setting).ToString();
                            }
                        };

                        table.Controls.Add(textbox, 1, i);
                        _controls.Add(test, textbox);

                        // Optional. Its Min and Max clamp only values reached by dragging, not
                        // values typed into the box.
                        var limits = (IntegerRangeAttribute)field.GetCustomAttributes(typeof(IntegerRangeAttribute), false).FirstOrDefault();

                        var dragSquare = new DragSquare();
                        table.Controls.Add(dragSquare, 2, i);

                        // Dragging starts from the box's current text and adds X minus Y of the
                        // drag offset. For example, offset (5, -3) adds 8. With a range of 0..10,
                        // a current value of 7 becomes 15, which is clamped to 10. If the text
                        // does not parse, the drag does nothing.
                        dragSquare.MouseFilter.MouseDrag += (sender, e) =>
                        {
                            Point p = (sender as MouseFilter).ComputeOffset(e.Location);

                            int value;

                            if (int.TryParse(textbox.Text, out value))
                            {
                                value += p.X - p.Y;

                                if (limits != null)
                                    value = Math.Min(limits.Max, Math.Max(limits.Min, value));

                                field.SetValue(setting, value);
                                textbox.Text = value.ToString();
                                // Repaints right away so the number follows the mouse during the
                                // drag.
                                textbox.Refresh();

                                OnDialogChanged();
                            }
                        };
                    }
                    else
                    {
                        // Every remaining field type is edited as a number, parsed and stored as
                        // float.
                        var textbox = new TextBox();
                        textbox.Text = field.GetValue(setting).ToString();

                        IRangeAttribute limits = null;
                        var attributes = field.GetCustomAttributes(typeof(IRangeAttribute), false);
                        // Uses the first attribute implementing IRangeAttribute as the stepping
                        // rule for drags.
                        if (attributes.Length > 0 && attributes[0] is IRangeAttribute)
                        {
                            limits = (IRangeAttribute)attributes[0];
                        }

                        textbox.LostFocus += (a, b) =>
                        {
                            float value;
                            if (float.TryParse(textbox.Text, out value))
                            {
                                field.SetValue(setting, value);
                                OnDialogChanged();
                            }
                            else
                            {
                                // Invalid conversion, revert
                                textbox.Text = field.GetValue(setting).ToString();
                            }
                        };

                        table.Controls.Add(textbox, 1, i);
                        _controls.Add(test, textbox);

                        var dragSquare = new DragSquare();
                        table.Controls.Add(dragSquare, 2, i);

                        dragSquare.MouseFilter.MouseDrag += (sender, e) =>
                        {
                            Point p = (sender as MouseFilter).ComputeOffset(e.Location);

                            double value;

                            if (double.TryParse(textbox.Text, out value))
                            {
                                // The sign of X minus Y picks the direction and its size picks the
                                // number of steps. A distance of 3 calls GoUp three times, -2
                                // calls GoDown twice, and 0 takes no steps. Without a range
                                // attribute, each unit adds 0.1, so a distance of 4 adds 0.4.
                                int distance = p.X - p.Y;
                                bool inverse = distance >= 0;
                                distance = Math.Abs(distance);

                                if (limits != null)
                                {
                                    for (int j = 0; j < distance; j++)
                                    {
                                        value = inverse ? limits.GoUp(value) : limits.GoDown(value);
                                    }
                                }
                                else
                                {
                                    value += (p.X - p.Y) * 0.1;
                                }

                                // The field gets the value narrowed to float, while the text shows
                                // the double before narrowing, so the two can differ in their last
                                // digits.
                                field.SetValue(setting, (float)value);
                                textbox.Text = value.ToString();
                                textbox.Refresh();

                                OnDialogChanged();
                            }
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Applies the form's designer resources and name while layout is suspended, then resumes
        /// and performs layout.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsDialog));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Name = "SettingsDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
