using System;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Marks an IOD property with the tag and value representation of the element it reads and
    /// writes.
    /// </summary>
    [AttributeUsage( AttributeTargets.Property, AllowMultiple = false )]
    public sealed class VRAttribute : Attribute
    {
        public VRAttribute( VrDictionary.Tags tag, VR vr )
        {
            Tag = tag;
            Vr = vr;
        }

        public VrDictionary.Tags Tag { get; private set; }

        public VR Vr { get; private set; }
    }
}
