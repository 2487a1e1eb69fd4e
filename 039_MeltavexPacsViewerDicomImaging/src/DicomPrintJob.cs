/*
 * Collects the settings and images for one print request. Each string setting is stored
 * upper-cased, and the word DEFAULT in any letter case is stored as an empty string. The copy
 * count and grid size keep whatever integer they are given and start at 1. AddImage appends an
 * image and at the same time records each distinct photometric interpretation, which
 * PhotometricInterpretations exposes within this assembly. Disposing the job disposes the base
 * request first and then closes every image it holds.
 */
using System;
using System.Collections;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class DicomPrintJob : DicomRequest
    {
        string ownerID;
        string filmSessionLabel;
        string printPriority;
        string displayType;
        string filmDestination;
        string mediumType;
        string filmSize;
        string borderDensity;
        string smoothingType;
        string magnificationType;
        string filmOrientation;
        /// <summary>
        /// Distinct photometric interpretation values in the order they were first seen; only
        /// AddImage fills it, so it stays in step with images.
        /// </summary>
        ArrayList pis = new ArrayList();
        ArrayList images = new ArrayList();
        /// <summary>
        /// These defaults give one copy on a 1 by 1 layout if nothing is set; the setters below
        /// accept any integer, including zero or a negative value.
        /// </summary>
        int numberCopies = 1;
        int numRows = 1;
        int numColumns = 1;


        public DicomPrintJob()
            : base()
        {

        }

        public override void Dispose()
        {
            base.Dispose();
            // Closing happens after the base request is disposed, so images are still open while
            // base.Dispose runs.
            foreach (ImageDicomFileDocumentViewModel image in this.Images)
                image.TryClose();
        }

        /// <summary>
        /// Read-only wrapper over the live list, so callers see later additions but cannot add or
        /// remove; new images must go through AddImage so pis stays in step.
        /// </summary>
        public ArrayList Images { get { return ArrayList.ReadOnly(images); } }

        public void AddImage(ImageDicomFileDocumentViewModel image)
        {
            string pi = image.PhotometricInterpretation;
            // A value already present is not added again, so two images with the same
            // interpretation leave one entry in pis while both still go into images.
            if (!pis.Contains(pi))
                pis.Add(pi);
            images.Add(image);
        }

        public int NumberCopies
        {
            get
            {
                return numberCopies;
            }
            set
            {
                numberCopies = value;
            }
        }
        public string OwnerID
        {
            get
            {
                return ownerID;
            }
            set
            {
                // Example: "default" or "Default" is stored as "" and "high" is stored as "HIGH";
                // a null value throws when ToUpper is called, and every string setter below
                // follows the same rule.
                ownerID = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string FilmSessionLabel
        {
            get
            {
                return filmSessionLabel;
            }
            set
            {
                filmSessionLabel = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string PrintPriority
        {
            get
            {
                return printPriority;
            }
            set
            {
                printPriority = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string DisplayType
        {
            get
            {
                return displayType;
            }
            set
            {
                displayType = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public int NumRows
        {
            get
            {
                return numRows;
            }
            set
            {
                numRows = value;
            }
        }

        public int NumColumns
        {
            get
            {
                return numColumns;
            }
            set
            {
                numColumns = value;
            }
        }

        public string FilmDestination
        {
            get
            {
                return filmDestination;
            }
            set
            {
                filmDestination = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string MediumType
        {
            get
            {
                return mediumType;
            }
            set
            {
                mediumType = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string FilmSize
        {
            get
            {
                return filmSize;
            }
            set
            {
                filmSize = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string BorderDensity
        {
            get
            {
                return borderDensity;
            }
            set
            {
                borderDensity = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string SmoothingType
        {
            get
            {
                return smoothingType;
            }
            set
            {
                smoothingType = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string MagnificationType
        {
            get
            {
                return magnificationType;
            }
            set
            {
                magnificationType = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        public string FilmOrientation
        {
            get
            {
                return filmOrientation;
            }
            set
            {
                filmOrientation = (value.ToUpper() == "DEFAULT") ? "" : value.ToUpper();
            }
        }

        /// <summary>
        /// Read-only view over pis, so for example two MONOCHROME2 images and one RGB image give
        /// two entries.
        /// </summary>
        internal ArrayList PhotometricInterpretations
        {
            get
            {
                return ArrayList.ReadOnly(pis);
            }
        }
    }
}
