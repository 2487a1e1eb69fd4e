namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class AlgNetwork : SerializingBase, INeuralNetwork
    {
        [XmlAttribute]
        public string Name { get; set; }
        public int NumInputs { get; set; }
        public double Error { get; set; }
        public TrainingParams Params { get; set; }

        [XmlElement]
        public string Network
        {
            get
            {
                // An untrained network serializes as an empty string, which the setter turns back
                // into null.
                if (_network == null)
                    return "";
                string text;
                global::alglib.mlpserialize(_network, out text);
                return text;
            }
            set { if (String.IsNullOrWhiteSpace(value)) _network = null; else global::alglib.mlpunserialize(value, out _network); }
        }

        global::alglib.multilayerperceptron _network;

        public AlgNetwork()
        {
            Params = new TrainingParams();
        }

        public double[] Calculate(IEnumerable<double> input)
        {
            double[] result;
            // Calculate requires a trained or deserialized network; input length must equal the
            // trained input count.
            global::alglib.mlpprocessi(_network, input.ToArray(), out result);
            return result;
        }

        public class TrainingParams: SerializingBase
        {
            /// <summary>
            /// The number of hidden nodes in a single hidden layer.
            /// Set this to 0 (together with HiddenLayer2) to use no hidden layers.
            /// </summary>
            public int HiddenLayer1 { get; set; }
            /// <summary>
            /// The number of hidden nodes in two hidden layers.
            /// If both HiddenLayer1 and HiddenLayer2 are non-zero,
            /// we will use two hidden layers. If one (or both)
            /// are zero, we will use a single hidden layer
            /// with the larger of the two values
            /// </summary>
            public int HiddenLayer2 { get; set; }
            /// <summary>
            /// The strength of a penalty on relatively large weights.
            /// 0.001 is considered a good value for this parameter.
            /// </summary>
            public double Decay { get; set; }
            /// <summary>
            /// The network will be considered trained if a single iteration
            /// changes the error value by less than this value.
            /// 0.001 is a good value for this parameter.
            /// </summary>
            public double StopThreshold { get; set; }
            /// <summary>
            /// The network will be considered trained when it has performed
            /// this many iterations without converging to <see cref="StopThreshold"/>.
            /// </summary>
            public int MaxIterations { get; set; }
            /// <summary>
            /// When creating a network, it will try this many times to
            /// create a good network. If it is unable to meet the error
            /// threshold, the best network created will be returned.
            /// </summary>
            public int Restarts { get; set; }

            public TrainingParams()
            {
                HiddenLayer1 = 30;
                Decay = 0.001;
                StopThreshold = 0.005;
                // MaxIterations of 0 leaves only StopThreshold to stop training.
                MaxIterations = 0;
                Restarts = 1;
            }
        }

        public void TrainNewNetwork(TrainingParams training, IEnumerable<double[]> inputs, IEnumerable<double[]> outputs, IProgressTracker tracker)
        {
            // Sizes come from the first pair, so all rows must share them; the sequences are
            // enumerated several times and must yield the same data each time.
            var inputLength = inputs.First().Length;
            var outputLength = outputs.First().Length;
            var rowLength = inputLength + outputLength;
            var trainingCount = inputs.Count();
            var items = inputs.Zip(outputs, (a, b) => a.Concat(b).ToArray()).ToArray();
            // Each data row holds the inputs followed by the outputs, e.g. 3 inputs and 2 outputs
            // give 5 columns, with the outputs in columns 3 and 4.
            var data = new double [trainingCount, inputLength + outputLength];
            for (int row = 0; row < trainingCount; row++)
                for (int col = 0; col < rowLength; col++)
                    data[row, col] = items[row][col];

            global::alglib.mlptrainer trainer;
            global::alglib.multilayerperceptron network;
            global::alglib.mlpreport report;

            // The trainer and the network are created with the same input and output counts, so
            // the dataset columns split consistently.
            global::alglib.mlpcreatetrainer(inputLength, outputLength, out trainer);
            global::alglib.mlpsetdataset(trainer, data, trainingCount);
            if (training.HiddenLayer1 > 0 && training.HiddenLayer2 > 0)
                global::alglib.mlpcreate2(inputLength, training.HiddenLayer1, training.HiddenLayer2, outputLength, out network);
            else if (training.HiddenLayer1 > 0 || training.HiddenLayer2 > 0)
                global::alglib.mlpcreate1(inputLength, Math.Max(training.HiddenLayer1, training.HiddenLayer2), outputLength, out network);
            else
                global::alglib.mlpcreate0(inputLength, outputLength, out network);
            global::alglib.mlpsetdecay(trainer, training.Decay);
            global::alglib.mlpsetcond(trainer, training.StopThreshold, training.MaxIterations);
            global::alglib.smp_mlptrainnetwork(trainer, network, training.Restarts, out report);

            Trace.WriteLine(String.Format(
                "Neural Net training:\n  avgce {0}\n  avgerror {1}\n  avgrelerror {2}\n  ncholesky {3}\n  ngrad {4}\n  nhess {5}\n  relclserror {6}\n  rmserror {7}",
                report.avgce,
                report.avgerror,
                report.avgrelerror,
                report.ncholesky,
                report.ngrad,
                report.nhess,
                report.relclserror,
                report.rmserror
            ));

            _network = network;
            // NumInputs records the number of training rows, not the input width.
            NumInputs = trainingCount;
            Error = report.avgerror;
            Params = training;
        }
    }
}
