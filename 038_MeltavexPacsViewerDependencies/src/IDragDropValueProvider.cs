using System;

namespace Meltavex.Pacs.ViewerDependencies
{
    /// <summary>
    /// When imbuing objects with the IDragDropValueTransfer Interface, use this
    /// interface to satisfy GetValue<T>() and IsValueOfType(T) while providing the object
    /// itself to ValueHint.
    /// </summary>
    public interface IDragDropValueProvider
    {
        /// <summary>
        /// Provides the object itself as a hint, while GetValue and IsValueOfType give typed
        /// access.
        /// </summary>
        object ValueHint { get; }

        T GetValue<T>();

        bool IsValueOfType(Type t);
    }
}
