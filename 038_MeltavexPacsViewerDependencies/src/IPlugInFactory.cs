/*
 * Describes plug-in factories by id, name, description and image; the generic form hides
 * CreateInstance with one returning the plug-in type.
 */
using System;
using System.Drawing;

namespace Meltavex.Pacs.ViewerDependencies
{
    public interface IPlugInFactory
    {
        Guid UID { get; }

        string Name { get; }

        string Description { get; }

        Image Image { get; }

        object CreateInstance();
    }

    public interface IPlugInFactory<PLUGIN_TYPE> : IPlugInFactory
    {
        new PLUGIN_TYPE CreateInstance();
    }
}
