/*
 * Gives access to the image orientation as a wrapper over its DS element. Reading
 * ImageOrientationPatient adds an empty element when the tag is missing, while
 * HasImageOrientationPatient only checks for the tag.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public class PlaneOrientationIOD : IODLegacy
    {
        public bool HasImageOrientationPatient { get { return Exists(VrDictionary.Tags.ImageOrientationPatient); } }
        public ImageOrientationPatientIOD ImageOrientationPatient
        {
            get
            {
                if (!Exists(VrDictionary.Tags.ImageOrientationPatient))
                    BaseElementList.Add(new Element(VrDictionary.Tags.ImageOrientationPatient, VR.DS));

                return new ImageOrientationPatientIOD(BaseElementList.Get(VrDictionary.Tags.ImageOrientationPatient));
            }
        }
    }
}
