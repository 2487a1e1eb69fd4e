using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents.Interfaces;

/// <summary>
/// Registers, hands out and releases models by key.
/// </summary>
/// <typeparam name="T">Type of model that is being registered/managed.</typeparam>
internal interface IModelRegistry<T>
{
    /// <summary>
    /// Gets the keys of the registered models.
    /// </summary>
    IObservableEnumerable<ModelProviderKey> ModelKeys { get; }

    /// <summary>
    /// Registers the model.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="model">The model.</param>
    /// <returns>
    /// Model Token
    /// </returns>
    IModelToken<T> RegisterModel(ModelProviderKey key, T model);

    /// <summary>
    /// Unregisters the model.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    T UnregisterModel(ModelProviderKey key);

    /// <summary>
    /// Gets the model.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    IModelToken<T> GetModel(ModelProviderKey key);
}
