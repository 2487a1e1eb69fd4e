/*
 * Gives access to the image position as a wrapper over its DS element, adding an empty element on
 * first read if the tag is absent. HasImagePositionPatient tests for the tag without that side
 * effect.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public class PlanePositionIOD : IODLegacy
    {
        public bool HasImagePositionPatient { get { return Exists(VrDictionary.Tags.ImagePositionPatient); } }
        public ImagePositionPatientIOD ImagePositionPatient
        {
            get
            {
                if (!Exists(VrDictionary.Tags.ImagePositionPatient))
                    BaseElementList.Add(new Element(VrDictionary.Tags.ImagePositionPatient, VR.DS));

                return new ImagePositionPatientIOD(BaseElementList.Get(VrDictionary.Tags.ImagePositionPatient));
            }
        }
    }
}
