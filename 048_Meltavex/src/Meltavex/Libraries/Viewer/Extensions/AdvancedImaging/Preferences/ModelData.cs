using System.Drawing;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences
{
  /// <summary>Implementations of the configuration settings used by <see cref="ModelData"/>.</summary>
  public class ModelData
  {
    /// <summary>Initializes a new instance of the <see cref="ModelData" /> class.</summary>
    public ModelData()
    {
    }

    /// <summary>Initializes a new instance of the <see cref="ModelData" /> class.</summary>
    public ModelData(object data)
    {
      // Any object, null included, passed here counts as valid; only the parameterless constructor
      // and MarkInvalid leave the data invalid.
      _data = data;
      _valid = true;
    }

    /// <summary>Gets or sets the preference data.</summary>
    /// <value>The value.</value>
    public object Value
    {
      get
      {
        return _data;
      }

      set
      {
        _data = value;
        _valid = true;
      }
    }

    /// <summary>Gets a value indicating whether or not the is contained in valid data.</summary>
    /// <value>True if valid, false if not.</value>
    public bool Valid
    {
      get { return this._valid; }
    }

    /// <summary>Invalidates the data structure.</summary>
    public void MarkInvalid()
    {
      _data = null;
      _valid = false;
    }

    /// <summary>Converts the data to a string.</summary>
    public string ToString()
    {
      // Returns the empty string when the data is invalid or not a string; this method hides
      // rather than overrides object.ToString.
      string temp = string.Empty;
      if (Valid)
      {
        if (Value is string)
        {
          temp = Value as string;
        }
      }

      return temp;
    }

    /// <summary>Converts the data to a bool.</summary>
    public bool ToBool()
    {
      bool temp = false;
      if (Valid)
      {
        // The numeric and struct conversions unbox directly, so the stored type must match
        // exactly; a valid null throws here.
        temp = (bool)Value;
      }

      return temp;
    }

    /// <summary>Converts the data to a int.</summary>
    public int ToInt()
    {
      int temp = 0;
      if (Valid)
      {
        temp = (int)Value;
      }

      return temp;
    }

    /// <summary>Converts the data to a uint.</summary>
    public uint ToUInt()
    {
      uint temp = 0;
      if (Valid)
      {
        temp = (uint)Value;
      }

      return temp;
    }

    /// <summary>Converts the data to a float.</summary>
    public float ToFloat()
    {
      float temp = 0.0f;
      if (Valid)
      {
        temp = (float)Value;
      }

      return temp;
    }

    /// <summary>Converts the data to a double.</summary>
    public double ToDouble()
    {
      double temp = 0.0;
      if (Valid)
      {
        temp = (double)Value;
      }

      return temp;
    }

    /// <summary>Converts the data to a bitmap.</summary>
    public Bitmap ToBitmap()
    {
      Bitmap temp = null;
      if (Valid)
      {
        // Uses as, so a value of another type gives null instead of throwing.
        temp = Value as Bitmap;
      }

      return temp;
    }

    /// <summary>Converts the data to a size.</summary>
    public Size ToSize()
    {
      Size temp = new Size();
      if (Valid)
      {
        temp = (Size)Value;
      }

      return temp;
    }

    /// <summary>Converts the data to a point.</summary>
    public Point ToPoint()
    {
      Point temp = new Point();
      if (Valid)
      {
        temp = (Point)Value;
      }

      return temp;
    }

    /// <summary>Converts the data to a color.</summary>
    public Color ToColor()
    {
      Color temp = new Color();
      if (Valid)
      {
        temp = (Color)Value;
      }

      return temp;
    }

    #region private members

    private object _data;
    private bool _valid;
    #endregion private members
  }
}
