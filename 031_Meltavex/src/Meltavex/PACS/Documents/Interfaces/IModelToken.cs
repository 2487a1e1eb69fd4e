namespace Meltavex.Pacs.Documents.Interfaces
{
    using System;

    /// <summary>
    /// Provides temporary use of a particular model. Dispose of this token when the model 
    /// is no longer in use by the local client.
    /// </summary>
    /// <typeparam name="T">The type of model.</typeparam>
    public interface IModelToken<out T> : IDisposable
    {
        /// <summary>
        /// Gets the model that is being referenced through this instance.
        /// </summary>
        T Model { get; }
    }
}
