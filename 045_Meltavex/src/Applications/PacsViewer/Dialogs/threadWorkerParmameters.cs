/*
 * Holds the inputs of one image operation as a single object: the tiled box, source image
 * document, series description, subseries iterator, filter and power values, operation, radius and
 * threshold percent.
 */
using System;
using Meltavex.Pacs.Documents;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer.Dialogs
{
    public class threadWorkerParmameters
    {
        internal TiledImageBox _box { get; set; }
        public ImageDocumentViewModel _imageDoc;
        public String _seriesDescription { get; set; }
        public ImageOperation _operation;
        public SubseriesIterator _subseriesIterator { get; set; }
        public int _numericUpDownFilter { get; set; }
        public int _numericUpDownPower { get; set; }
        public int Radius { get; set; }
        public int ThresholdPercent { get; set; }
        /// <summary>
        /// Fills every member in one call and stores each value as given, with no null or range
        /// checks.
        /// </summary>
        internal void setParameters(TiledImageBox box, ImageDocumentViewModel imageDoc, String seriesDescription, SubseriesIterator subseriesIterator, int numericUpDownFilter, int numericUpDownPower, ImageOperation operation, int radius, int threshold)
        {
            _box = box;
            _imageDoc = imageDoc;
            _seriesDescription = seriesDescription;
            _subseriesIterator = subseriesIterator;
            _numericUpDownFilter = numericUpDownFilter;
            _numericUpDownPower = numericUpDownPower;
            _operation = operation;
            Radius = radius;
            ThresholdPercent = threshold;
        }
    }
}
