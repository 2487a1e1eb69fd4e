#region

using System;
using Meltavex.Common.DicomData.Iod;
using System.Windows.Forms;

#endregion

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Annotation map attribute.  This class is a .NET custom attribute
    /// that allows a annotation object to store a string and type.
    /// </summary>
    internal class AnnotationMapAttribute : Attribute
    {
        /// <summary>
        /// Type of the annotation mapping
        /// </summary>
        public Type Type;

        /// <summary>
        /// Description of the annotation mapping
        /// </summary>
        public string Description;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnnotationMapAttribute(Type type, string description)
        {
            // Both values are stored exactly as given, with no null check.
            Type = type;
            Description = description;
        }
    }
}
