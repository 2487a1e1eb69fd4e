namespace Meltavex.Common.ComponentModel
{
	using System;

	/// <summary>
	/// Event arguments that carry a single value of any type, fixed when the arguments are created.
	/// </summary>
	public sealed class GenericValueEventArgs<T> : EventArgs
	{
		private T _value;

		public GenericValueEventArgs(T value)
		{
			this.Value = value;
		}

		/// <summary>
		/// The value that is related to the event.
		/// </summary>
		public T Value
		{
			get
			{
				return _value;
			}

			private set
			{
				_value = value;
			}
		}
	}
}
