using Meltavex.Common.DicomImaging.Imaging.Analysis;

namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// A LUT generator designed for generating Look-Up-Tables required
  /// in the grayscale pipeline.  This calculator will take into account 
  /// the rescale slope and intercept (modality LUT) as well as the window center 
  /// and width (VOI LUT).
  /// </summary>
  public class GrayscalePipelineLutGenerator
  {
    private double rescaleSlopeField = 1;
    private double rescaleInterceptField = 0;
    private double windowCenterField = 0;
    private double windowWidthField = 1;
    private bool invertField = false;

    /// <summary>
    /// Rescale Slope, as given by tag 0028,1053
    /// </summary>
    public double RescaleSlope
    {
      get { return rescaleSlopeField; }
      set { rescaleSlopeField = value; }
    }

    /// <summary>
    /// Rescale Intercept, as given by tag 0028,1052
    /// </summary>
    public double RescaleIntercept
    {
      get { return rescaleInterceptField; }
      set { rescaleInterceptField = value; }
    }

    /// <summary>
    /// Window Center, as given by tag 0028,1050
    /// </summary>
    public double WindowCenter
    {
      get { return windowCenterField; }
      set { windowCenterField = value; }
    }

    /// <summary>
    /// Window Width, as given by tag 0028,1051
    /// </summary>
    public double WindowWidth
    {
      get { return windowWidthField; }
      set { windowWidthField = value; }
    }

    /// <summary>
    /// Gets/Sets whether the intensities are inverted (0028,0004).   If set to 'MONOCHROME1'
    /// </summary>
    public bool Invert
    {
      get { return invertField; }
      set { invertField = value; }
    }

    /// <summary>
    /// Generates an 8-bit LUT which emulates a specific workstation grayscale display
    /// transforms.  It is assumed that the output will a an 8-bit grayscale image, with
    /// 0 mapped to black and 255 to white.
    /// </summary>
    /// <param name="inputRange">The range of valid input sample values.</param>
    /// <returns>A byte array, representing the output sample values.</returns>
    /// <remarks>
    /// Grayscale pipeline is defined in Section A 33.2.2.
    /// Modality LUT transforms are implemented in A 33.2.2 steps 1 and 2.
    /// VOI LUT transfroms are implemented in A 33.2.2 steps 3 and 4.
    /// </remarks>
    public byte[,] Generate8BitLut(NumericRange inputRange)
    {
      if (inputRange == null)
        throw new ArgumentNullException("inputRange");

      // create the LUT
      byte[,] lut8Bit = new byte[inputRange.Width, 1];

      byte outputMinSampleValue = (byte)(byte.MinValue);
      byte outputMaxSampleValue = (byte)(byte.MaxValue);

      // calculate the upper and lower caluse values.
      double lowerCaluse = this.windowCenterField - 0.5 - (this.windowWidthField - 1d) / 2;
      double upperCaluse = this.windowCenterField - 0.5 + (this.windowWidthField - 1d) / 2;

      double valFirst = 0;
      int i = 0;
      int inputSampleValue = inputRange.Minimum;
      while (i < lut8Bit.Length)
      {
        // compute the current value after rescale slope and intecept.
        valFirst = (this.rescaleSlopeField * inputSampleValue) + this.rescaleInterceptField;

        // apply the VOI clauses...
        if (valFirst <= lowerCaluse)
          valFirst = outputMinSampleValue;
        else if (valFirst >= upperCaluse)
          valFirst = outputMaxSampleValue;
        else
        {
          valFirst = ((valFirst - (this.windowCenterField - 0.5)) / (this.windowWidthField - 1.0) + 0.5) 
            * (outputMaxSampleValue - outputMinSampleValue) + outputMinSampleValue;
          if (valFirst < outputMinSampleValue)
            valFirst = outputMinSampleValue;
          else if (valFirst > outputMaxSampleValue)
            valFirst = outputMaxSampleValue;
        }

        if (this.invertField)
        {
          // invert the results
          valFirst = outputMaxSampleValue - valFirst;
        }

        lut8Bit[i, 0] = (byte)valFirst;

        ++i;
        ++inputSampleValue;
      }

      // return result
      return lut8Bit;
    }

    /// <summary>
    /// Generates a 16-bit LUT which emulates a specific workstation grayscale display
    /// transforms.  It is assumed that the output will a an 16-bit grayscale image, with
    /// 0 mapped to black and 65535 to white.
    /// </summary>
    /// <param name="inputRange">The range of valid input sample values.</param>
    /// <returns>A ushort array, representing the output sample values.</returns>
    /// <remarks>
    /// Grayscale pipeline is defined in Section A 33.2.2.
    /// Modality LUT transforms are implemented in A 33.2.2 steps 1 and 2.
    /// VOI LUT transfroms are implemented in A 33.2.2 steps 3 and 4.
    /// </remarks>
    public ushort[] Generate16BitLut(NumericRange inputRange)
    {
      if (inputRange == null)
        throw new ArgumentNullException("inputRange");

      ushort[] lut16Bit = new ushort[inputRange.Width];

      ushort outputMinSampleValue = (ushort)(ushort.MinValue);
      ushort outputMaxSampleValue = (ushort)(ushort.MaxValue);

      // calculate the upper and lower caluse values.
      double lowerCaluse = this.windowCenterField - 0.5 - (this.windowWidthField - 1d) / 2;
      double upperCaluse = this.windowCenterField - 0.5 + (this.windowWidthField - 1d) / 2;

      double valFirst = 0;
      int i = 0;
      int inputSampleValue = inputRange.Minimum;
      while (i < lut16Bit.Length)
      {
        // compute the current value after rescale slope and intecept.
        valFirst = (this.rescaleSlopeField * inputSampleValue) + this.rescaleInterceptField;

        // now apply the VOI clauses...
        if (valFirst <= lowerCaluse)
          valFirst = outputMinSampleValue;
        else if (valFirst >= upperCaluse)
          valFirst = outputMaxSampleValue;
        else
        {
          valFirst = ((valFirst - (this.windowCenterField - 0.5)) / (this.windowWidthField - 1.0) + 0.5)
            * (outputMaxSampleValue - outputMinSampleValue) + outputMinSampleValue;

          if (valFirst < outputMinSampleValue)
            valFirst = outputMinSampleValue;
          else if (valFirst > outputMaxSampleValue)
            valFirst = outputMaxSampleValue;
        }

        if (this.invertField)
        {
          // invert the results
          valFirst = outputMaxSampleValue - valFirst;
        }

        lut16Bit[i] = (ushort)valFirst;

        ++i;
        ++inputSampleValue;
      }

      // return result
      return lut16Bit;
    }
  }
}
