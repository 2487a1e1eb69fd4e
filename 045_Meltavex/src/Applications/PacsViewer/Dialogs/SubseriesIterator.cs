using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Applications.PacsViewer.Dialogs
{
    /// <summary>
    /// Groups one series' images by patient position into time sequences, each sorted by time, and
    /// keeps only positions that hold more than one image.
    /// </summary>
    public class SubseriesIterator
    {
        private List<List<ImageDocumentViewModel>> _subseriesList;
        private List<ImageDocumentViewModel> _keptImages;
        private int selectedPosition;
        private float selectedTime;
        private bool useSelectedPosition;
        /// <summary>
        /// 0 means don't count it toward the "Slices:" total.
        /// 1 means count it toward "Slices: x/n" total in the slice browser.
        /// </summary>
        public int CountedImages { get; set; }

        /// <summary>
        /// This is always the number of subseries, regardless of how they are
        /// being counted in the slice browser.
        /// </summary>
        public int SubseriesCount
        {
            get { return _subseriesList.Count; }
        }

        /// <summary>
        /// If the box has no display set or doc is null, grouping stops early and the lists stay
        /// null, so SubseriesCount, KeptImages and GetSubseries will fail.
        /// </summary>
        internal SubseriesIterator(ImageBoxControl box, ImageDocumentViewModel doc)
        {
            SortAndGroup(box, doc);
        }

        /// <summary>
        /// How many images are in the displayset.
        /// </summary>
        public int ImageCount { get; private set; }
        /// <summary>
        /// How many images are ignored because their slice locations were unique.
        /// </summary>
        public int ImagesIgnored { get; private set; }

        /// <summary>
        /// The total number of displayed images before we ignored coincident time
        /// subsequences.  
        /// </summary>
        public int NumOriginalSeries { get; private set; }

        /// <summary>
        /// The total number of images ignored.
        /// </summary>
        public int NumIgnored
        {
            // Example: 40 displayed, 30 from this series, 2 of those alone at their position,
            // gives 40 - 30 + 2 = 12 ignored.
            get { return NumOriginalSeries - ImageCount + ImagesIgnored; }
        }

        /// <summary>
        /// How many sets of images with the same slice location were found?
        /// </summary>
        public int NumSliceLocations { get; private set; }

        /// <summary>
        /// Any image that is in a sequence with multiple time values will be kept.
        /// Images that don't identify as being in a sequence will be completely 
        /// dropped.  The "Kept Images" will look like a "normal" list of 2D images.
        /// </summary>
        public List<ImageDocumentViewModel> KeptImages { get { return _keptImages; } }

        public bool KeepImage(ImageDocumentViewModel doc)
        {
            return _keptImages.Contains(doc);
        }

        public List<ImageDocumentViewModel> GetSubseries(int i)
        {
            return _subseriesList[i];
        }

        public bool IsSelectedTime(ImageDocumentViewModel doc)
        {
            foreach (List<ImageDocumentViewModel> list in _subseriesList)
            {
                if (list.Contains(doc))
                {
                    // When the chosen time is not unique in every sequence, the match is by index
                    // within the sequence instead of by time value.
                    return useSelectedPosition ? list.IndexOf(doc) == selectedPosition : doc.ImageView.DicomImage.TimeSequence == selectedTime;
                }
            }
            return false;
        }

        internal void SortAndGroup(ImageBoxControl box, ImageDocumentViewModel doc)
        {
            Dictionary<Vector3D, List<ImageDocumentViewModel>> subseriesDict = new Dictionary<Vector3D, List<ImageDocumentViewModel>>();

            var displaySetDoc = box.DisplaySetDocument;
            // Both the display set and the chosen image are needed to pick the series and the
            // selected time.
            if (displaySetDoc == null || doc == null) return;


            string seriesInstanceUID = (string)doc.Parent.InstanceUID;

            selectedTime = doc.ImageView.DicomImage.TimeSequence;

            foreach (ImageDocumentViewModel seriesDoc in displaySetDoc)
            {
                // Counts every displayed image, including those from other series or without pixel
                // data.
                NumOriginalSeries++;
                if ((string)seriesDoc.Parent.InstanceUID == seriesInstanceUID && seriesDoc.ImageView != null && seriesDoc.ImageView.DicomImage != null)
                {
                    var image = seriesDoc.ImageView.DicomImage;
                    var pos = image.PatientPosition;
                    if (pos == null)
                        pos = new Vector3D(image.SliceLocation, 11111, 11111);
                    if (!subseriesDict.ContainsKey(pos))
                        subseriesDict[pos] = new List<ImageDocumentViewModel>();
                    subseriesDict[pos].Add(seriesDoc);

                    ImageCount++;
                }
            }

            NumSliceLocations = subseriesDict.Count;

            _subseriesList = new List<List<ImageDocumentViewModel>>();
            foreach (List<ImageDocumentViewModel> list in subseriesDict.Values)
            {
                // A position holding only one image has no time sequence, so it is dropped and
                // counted as ignored.
                if (list.Count > 1)
                {
                    list.Sort(CompareByTime);
                    _subseriesList.Add(list);
                }
                else
                {
                    ImagesIgnored += list.Count;
                }
            }

            // Sequences are ordered by their first image, which after the time sort is the
            // earliest one.
            _subseriesList.Sort(CompareListByLocation);

            _keptImages = new List<ImageDocumentViewModel>();
            foreach (List<ImageDocumentViewModel> subseries in _subseriesList)
            {
                int i = 0;
                foreach (ImageDocumentViewModel seriesDoc in subseries)
                {
                    _keptImages.Add(seriesDoc);
                    if (seriesDoc.ImageView.DicomImage.TimeSequence == selectedTime) i++;
                    if (seriesDoc == doc)
                        selectedPosition = subseries.IndexOf(seriesDoc);
                }
                // One sequence lacking the selected time, or holding it twice, switches selection
                // to match by position for all sequences.
                if (i != 1)
                    useSelectedPosition = true;
            }
        }


       private static int CompareByTime(ImageDocumentViewModel x, ImageDocumentViewModel y)
        {
            int i = x.ImageView.DicomImage.TimeSequence.CompareTo(y.ImageView.DicomImage.TimeSequence);
            // Equal times fall back to instance number, giving a stable order within a position.
            if (i == 0)
                i = x.DocumentData.InstanceNumber.CompareTo(y.DocumentData.InstanceNumber);
            return i;
        }

        private static int CompareListByLocation(List<ImageDocumentViewModel> x, List<ImageDocumentViewModel> y)
        {
            return CompareDocByLocation(x[0], y[0]);
        }

        private static int CompareDocByLocation(ImageDocumentViewModel x, ImageDocumentViewModel y)
        {
                // Instance number is compared first; slice location only breaks ties.
                int i =  x.DocumentData.InstanceNumber.CompareTo(y.DocumentData.InstanceNumber);
            if (i == 0)
                i = x.ImageView.DicomImage.SliceLocation.CompareTo(y.ImageView.DicomImage.SliceLocation);
            return i;
        }

    }
}
