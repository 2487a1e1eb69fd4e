namespace Meltavex.Common.ComponentModel
{
	/// <summary>
	/// Base of view models: wraps one model object and gives it a display name.
	/// </summary>
	public abstract class ViewModel<T> : Model
	{
		private T _model;
		private string _name = string.Empty;

		protected ViewModel()
		{
		}

		protected ViewModel(T model)
		{
			this._model = model;
		}

		public virtual T Model
		{
			get
			{
				return this._model;
			}

			protected set
			{
				this._model = value;
				this.OnPropertyChanged("Model");
			}
		}

		public virtual string Name
		{
			get
			{
				return this._name;
			}

			set
			{
				if (string.Compare(this._name, value, false) != 0)
				{
					this._name = value;
					this.OnPropertyChanged("Name");
				}
			}
		}
	}
}
