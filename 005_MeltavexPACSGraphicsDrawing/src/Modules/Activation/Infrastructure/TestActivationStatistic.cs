/*
 * Pairs a VoiMap structure with the average and standard deviation of its activation. Only the
 * structure is checked for null, so any double passes for either number. All three values are set
 * only in the constructor.
 */
using System;

using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
  internal class TestActivationStatistic
  {
    public TestActivationStatistic(VoiMap structure, double avgActivation, double activationStdDev)
    {
      if (structure == null)
      {
        throw new ArgumentNullException("structure");
      }

      Structure = structure;
      AverageActivation = avgActivation;
      ActivationStandardDeviation = activationStdDev;
    }

    public VoiMap Structure
    {
      get; private set;
    }

    public double AverageActivation
    {
      get; private set;
    }

    public double ActivationStandardDeviation
    {
      get; private set;
    }
  }
}
