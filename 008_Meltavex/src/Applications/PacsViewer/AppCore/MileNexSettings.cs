/*
 * Exposes three static values for the MileNex service. Each is read from the machine-level store
 * of the settings object keyed "MileNex", and falls back to the built-in default shown when no
 * value is stored.
 */
using System.Deployment.Application;
using System.Text;

using Meltavex.Common.Configuration;

namespace Meltavex.Applications.PacsViewer.AppCore
{
  /// <summary>
  /// Settings for the MileNex partner service, read from machine-level settings with built-in
  /// defaults.
  /// </summary>
  public class MileNexSettings
  {
    #region Private Properties

    private static readonly ApplicationSettings _settings = new ApplicationSettings("MileNex");

    #endregion

    public static string ServerAddress { get { return ((Settings)_settings).Machine.GetString("Server Address", "www.milenex.org"); } }

    public static int ServerPort { get { return ((Settings)_settings).Machine.GetInt("Server Port", 3456); } }

    /// <summary>
    /// The default ends in an "id=" query parameter with no value.
    /// </summary>
    public static string NewCaseURL { get { return ((Settings)_settings).Machine.GetString("New Case URL", "http://www.milenex.org/pages/submit.aspx?id="); } }

  }
}
