// Stand-in for AForge.Neuro.Learning (see Neuro.cs): back-propagation with momentum.
using System;

namespace AForge.Neuro.Learning
{
    public class BackPropagationLearning
    {
        private readonly ActivationNetwork network;
        private readonly double[][] deltas;
        private readonly double[][][] weightUpdates;
        private readonly double[][] thresholdUpdates;

        public BackPropagationLearning(ActivationNetwork network)
        {
            this.network = network;
            LearningRate = 0.1;
            deltas = new double[network.LayersCount][];
            weightUpdates = new double[network.LayersCount][][];
            thresholdUpdates = new double[network.LayersCount][];
            for (int l = 0; l < network.LayersCount; l++)
            {
                var layer = network[l];
                deltas[l] = new double[layer.NeuronsCount];
                thresholdUpdates[l] = new double[layer.NeuronsCount];
                weightUpdates[l] = new double[layer.NeuronsCount][];
                for (int n = 0; n < layer.NeuronsCount; n++)
                    weightUpdates[l][n] = new double[layer.InputsCount];
            }
        }

        /// <summary>
        /// Any value is stored as given, unlike AForge, which clamps LearningRate and Momentum to
        /// [0, 1]. Here a Momentum above 1 makes the (1 - Momentum) factor in Run negative.
        /// </summary>
        public double LearningRate { get; set; }

        public double Momentum { get; set; }

        /// <summary>One training step on one sample; returns half the summed squared error.</summary>
        public double Run(double[] input, double[] output)
        {
            network.Compute(input);
            int last = network.LayersCount - 1;
            double error = 0;
            for (int n = 0; n < network[last].NeuronsCount; n++)
            {
                var neuron = network[last][n];
                double e = output[n] - neuron.Output;
                deltas[last][n] = e * neuron.ActivationFunction.Derivative2(neuron.Output);
                error += e * e;
            }
            for (int l = last - 1; l >= 0; l--)
            {
                for (int n = 0; n < network[l].NeuronsCount; n++)
                {
                    double sum = 0;
                    for (int k = 0; k < network[l + 1].NeuronsCount; k++)
                        sum += deltas[l + 1][k] * network[l + 1][k][n];
                    var neuron = network[l][n];
                    deltas[l][n] = sum * neuron.ActivationFunction.Derivative2(neuron.Output);
                }
            }
            for (int l = 0; l <= last; l++)
            {
                double[] layerInput = l == 0 ? input : network[l - 1].Output;
                for (int n = 0; n < network[l].NeuronsCount; n++)
                {
                    var neuron = network[l][n];
                    double step = LearningRate * (1 - Momentum) * deltas[l][n];
                    for (int i = 0; i < neuron.InputsCount; i++)
                    {
                        weightUpdates[l][n][i] = step * layerInput[i] + Momentum * weightUpdates[l][n][i];
                        neuron[i] += weightUpdates[l][n][i];
                    }
                    thresholdUpdates[l][n] = step + Momentum * thresholdUpdates[l][n];
                    neuron.Threshold += thresholdUpdates[l][n];
                }
            }
            return error / 2;
        }

        /// <summary>One pass over all samples; returns the summed error.</summary>
        public double RunEpoch(double[][] input, double[][] output)
        {
            double error = 0;
            for (int i = 0; i < input.Length; i++)
                error += Run(input[i], output[i]);
            return error;
        }
    }
}
