using System;
using System.ComponentModel;
using Meltavex.Instrumentation;
using System.Xml.Serialization;

namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Component that exposes a model object of type T and drops its reference to it on dispose.
    /// </summary>
    public class PacsComponentViewModel<T> : PacsComponent
    {
        T _model;

        /// <summary>
        /// Gets the model object under manipulation by this view model.
        /// </summary>
        /// <value>The model.</value>
        public virtual T Model
        {
            get { return _model; }

            protected set
            {
                // Compares references after boxing, so for value types a new box always differs
                // and the field is always set.
                if ((object)value != (object)_model)
                {
                    _model = value;
                }
            }
        }

        #region IComponent Members

        private string _name = String.Empty;

        /// <summary>
        /// Gets the name of this object.
        /// </summary>
        /// <value>The name of the object typically used for naming disposable object when saving off a model.</value>
        public virtual string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Culture-sensitive compare with no case folding; a change in case alone notifies.
                if (0 != String.Compare(value, _name, StringComparison.InvariantCulture))
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        #endregion

        #region Constructors (2)

        // Default constructor must be present for serialization.
        public PacsComponentViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PacsComponentViewModel{T}"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        protected PacsComponentViewModel(T model)
        {
            // Only this constructor forbids a null model; the parameterless one leaves Model at
            // default.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            Model = model;
        }

        #endregion

        #region Methods (1)

        // Protected Methods (1) 

        /// <summary>
        /// Disposes of resources used by derived classes.
        /// </summary>
        /// <param name="disposing">Indicating whether or not this was called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model = default(T);
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
