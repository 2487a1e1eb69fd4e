/*
 * Pairs a VoiMap structure with one activation value. A null structure throws, and the private
 * setters are assigned only in the constructor.
 */
using System;

using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
  internal class TestActivation
  {
    public TestActivation(VoiMap structure, double activationValue)
    {
      if (structure == null)
      {
        throw new ArgumentNullException("structure");
      }

      Structure = structure;
      ActivationValue = activationValue;      
    }

    public VoiMap Structure
    {
      get; private set;
    }

    public double ActivationValue
    {
      get; private set;
    }
  }
}
