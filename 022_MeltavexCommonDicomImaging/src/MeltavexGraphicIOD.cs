/*
 * Wraps a private data block under the creator name "MeltavexGraphic" and exposes its one
 * annotation element as a stream. The constructors pass the creator name, element list and
 * ownership flag on to the base class.
 */
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomImaging
{
    public class MeltavexGraphicIOD : Meltavex.Common.DicomData.Iod.PrivateDataIOD
    {
        private const string PrivateCreatorName = "MeltavexGraphic";

        public MeltavexGraphicIOD()
            : base(PrivateCreatorName)
        {
        }

        public MeltavexGraphicIOD(ElementList elist)
            : base(PrivateCreatorName, elist)
        {
        }

        public MeltavexGraphicIOD(ElementList elist, bool owned)
            : base(PrivateCreatorName, elist, owned)
        {
        }

        /// <summary>
        /// The getter returns null when the element is absent, and the setter always writes the
        /// given stream through SetStream.
        /// </summary>
        public Stream AnnotationData
        {
            get
            {
                if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ANNOTATION_DATA))
                {
                    return GetStream((VrDictionary.Tags)PrivateDictionary.Tags.NR_ANNOTATION_DATA);
                }

                return null;
            }
            set
            {
                SetStream(((VrDictionary.Tags)PrivateDictionary.Tags.NR_ANNOTATION_DATA), value);
            }
        }
    }
}
