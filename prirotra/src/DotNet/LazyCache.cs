using System;
using System.ComponentModel;
using System.Threading;

namespace prirotra.DotNet
{
	/// <summary>
	/// A value computed on first read and kept until Invalidate. Invalidate raises a change of
	/// Value, so subscribers can rebuild what depends on it.
	/// </summary>
	public class LazyCache<T> : ModelBase, ICache
	{
		private readonly Func<ValueOperation<T>> _CreateOperation;
		private readonly object _Lock = new();
		private T _Value;
		private bool _IsValid;
		private CancellationTokenSource _Cancellation = new();

		public LazyCache(ValueOperation<T> operation) : this(() => operation) { }

		/// <param name="createOperation">Called on each computation, on the reading thread, so it can capture the current state.</param>
		public LazyCache(Func<ValueOperation<T>> createOperation)
		{
			_CreateOperation = createOperation;
		}

		public T Value
		{
			get
			{
				lock (_Lock)
				{
					if (!_IsValid)
					{
						_Value = _CreateOperation()(_Cancellation.Token);
						_IsValid = true;
					}
					return _Value;
				}
			}
		}

		public void Invalidate()
		{
			_Cancellation.Cancel();
			lock (_Lock)
			{
				_Cancellation = new();
				_IsValid = false;
				_Value = default;
			}
			RaisePropertyChanged(nameof(Value));
		}

		/// <summary>
		/// The handler hears of each Invalidate; unlike a model's subscription it is not called at
		/// once, since that would compute nothing but an early rebuild.
		/// </summary>
		/// <param name="deep">Changes inside the value as well: the cached meshes and geometries report none, so each comes as a new value through Invalidate.</param>
		public new void Subscribe(PropertyChangedEventHandler handler, bool deep = false) => PropertyChanged += handler;
	}
}
