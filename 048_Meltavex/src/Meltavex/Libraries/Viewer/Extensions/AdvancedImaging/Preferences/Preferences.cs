using System;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences
{
  /// <summary>Implementations of the configuration settings used by <see cref="Preferences"/>.</summary>
  public class Preferences
  {
    public event EventHandler<PreferenceChangedEventArgs> PreferenceChanged;

    /// <summary>Gets configuration information.</summary>
    public virtual ModelData Data(int preference)
    {
      // The default data is invalid, so the typed conversions return zero, false or empty values.
      return new ModelData();
    }

    /// <summary>Sets the configuration information.</summary>
    public virtual bool SetData(ModelData data, int preference)
    {
      // Subclasses call this for numbers they don't know, so false means the preference is not
      // supported.
      return false;
    }

    /// <summary>Called when [preference changed].</summary>
    /// <param name="preference">The preference.</param>
    protected void OnPreferenceChanged(int preference)
    {
      // Copy the handler to a local first if subscribers may detach on another thread between the
      // null check and the call.
      if (PreferenceChanged != null)
      {
        PreferenceChanged(this, new PreferenceChangedEventArgs(preference));
      }
    }
  }
}
