/*
 * Plain data objects for findings shown on images: a measurement value with its unit, an
 * annotation paired with the image view it belongs to, and a finding text record. The finding
 * record carries an owner id, new and stored flags, and a modification time after which it reports
 * itself as immutable.
 */
using System;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class FindingMeasurement
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string UnitType { get; set; }
        public double Value { get; set; }

        /// <summary>
        /// Value always shows two decimals, and the name and colon are dropped when Name is null or
        /// empty. For example, Value 3.5 with UnitType "mm" gives "3.50 mm", and with Name "Length"
        /// it gives "Length: 3.50 mm".
        /// </summary>
        public override string ToString()
        {
            if(string.IsNullOrEmpty(this.Name))
            {
                return string.Format("{0} {1}", Value.ToString("F2"), this.UnitType);
            }
            return string.Format("{0}: {1} {2}", this.Name, Value.ToString("F2"), this.UnitType);
        }
        /// <summary>
        /// Same layout as ToString(), but format goes to double.ToString. A null or empty format
        /// falls back to F2, so ToString(null) gives the same text as ToString().
        /// </summary>
        public string ToString(string format)
        {
            if (string.IsNullOrEmpty(this.Name))
            {
                return string.Format("{0} {1}", Value.ToString(string.IsNullOrEmpty(format) ? "F2" : format), this.UnitType);
            }
            return string.Format("{0}: {1} {2}", this.Name, Value.ToString(string.IsNullOrEmpty(format) ? "F2" : format), this.UnitType);
        }
    }

    public class AnnotationReference
    {
        public AnnotationReference(Annotation annotation, DicomImageView imageView)
        {
            this.Annotation = annotation;
            this.ImageView = imageView;
        }

        public Annotation Annotation { get; set; }
        public DicomImageView ImageView { get; set; }
    }

    public class DatasetFinding
    {
        private DateTime _modifiedDate;
        private bool _isNew = false;
        private bool _isStored = false;
        private string _finding = "";
        /// <summary>
        /// Starts at -1 until UserID is set.
        /// </summary>
        private int _userID = -1;


        /// <summary>
        /// The date is fixed at construction because ModifiedDate has no setter, so recording a
        /// later modification takes a new instance.
        /// </summary>
        public DatasetFinding(DateTime date)
        {
            _modifiedDate = date;
        }

        public string Finding
        {
            get { return _finding; }
            set { _finding = value; }
        }

        public int UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        public bool IsStored
        {
            get { return _isStored; }
            set { _isStored = value; }
        }

        public DateTime ModifiedDate
        {
            get { return _modifiedDate; }
        }

        public string DatasetInstanceUID { get; set; }

        // 30 minutes
        public bool IsImmutable
        {
            // Compares against the local clock. With ModifiedDate 10:00 this stays false through
            // 10:30 itself, because the comparison is strict, and is true from just after 10:30.
            get { return (_modifiedDate < (DateTime.Now.Subtract(TimeSpan.FromMinutes(30)))); }
        }
    }
}
