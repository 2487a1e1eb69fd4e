using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D.Dialogs
{
  /// <summary>
  /// Dialog for editing the MPR display preferences. The preferences are edited in place; Cancel
  /// puts back the values they had when the dialog was given them.
  /// </summary>
  public class PropertiesDialog
    : Form
  {
    private readonly PropertyGrid _grid;
    private readonly Dictionary<PropertyInfo, object> _savedValues = new Dictionary<PropertyInfo, object>();
    private IMprPreferences _preferences;

    /// <summary>Initializes a new instance of the <see cref="PropertiesDialog"/> class.</summary>
    public PropertiesDialog()
    {
      Text = "Properties";
      ClientSize = new Size(360, 420);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      MaximizeBox = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;

      _grid = new PropertyGrid { Location = new Point(8, 8), Size = new Size(344, 368), ToolbarVisible = false };
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(196, 386), Size = new Size(75, 25) };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(277, 386), Size = new Size(75, 25) };
      Controls.Add(_grid);
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    /// <summary>Gets or sets the preferences the dialog edits.</summary>
    public IMprPreferences Preferences
    {
      get { return _preferences; }
      set
      {
        _preferences = value;
        _savedValues.Clear();
        if (value != null)
        {
          foreach (PropertyInfo property in typeof(IMprPreferences).GetProperties())
            _savedValues[property] = property.GetValue(value, null);
        }
        _grid.SelectedObject = value;
      }
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      if (DialogResult != DialogResult.OK && _preferences != null)
      {
        foreach (KeyValuePair<PropertyInfo, object> saved in _savedValues)
          saved.Key.SetValue(_preferences, saved.Value, null);
      }
      base.OnFormClosed(e);
    }
  }
}
