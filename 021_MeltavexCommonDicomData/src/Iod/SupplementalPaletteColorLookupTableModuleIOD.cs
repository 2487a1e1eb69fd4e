/*
 * Gives typed access to the red, green and blue descriptors and data of a supplemental palette
 * color lookup table. Each descriptor getter adds an empty US element when the tag is absent and
 * returns an IntegerList over it, so reading a descriptor is enough to create the attribute. The
 * data properties behave differently. Their getters never add anything and return null when no
 * usable value exists, and their setters store the stream as the element's value, creating an OW
 * element when the tag is absent. The three colors repeat the same code under different tags.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System.IO;

    #region DICOM Supplemental Palette Color Lookup Table Module
    /// <summary>
    ///	Contains a set of Attributes describing a palette color transformation, which is applied to 
    ///	the stored sample images in each frame of the Multi-frame SC Image or SC Image to produce color images.
    /// </summary>
    public sealed class SupplementalPaletteColorLookupTableModuleIOD : IODLegacy
    {
        #region Constructors
        public SupplementalPaletteColorLookupTableModuleIOD()
        {
        }
        public SupplementalPaletteColorLookupTableModuleIOD(ElementList elist)
           : base(elist)
        {
        }
        #endregion
        #region Required Attributes
        /// <summary>
        /// Each read returns a new IntegerList around the element from elist.Get; a second read
        /// finds the tag and adds nothing.
        /// </summary>
        public IntegerList RedPaletteColorLookupTableDescriptor
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor))
                {
                    Element e = new Element(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor, VR.US);
                    elist.Add(e);
                }
                return new IntegerList(elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor));
            }
        }
        public IntegerList GreenPaletteColorLookupTableDescriptor
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor))
                {
                    Element e = new Element(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor, VR.US);
                    elist.Add(e);
                }
                return new IntegerList(elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor));
            }
        }
        public IntegerList BluePaletteColorLookupTableDescriptor
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor))
                {
                    Element e = new Element(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor, VR.US);
                    elist.Add(e);
                }
                return new IntegerList(elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor));
            }
        }
        /// <summary>
        /// Returns null in three cases: the tag is absent, the element holds no values (VM 0), or
        /// its first value isn't a Stream, because 'as' yields null then. Unlike the descriptors,
        /// reading never creates the element.
        /// </summary>
        public Stream RedPaletteColorLookupTableData
        {
            get
            {
                if (elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
                {
                    Element e = elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
                    if (e.VM > 0)
                    {
                        return e.GetValue(0) as Stream;
                    }
                }
                return null;
            }
            // Takes one of three paths. It replaces value 0 when the element already has values,
            // appends when the element exists but is empty, and otherwise adds a new OW element
            // carrying the stream. In the first two paths the stream ends up as value 0, and any
            // further values the element holds are left as they are.
            set
            {
                if (elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
                {
                    Element e = elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
                    if (e.VM > 0)
                    {
                        e.SetValue(0, value);
                    }
                    else
                    {
                        e.Add(value);
                    }
                }
                else
                {
                    elist.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableData, VR.OW, value));
                }
            }
        }
        /// <summary>
        /// Same rules as the red table data, under the green tag.
        /// </summary>
        public Stream GreenPaletteColorLookupTableData
        {
            get
            {
                if (elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
                {
                    Element e = elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableData);
                    if (e.VM > 0)
                    {
                        return e.GetValue(0) as Stream;
                    }
                }
                return null;
            }
            set
            {
                if (elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
                {
                    Element e = elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableData);
                    if (e.VM > 0)
                    {
                        e.SetValue(0, value);
                    }
                    else
                    {
                        e.Add(value);
                    }
                }
                else
                {
                    elist.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableData, VR.OW, value));
                }
            }
        }
        /// <summary>
        /// Same rules as the red table data, under the blue tag.
        /// </summary>
        public Stream BluePaletteColorLookupTableData
        {
            get
            {
                if (elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
                {
                    Element e = elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableData);
                    if (e.VM > 0)
                    {
                        return e.GetValue(0) as Stream;
                    }
                }
                return null;
            }
            set
            {
                if (elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
                {
                    Element e = elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableData);
                    if (e.VM > 0)
                    {
                        e.SetValue(0, value);
                    }
                    else
                    {
                        e.Add(value);
                    }
                }
                else
                {
                    elist.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableData, VR.OW, value));
                }
            }
        }
        #endregion
    }
    #endregion
}
