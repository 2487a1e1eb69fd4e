/*
 * Holds a list of ECG measurement entries and turns the ones whose isSet flag is true into display
 * data, keeping list order. GetInfoList gives one string array per entry and GetInfoArray one
 * string per entry. Clone gives a copy with its own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ECGAnnotationInfo :ICloneable
    {
        public ECGAnnotationInfo()
        {
            // Starting with an empty list lets GetInfoList and GetInfoArray iterate with no
            // entries and return empty results.
            MeasurementDatas = new List<MeasurementData>();
        }

        private List<MeasurementData> _measurementDatas;
        /// <summary>
        /// The setter accepts null. Afterwards both Get methods throw when their foreach reaches
        /// the list, and Clone leaves the copy's list null.
        /// </summary>
        public List<MeasurementData> MeasurementDatas { get => _measurementDatas; set => _measurementDatas = value; }

        #region Private Methods
        private bool ItemIsSet(MeasurementData item,int index,out int i)
        {
            i = index;
            if (item.isSet)
            {
                i = i + 1;
                return true;
            }
            return false;
        }
        #endregion Private Methods
        /// <summary>
        /// Entries with isSet false are skipped. For example, three entries with only the second
        /// set give a one-element list.
        /// </summary>
        public List<string[]> GetInfoList()
        {
            List<string[]> list = new List<string[]>();
            foreach (MeasurementData item in this.MeasurementDatas)
            {
                if (item.isSet)
                {
                    list.Add(item.ToMeasurementDataArray());
                }
            }
            return list;
        }
        /// <summary>
        /// This uses the same filter as GetInfoList, but gives each set entry's ToString text
        /// instead of its field array.
        /// </summary>
        public string[] GetInfoArray()
        { 
            List<string> list=new List<string>();
            foreach (MeasurementData item in this.MeasurementDatas)
            {
                if (item.isSet)
                {
                    list.Add(item.ToString());
                }
            }
            return list.ToArray();
        }

        #region Public Methods

        /// <summary>   Creates a new object that is a copy of the current instance. </summary>
        ///
        /// <returns>   A new object that is a copy of this instance. </returns>

        public object Clone()
        {
            // MemberwiseClone alone would leave both objects sharing one list.
            ECGAnnotationInfo copy = (ECGAnnotationInfo)MemberwiseClone();
            if (MeasurementDatas != null)
            {
                // A new list means adds and removals on the copy don't reach the original. The
                // entries themselves are placed in it as they are, not cloned.
                copy.MeasurementDatas = new List<MeasurementData>(MeasurementDatas);
            }
            return copy;
        }
        #endregion Public Methods
    }


}
