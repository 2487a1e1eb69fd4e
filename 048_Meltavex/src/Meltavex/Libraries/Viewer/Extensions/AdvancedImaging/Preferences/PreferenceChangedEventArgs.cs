using System;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences
{
  /// <summary>Implementations of the configuration settings used by <see cref="PreferenceChangedEventArgs"/>.</summary>
  public class PreferenceChangedEventArgs
    : EventArgs
  {
    /// <summary>Initializes a new instance of the <see cref="PreferenceChangedEventArgs" /> class.</summary>
    public PreferenceChangedEventArgs(int item)
    {
      _item = item;
    }

    /// <summary>Gets the preference that was changed.</summary>
    public int Preference
    {
      get { return _item; }
    }

    private int _item;
  }
}
