/*
 * Wraps an AForge ActivationNetwork in an XML-serializable form: layers of neuron thresholds and
 * weights, plus min/max ranges for each input and output column. TrainNewNetwork copies the data
 * and scales each column to 0..1. It trains by back-propagation until the mean epoch error reaches
 * the threshold or the iterations run out, then copies the weights into a new NNetwork. Calculate
 * rebuilds the AForge network from Layers on first use. It scales the inputs with Ranges and maps
 * the outputs back with OutputRanges when present.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using AForge.Neuro;
using AForge.Neuro.Learning;
using System.Reflection;

namespace Meltavex.PACS.Graphics.Drawing
{
    [Serializable]
    public class NNetwork : SerializingBase, INeuralNetwork
    {
        [XmlAttribute]
        public string Name { get; set; }
        /// <summary>
        /// Rebuilding the AForge network uses this together with SigmoidAlpha.
        /// </summary>
        [XmlAttribute]
        public Function ActivationFunction { get; set; }
        [XmlAttribute]
        public double SigmoidAlpha { get; set; }
        /// <summary>
        /// One range per input column, in column order; Calculate pairs inputs with ranges by Zip,
        /// so any inputs beyond the range count are dropped.
        /// </summary>
        [XmlElement("Range")]
        public List<NRange> Ranges { get; set; }
        /// <summary>
        /// When null or empty, Calculate returns outputs still in the 0..1 scale.
        /// </summary>
        [XmlElement("Output")]
        public List<NRange> OutputRanges { get; set; }
        /// <summary>
        /// Each neuron's weights are indexed by input position within its layer.
        /// </summary>
        [XmlElement("Layer")]
        public List<NLayer> Layers { get; set; }

        public enum Function
        {
            Bipolarsigmoid,
            Threshold,
            Sigmoid
        }

        public static NNetwork LoadFromResource(string name)
        {
            // The name is inserted into a fixed manifest-resource name in this assembly.
            var resName = String.Format("Meltavex.PACS.Graphics.Drawing.Resources.NeuralNet-{0}.xml", name);
            using (var iStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName))
            {
                var binaryFormatter = new XmlSerializer(typeof(NNetwork));
                return binaryFormatter.Deserialize(iStream) as NNetwork;
            }
        }

        public void SaveToFile(string path)
        {
            using (var streamik = File.Create(path))
            {
                // GetType() makes a subclass serialize with its runtime type.
                var binaryFormatter = new XmlSerializer(GetType());
                binaryFormatter.Serialize(streamik, this);
            }
        }

        /// <summary>
        /// By default this gives one hidden layer of 20 nodes and zero momentum; ActivationFunction
        /// defaults to the first enum member, Bipolarsigmoid.
        /// </summary>
        public class TrainingParams
        {
            public double SigmoidAlpha = 2.0;
            public int[] IntermediateLayerNodes = { 20 };
            public Function ActivationFunction;
            public double LearningRate = 0.1;
            public double ErrorThreshold = 0.01;
            public int MaxIterations = 10000;
            public double Momentum;
        }

        public static NNetwork TrainNewNetwork(TrainingParams training, IEnumerable<double[]> inputs, IEnumerable<double[]> outputs, IProgressTracker tracker)
        {
            // The copies matter because NormalizeData and ShuffleData rewrite rows in place, which
            // leaves the caller's arrays untouched.
            double[][] deepInputs = DeepCopy(inputs).ToArray();
            double[][] deepOutputs = DeepCopy(outputs).ToArray();

            // For example, 3 inputs, hidden nodes {20} and 1 output give [3, 20, 1]; the first
            // entry is the input count and the rest are neuron counts per layer.
            var layerSizes = new List<int>();
            layerSizes.Add(deepInputs[0].Length);
            layerSizes.AddRange(training.IntermediateLayerNodes);
            layerSizes.Add(deepOutputs[0].Length);
            var rangeList = new List<NRange>();

            var network = new ActivationNetwork(
                ConstructActivationFunction(training.ActivationFunction, training.SigmoidAlpha),
                layerSizes.First(),
                layerSizes.Skip(1).ToArray()
            );
            network.Randomize();

            var teacher = new BackPropagationLearning(network)
            {
                LearningRate = training.LearningRate,
                Momentum = training.Momentum
            };

            var rand = new Random();

            // Ranges are stored inputs first, then outputs, and are split later by the input
            // column count.
            for (int i = 0; i < deepInputs[0].Length; i++)
                rangeList.Add(NormalizeData(deepInputs, i));
            for (int i = 0; i < deepOutputs[0].Length; i++)
                rangeList.Add(NormalizeData(deepOutputs, i));

            // Because the loop test is n++ < MaxIterations, up to MaxIterations + 1 epochs run, so
            // a value of 0 still runs one epoch.
            var n = 0;

            double currentError;
            do
            {
                ShuffleData(deepInputs, deepOutputs, rand);
                // RunEpoch's summed error is divided by the sample count to give a mean per
                // sample.
                currentError = teacher.RunEpoch(deepInputs, deepOutputs) / deepInputs.Length;

                // An error of 0.04 with a threshold of 0.01 reports 0.5; the value passes 1 only
                // when the loop is about to break.
                double percentProgress = Math.Sqrt(training.ErrorThreshold / currentError);
                tracker.SetProgress(percentProgress);

                if (currentError <= training.ErrorThreshold)
                    break;
            } while (n++ < training.MaxIterations);

            // Returns null when training did not reach the threshold, so callers must check for
            // it.
            if (currentError > training.ErrorThreshold)
                return null;


            tracker.SetProgress(1.0);

            // fill in the new-format network
            var ret = new NNetwork()
            {
                ActivationFunction = training.ActivationFunction,
                SigmoidAlpha = training.SigmoidAlpha,
                Ranges = rangeList.Take(deepInputs[0].Length).ToList(),
                OutputRanges = rangeList.Skip(deepInputs[0].Length).ToList(),
                Layers = new List<NLayer>()
            };
            // Copies each AForge neuron's threshold and its weights for every input of that layer.
            for (int l = 0; l < network.LayersCount; l++)
            {
                var layer = new NLayer();
                ret.Layers.Add(layer);
                layer.Neurons = new List<NNeuron>();
                for (int n2 = 0; n2 < network[l].NeuronsCount; n2++)
                {
                    var neuron = new NNeuron();
                    layer.Neurons.Add(neuron);
                    neuron.Threshold = network[l][n2].Threshold;
                    neuron.Weights = new List<double>();
                    for (int si = 0; si < network[l].InputsCount; si++)
                    {
                        neuron.Weights.Add(network[l][n2][si]);
                    }
                }
            }

            return ret;
        }


        public double[] Calculate(IEnumerable<double> input)
        {
            // Built once; later changes to Layers are not picked up by an instance that already
            // has a network.
            if (_network == null)
                CreatePrivateNetwork();
            var deepInput = input.Zip(Ranges, (i, r) => r.Normalize(i)).ToArray();
            var deepResult = _network.Compute(deepInput);

            if (OutputRanges == null || OutputRanges.Count == 0)
                return deepResult;

            var result = deepResult.Zip(OutputRanges, (i, r) => r.DeNormalize(i)).ToArray();
            return result;
        }

        AForge.Neuro.ActivationNetwork _network;


        /// <summary>
        /// Needs at least one layer with one neuron; the input count is the first neuron's weight
        /// count.
        /// </summary>
        public int InputCount { get { return Layers[0].Neurons[0].Weights.Count; } }
        /// <summary>
        /// Yields the input count and then each layer's neuron count, which is the shape the
        /// ActivationNetwork constructor takes.
        /// </summary>
        IEnumerable<int> InputCounts { get { yield return InputCount; foreach (var x in Layers) { yield return x.Neurons.Count; } } }

        void CreatePrivateNetwork()
        {
            _network = new AForge.Neuro.ActivationNetwork(
                ConstructActivationFunction(ActivationFunction, SigmoidAlpha),
                InputCounts.First(),
                InputCounts.Skip(1).ToArray()
            );

            for (int l = 0; l < _network.LayersCount; l++)
            {
                for (int n = 0; n < _network[l].NeuronsCount; n++)
                {
                    _network[l][n].Threshold = Layers[l].Neurons[n].Threshold;
                    for (int si = 0; si < _network[l].InputsCount; si++)
                    {
                        _network[l][n][si] = Layers[l].Neurons[n].Weights[si];
                    }
                }
            }
        }

        static AForge.Neuro.IActivationFunction ConstructActivationFunction(Function function, double sigmoidAlpha)
        {
            switch (function)
            {
                case Function.Threshold:
                    return new AForge.Neuro.ThresholdFunction();
                case Function.Sigmoid:
                    return new AForge.Neuro.SigmoidFunction(sigmoidAlpha);
                case Function.Bipolarsigmoid:
                    return new AForge.Neuro.BipolarSigmoidFunction(sigmoidAlpha);
                default:
                    // Any enum value not listed throws.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Lazily yields a new array per row; elements are copied with Array.Copy.
        /// </summary>
        static IEnumerable<U[]> DeepCopy<U>(IEnumerable<U[]> enumeration)
        {
            foreach (U[] c in enumeration)
            {
                U[] d = new U[c.Length];
                Array.Copy(c, d, c.Length);
                yield return d;
            }
        }

        /// <summary>
        /// Finds the column's min and max, then rewrites the column in place; for values 2, 4 and 6
        /// it returns {2, 6} and leaves 0, 0.5 and 1. A constant column is left unchanged.
        /// </summary>
        static NRange NormalizeData(double[][] array, int position)
        {
            double Min = double.MaxValue;
            double Max = double.MinValue;
            for (int i = 0; i < array.Length; i++)
            {
                double temp = array[i][position];
                Min = Math.Min(Min, temp);
                Max = Math.Max(Max, temp);
            }

            var range = new NRange { Min = Min, Max = Max };
            for (int i = 0; i < array.Length; i++)
            {
                double temp = array[i][position];
                array[i][position] = range.Normalize(temp);
            }
            return range;
        }

        /// <summary>
        /// Fisher–Yates shuffle that applies the same swaps to both arrays, so each input stays
        /// paired with its output.
        /// </summary>
        static void ShuffleData(double[][] input, double[][] output, Random rand)
        {
            for (int i = input.Length; i > 1; )
            {
                i--;
                int num = rand.Next(i + 1);
                double[] tempIn = input[num];
                input[num] = input[i];
                input[i] = tempIn;
                tempIn = output[num];
                output[num] = output[i];
                output[i] = tempIn;
            }
        }
    }

    [Serializable]
    public class NRange : SerializingBase
    {
        [XmlAttribute]
        public double Min { get; set; }
        [XmlAttribute]
        public double Max { get; set; }

        /// <summary>
        /// (val − Min) / (Max − Min), so 5 with Min 2 and Max 6 gives 0.75; DeNormalize maps 0.75
        /// back to 5. A zero-width range returns val unchanged in both directions.
        /// </summary>
        public double Normalize(double val)
        {
            double range = Max - Min;
            if (range == 0)
                return val;
            return (val - Min) / range;
        }
        public double DeNormalize(double val)
        {
            double range = Max - Min;
            if (range == 0)
                return val;
            return val * range + Min;
        }
    }

    [Serializable]
    public class NLayer : SerializingBase
    {
        [XmlElement("Neuron")]
        public List<NNeuron> Neurons { get; set; }
    }

    /// <summary>
    /// Threshold and Weights are copied to and from the AForge neuron of the same index.
    /// </summary>
    [Serializable]
    public class NNeuron : SerializingBase
    {
        [XmlAttribute]
        public double Threshold { get; set; }
        [XmlElement("Weight")]
        public List<double> Weights { get; set; }
    }
}
