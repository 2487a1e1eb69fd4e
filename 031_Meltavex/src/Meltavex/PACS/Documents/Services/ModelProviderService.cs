/*
 * Shares disposable models through reference-counted tokens. ModelProviderService keeps one
 * ReferenceCountedModel per key under a lock. RegisterModel stores a model for a new key, and
 * GetModel hands out a ModelToken whose constructor retains the count. Disposing or finalizing a
 * token releases it, and the release that reaches zero unregisters the key and disposes the model.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents.Interfaces;

internal sealed class ModelToken<T> : Model, IModelToken<T>
    where T : IDisposable
{
    #region Fields

    private IModelRegistry<T> _service;
    private ModelProviderKey _key;
    private ReferenceCountedModel<T> _modelContainer;

    #endregion
    #region Properties

    /// <summary>
    /// The shared model; default once this token has been disposed.
    /// </summary>
    public T Model
    {
        get
        {
            ReferenceCountedModel<T> model = _modelContainer;
            return model != null ? model.Model : default(T);
        }
    }

    #endregion
    #region Methods

    ~ModelToken()
    {
        Dispose(false);
    }


    /// <summary>
    /// Worked count: two tokens for one key raise the count from 0 to 2. Disposing the first
    /// releases it to 1 and does nothing more. Disposing the second releases it to 0, so the key is
    /// removed and the returned model disposed. Exceptions in this step are swallowed.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
        try
        {
            ReferenceCountedModel<T> model = _modelContainer;
            if (model != null && model.Release() == 0)
            {
                _service.UnregisterModel(_key)
                        .Dispose();
            }
        }
        catch (Exception)
        {
        }
        // Clearing the container makes a repeated Dispose skip the release, so one token never
        // lowers the count twice.
        if (disposing)
        {
            _service = null;
            _modelContainer = null;
            _key = null;
        }
        base.Dispose(disposing);
    }

    #endregion
    #region Initialization

    /// <summary>
    /// All three arguments are required. The final Retain is the one count this token owns, and it
    /// gives that count back in Dispose.
    /// </summary>
    public ModelToken(IModelRegistry<T> providerService, ModelProviderKey key, ReferenceCountedModel<T> reference)
    {
        if (providerService == null)
        {
            throw new ArgumentNullException("providerService");
        }

        if (reference == null)
        {
            throw new ArgumentNullException("reference");
        }

        if (key == null)
        {
            throw new ArgumentNullException("key");
        }

        _service = providerService;
        _modelContainer = reference;
        _key = key;

        _modelContainer.Retain();
    }

    #endregion
}

namespace Meltavex.Pacs.Documents.Services
{
    public class ModelProviderService<T> : PacsComponent, IModelRegistry<T>
        where T : IDisposable
    {
        #region Fields

        /// <summary>
        /// _modelKeys mirrors this dictionary's keys as an observable list. Register and unregister
        /// change both collections together under _syncRoot.
        /// </summary>
        private Dictionary<ModelProviderKey, ReferenceCountedModel<T>> _models;
        private ThreadSafeObservableCollection<ModelProviderKey> _modelKeys;
        private Object _syncRoot;

        #endregion
        #region Properties

        public IObservableEnumerable<ModelProviderKey> ModelKeys
        {
            get { return Keys; }
        }


        private Dictionary<ModelProviderKey, ReferenceCountedModel<T>> Models
        {
            get
            {
                if (_models == null)
                {
                    _models = new Dictionary<ModelProviderKey, ReferenceCountedModel<T>>();
                }

                return _models;
            }
        }


        private ThreadSafeObservableCollection<ModelProviderKey> Keys
        {
            get
            {
                if (_modelKeys == null)
                {
                    _modelKeys = new ThreadSafeObservableCollection<ModelProviderKey>();
                }

                return _modelKeys;
            }
        }

        #endregion
        #region Initialization

        public ModelProviderService()
        {
            _syncRoot = new Object();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Registering an existing key keeps the stored model and ignores the new one, which is
        /// neither stored nor disposed. Either way, the caller receives a new token on the stored
        /// model.
        /// </summary>
        public IModelToken<T> RegisterModel(ModelProviderKey key, T model)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            lock (_syncRoot)
            {
                if (!Models.ContainsKey(key))
                {
                    ReferenceCountedModel<T> container = new ReferenceCountedModel<T>(model);

                    Models.Add(key, container);
                    Keys.Add(key);
                }
            }

            return GetModel(key);
        }


        /// <summary>
        /// Removes the key from both collections and returns its model without disposing it, or
        /// default(T) when the key is absent. A null key makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public T UnregisterModel(ModelProviderKey key)
        {
            T model = default(T);

            lock (_syncRoot)
            {
                if (Models.ContainsKey(key))
                {
                    ReferenceCountedModel<T> container = Models[key];

                    Models.Remove(key);
                    Keys.Remove(key);

                    model = container.Model;
                }
            }

            return model;
        }


        /// <summary>
        /// Returns null for an unknown key. Each successful call creates a new token and so adds
        /// one to the count.
        /// </summary>
        public IModelToken<T> GetModel(ModelProviderKey key)
        {
            IModelToken<T> token = null;

            lock (_syncRoot)
            {
                if (Models.ContainsKey(key))
                {
                    token = new ModelToken<T>(this, key, Models[key]);
                }
            }

            return token;
        }

        /// <summary>
        /// Disposes each stored model and empties both collections without changing any counts.
        /// </summary>
        public void OnAllStudiesClosed()
        {
            if (_models != null)
            {
                foreach (var container in _models.Values)
                {
                    if (container.Model != null)
                    {
                        container.Model.Dispose();
                    }
                }
                _models.Clear();
            }
            if (_modelKeys != null)
            {
                _modelKeys.Clear();
            }
        }

        #endregion
        #region Methods

        protected override void RegisterServices()
        {
            base.RegisterServiceInterface(typeof(IModelRegistry<T>));
        }

        #endregion
    }
}
