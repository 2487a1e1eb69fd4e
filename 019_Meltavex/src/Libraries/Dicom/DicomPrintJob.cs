using System;
using System.Collections;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// A Structure containing information about a DICOM print job.
    /// </summary>
    public class DicomPrintJob : DicomRequest
    {
        private string ownerID;
        private string filmSessionLabel;
        private string printPriority;
        private string displayType;
        /// <summary>
        /// Holds each distinct PhotometricInterpretation once, in the order first seen; two images
        /// of the same type add only one entry.
        /// </summary>
        private ArrayList imageTypes = new ArrayList();
        private ArrayList images = new ArrayList();
        /// <summary>
        /// Copies and the rows-by-columns layout start at 1, so a job left unset prints one copy on
        /// a 1x1 layout. The setters do not range-check, so zero or negative values are stored as
        /// given.
        /// </summary>
        private int numberCopies = 1;
        private int numRows = 1;
        private int numColumns = 1;
        private string filmDestination;
        private string mediumType;
        private string filmSize;
        private string borderDensity;
        private string smoothingType;
        private string magnificationType;
        private string filmOrientation;


        public DicomPrintJob()
        {
        }

        public override void Dispose()
        {
            // The base request is disposed before the images are closed. Every image added is
            // closed with TryClose, so the job owns its images once they are added.
            base.Dispose();
            foreach (DicomImage image in Images)
            {
                image.TryClose();
            }
        }

        /// <summary>
        /// An ArrayList of Dicom Images inside this print job
        /// </summary>
        public ArrayList Images
        {
            get
            {
                // Returns a read-only wrapper over the live list, not a copy. Callers see later
                // additions, but can add only through AddImage, which keeps imageTypes in step.
                return ArrayList.ReadOnly(images);
            }
        }


        /// <summary>
        /// Adds an image to the Print Job to be printed.
        /// </summary>
        /// <param name="image">The image to be printed</param>
        public void AddImage(DicomImage image)
        {
            // A null image throws here, before either list is changed. A duplicate image is added
            // again and will be closed twice on Dispose.
            string photoType = image.PhotometricInterpretation;
            if (!imageTypes.Contains(photoType))
            {
                imageTypes.Add(photoType);
            }
            images.Add(image);
        }

        /// <summary>
        /// Get/Set the number of printed copies.
        /// </summary>
        public int NumberCopies
        {
            get { return numberCopies; }
            set { numberCopies = value; }
        }

        /// <summary>
        /// Get/Set the identification of the film session's owner.
        /// </summary>
        public string OwnerID
        {
            get { return ownerID; }
            // Upper-cases the value, and any spelling of "default" is stored as an empty string
            // rather than as text. A null value throws NullReferenceException, since ToUpper is
            // called before any check. The other string setters follow the same rule.
            set { ownerID = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set a label of the film session.
        /// </summary>
        public string FilmSessionLabel
        {
            get { return filmSessionLabel; }
            set { filmSessionLabel = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the priority of the film session.
        /// </summary>
        public string PrintPriority
        {
            get { return printPriority; }
            set { printPriority = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the display type of this print job.
        /// </summary>
        public string DisplayType
        {
            get { return displayType; }
            set { displayType = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the layout - number of rows.
        /// </summary>
        public int NumRows
        {
            get { return numRows; }
            set { numRows = value; }
        }

        /// <summary>
        /// Get/Set the layout - number of columns.
        /// </summary>
        public int NumColumns
        {
            get { return numColumns; }
            set { numColumns = value; }
        }


        /// <summary>
        /// Get/Set the film destination.
        /// </summary>
        public string FilmDestination
        {
            get { return filmDestination; }
            set { filmDestination = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the film medium type.
        /// </summary>
        public string MediumType
        {
            get { return mediumType; }
            set { mediumType = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the film size.
        /// </summary>
        public string FilmSize
        {
            get { return filmSize; }
            set { filmSize = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the border density.
        /// </summary>
        public string BorderDensity
        {
            get { return borderDensity; }
            set { borderDensity = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the smoothing type.
        /// </summary>
        public string SmoothingType
        {
            get { return smoothingType; }
            set { smoothingType = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the magnification type.
        /// </summary>
        public string MagnificationType
        {
            get { return magnificationType; }
            set { magnificationType = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }

        /// <summary>
        /// Get/Set the film orientation type.
        /// </summary>
        public string FilmOrientation
        {
            get { return filmOrientation; }
            set { filmOrientation = value.ToUpper() == "DEFAULT" ? "" : value.ToUpper(); }
        }


        internal ArrayList GetPhotometricInterpretations()
        {
            // Read-only view of the distinct colour interpretations gathered by AddImage, for use
            // inside the library.
            return ArrayList.ReadOnly(imageTypes);
        }
    }
}
