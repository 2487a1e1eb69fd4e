/*
 * Gives list views over seven per-frame vector elements of a multi-frame image. Every getter
 * follows the same three steps on the inherited element list: check whether the tag exists, add an
 * empty element with a fixed VR if it does not, then wrap the element returned by Get in a typed
 * list. Reading a property therefore creates the element as a side effect, and the existence check
 * keeps repeated reads from adding duplicates.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SCMultiFrameVectorModuleIOD : IODLegacy
    {
        #region Constructors

        /// <summary>
        /// Initializes an Multi-Frame Vector module
        /// </summary>
        public SCMultiFrameVectorModuleIOD()
        {
        }

        /// <summary>
        /// Initializes an Multi-Frame Vector module
        /// </summary>
        public SCMultiFrameVectorModuleIOD(ElementList el)
            : base(el)
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// Frame Time Vector
        /// </summary>
        public DecimalList FrameTimeVector
        {
            get { 
                    // On a list lacking this tag, the first read adds an empty DS element and a
                    // second read finds it and skips the add.
                    if (!elist.Exists(VrDictionary.Tags.FrameTimeVectors))
                        elist.Add(new Element(VrDictionary.Tags.FrameTimeVectors, VR.DS));
                    // The list type follows the VR given at creation: DS elements get DecimalList,
                    // IS gets IntegerList and SH gets StringList.
                    return new DecimalList(elist.Get(VrDictionary.Tags.FrameTimeVectors)); 
                }
        }

        /// <summary>
        /// Page Number Vector
        /// </summary>
        public IntegerList PageNumberVector
        {
            get { 
                    // IS is the only integer VR in this module, so this is the one vector viewed
                    // as an IntegerList.
                    if (!elist.Exists(VrDictionary.Tags.PageNumberVector))
                        elist.Add(new Element(VrDictionary.Tags.PageNumberVector, VR.IS));
                    return new IntegerList(elist.Get(VrDictionary.Tags.PageNumberVector)); 
                }
        }

        /// <summary>
        /// Frame Label Vector
        /// </summary>
        public StringList FrameLabelVector
        {
            get { 
                    if (!elist.Exists(VrDictionary.Tags.FrameLabelVector))
                        elist.Add(new Element(VrDictionary.Tags.FrameLabelVector, VR.SH));
                    return new StringList(elist.Get(VrDictionary.Tags.FrameLabelVector)); 
                }
        }

        /// <summary>
        /// Frame Primary Angle Vector
        /// </summary>
        public DecimalList FramePrimaryAngleVector
        {
            get { 
                    if (!elist.Exists(VrDictionary.Tags.FramePrimaryAngleVector))
                        elist.Add(new Element(VrDictionary.Tags.FramePrimaryAngleVector, VR.DS));
                    return new DecimalList(elist.Get(VrDictionary.Tags.FramePrimaryAngleVector)); 
                }
        }

        /// <summary>
        /// Frame Secondary Angle Vector 
        /// </summary>
        public DecimalList FrameSecondaryAngleVector
        {
            get { 
                    // Primary and secondary angle vectors are handled identically, each as a DS
                    // element under its own tag.
                    if (!elist.Exists(VrDictionary.Tags.FrameSecondaryAngleVector))
                        elist.Add(new Element(VrDictionary.Tags.FrameSecondaryAngleVector, VR.DS));
                    return new DecimalList(elist.Get(VrDictionary.Tags.FrameSecondaryAngleVector)); 
                }
        }

        /// <summary>
        /// Slice Location Vector
        /// </summary>
        public DecimalList SliceLocationVector
        {
            get {
                    // Slice location follows the same create-if-missing rule, so reading it adds
                    // the tag even if the caller never sets a value.
                    if (!elist.Exists(VrDictionary.Tags.SliceLocationVector))
                        elist.Add(new Element(VrDictionary.Tags.SliceLocationVector, VR.DS));
                    return new DecimalList(elist.Get(VrDictionary.Tags.SliceLocationVector)); 
                }
        }

        /// <summary>
        /// Display Window Label Vector
        /// </summary>
        public StringList DisplayWindowLabelVector
        {
            get { 
                    // The last vector, like the frame labels, is stored with VR SH and viewed as a
                    // StringList.
                    if (!elist.Exists(VrDictionary.Tags.DisplayWindowLabelVector))
                        elist.Add(new Element(VrDictionary.Tags.DisplayWindowLabelVector, VR.SH));
                    return new StringList(elist.Get(VrDictionary.Tags.DisplayWindowLabelVector)); 
                }
        }
        

        #endregion
    }
}
