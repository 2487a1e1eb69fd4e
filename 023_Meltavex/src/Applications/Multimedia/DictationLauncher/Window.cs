using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
  /// <summary>
  /// The class used for retaining window states in the application configuration settings.
  /// </summary>
  public class Window
  {
    /// <summary>
    /// Empty constructor for serialization.
    /// </summary>
    public Window()
    {
    }

    /// <summary>
    /// Constructor to initialize the Window instance.
    /// </summary>
    public Window(FormWindowState state, Size size, Point location)
    {
      _size = size;
      _state = state;
      _location = location;
    }

    /// <summary>
    /// Property to get/set the window state.
    /// </summary>
    [XmlAttribute]
    public FormWindowState WindowState
    {
      get
      {
        return _state;
      }
      set
      {
        _state = value;
      }
    }

    /// <summary>
    /// Property to get/set the window size.
    /// </summary>
    public Size Size
    {
      get
      {
        return _size;
      }
      set
      {
        _size = value;
      }
    }

    /// <summary>
    /// Property to get/set the window location.
    /// </summary>
    public Point DeskTopLocation
    {
      get
      {
        return _location;
      }
      set
      {
        _location = value;
      }
    }

    // Retains the window size
    private Size _size = new Size(500, 500);

    // Retains the window state
    private FormWindowState _state;

    // Retains the window location
    private Point _location = new Point(100, 100);
  }
}
