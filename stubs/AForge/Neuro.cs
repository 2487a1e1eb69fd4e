// Stand-in for AForge.Neuro (AForge.NET neural networks, not served by any registry): a small working
// multi-layer perceptron with the members the highlighting module's NNetwork uses: activation
// functions, ActivationNetwork with its layers and neurons, and Compute.
using System;
using System.Linq;

namespace AForge.Neuro
{
    public interface IActivationFunction
    {
        double Function(double x);

        /// <summary>Derivative, given the function's output y.</summary>
        double Derivative2(double y);
    }

    public class ThresholdFunction : IActivationFunction
    {
        public double Function(double x) { return x >= 0 ? 1 : 0; }
        public double Derivative2(double y) { return 0; }
    }

    public class SigmoidFunction : IActivationFunction
    {
        private readonly double alpha;
        public SigmoidFunction(double alpha) { this.alpha = alpha; }
        public double Function(double x) { return 1 / (1 + Math.Exp(-alpha * x)); }
        public double Derivative2(double y) { return alpha * y * (1 - y); }
    }

    public class BipolarSigmoidFunction : IActivationFunction
    {
        private readonly double alpha;
        public BipolarSigmoidFunction(double alpha) { this.alpha = alpha; }
        public double Function(double x) { return 2 / (1 + Math.Exp(-alpha * x)) - 1; }
        public double Derivative2(double y) { return alpha * (1 - y * y) / 2; }
    }

    public class ActivationNeuron
    {
        private readonly double[] weights;

        /// <summary>
        /// Weights and Threshold start at zero and stay there until ActivationNetwork.Randomize is
        /// called, unlike AForge, whose neuron constructor randomizes them. Until then every neuron
        /// of a new network outputs Function(0), which is 0.5 for SigmoidFunction.
        /// </summary>
        internal ActivationNeuron(int inputsCount, IActivationFunction function)
        {
            weights = new double[inputsCount];
            ActivationFunction = function;
        }

        public IActivationFunction ActivationFunction { get; private set; }
        public double Threshold { get; set; }
        public double Output { get; private set; }
        public int InputsCount { get { return weights.Length; } }

        public double this[int index]
        {
            get { return weights[index]; }
            set { weights[index] = value; }
        }

        public double Compute(double[] input)
        {
            double sum = Threshold;
            for (int i = 0; i < weights.Length; i++)
                sum += weights[i] * input[i];
            return Output = ActivationFunction.Function(sum);
        }
    }

    public class ActivationLayer
    {
        private readonly ActivationNeuron[] neurons;

        internal ActivationLayer(int neuronsCount, int inputsCount, IActivationFunction function)
        {
            InputsCount = inputsCount;
            neurons = Enumerable.Range(0, neuronsCount).Select(i => new ActivationNeuron(inputsCount, function)).ToArray();
        }

        public int InputsCount { get; private set; }
        public int NeuronsCount { get { return neurons.Length; } }
        public ActivationNeuron this[int index] { get { return neurons[index]; } }
        public double[] Output { get; private set; }

        public double[] Compute(double[] input)
        {
            return Output = neurons.Select(n => n.Compute(input)).ToArray();
        }
    }

    /// <summary>
    /// Fully connected layers; the first takes inputsCount inputs, each next one the previous
    /// layer's outputs.
    /// </summary>
    public class ActivationNetwork
    {
        private static readonly Random random = new Random();
        private readonly ActivationLayer[] layers;

        public ActivationNetwork(IActivationFunction function, int inputsCount, params int[] neuronsCount)
        {
            InputsCount = inputsCount;
            layers = new ActivationLayer[neuronsCount.Length];
            for (int i = 0; i < layers.Length; i++)
                layers[i] = new ActivationLayer(neuronsCount[i], i == 0 ? inputsCount : neuronsCount[i - 1], function);
        }

        public int InputsCount { get; private set; }
        public int LayersCount { get { return layers.Length; } }
        public ActivationLayer this[int index] { get { return layers[index]; } }

        /// <summary>Weights and thresholds drawn uniformly from [-1, 1).</summary>
        public void Randomize()
        {
            // Draws from [-1, 1), unlike AForge, whose default neuron random range is [0, 1).
            foreach (var layer in layers)
                for (int n = 0; n < layer.NeuronsCount; n++)
                {
                    layer[n].Threshold = random.NextDouble() * 2 - 1;
                    for (int i = 0; i < layer.InputsCount; i++)
                        layer[n][i] = random.NextDouble() * 2 - 1;
                }
        }

        public double[] Compute(double[] input)
        {
            double[] output = input;
            foreach (var layer in layers)
                output = layer.Compute(output);
            return output;
        }
    }
}
