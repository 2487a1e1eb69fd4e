/*
 * A description attribute whose text is a resource key. The first read of Description looks up
 * static ResourceManager and Culture properties on the given resources type, which is the shape of
 * classes generated from .resx files. It then replaces the key with the localized string and
 * caches that result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        readonly Type _resourcesType;
        bool _isLocalized;

        public LocalizableDescriptionAttribute(string description, Type resourcesType) : base(description)
        {
            _resourcesType = resourcesType;
        }

        public override string Description
        {
            get
            {
                if (!_isLocalized)
                {

                    // Both public and non-public static properties are allowed, since generated
                    // resource classes are usually internal.
                    var resourceManger = _resourcesType.InvokeMember("ResourceManager", BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, null, new object[] { }) as System.Resources.ResourceManager;
                    var resourceCulture = _resourcesType.InvokeMember("Culture", BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, null, new object[] { }) as System.Globalization.CultureInfo;
                    // The flag is set before the lookup, so it runs at most once.
                    // ResourceManager.GetString returns null for a missing key, and the enum
                    // converter then falls back to ToString.
                    _isLocalized = true;
                    if (resourceManger != null)
                    {
                        DescriptionValue = resourceManger.GetString(DescriptionValue, resourceCulture);
                    }
                }
                return DescriptionValue;
            }
        }
    }
}
