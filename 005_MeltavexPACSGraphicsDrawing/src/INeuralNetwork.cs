using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// How long the output array is depends on the network, not on the input.
    /// </summary>
    public interface INeuralNetwork
    {
	    string Name { get; set; }

	    /// <summary>
	    /// Calculate the result of the neural network based on its inputs
	    /// </summary>
	    /// <param name="input">The input to the neural network</param>
	    /// <returns>The result of the calculation</returns>
        double[] Calculate( IEnumerable<double> input );

    }
}
