using System.Collections.Generic;
using System.ComponentModel;

namespace prirotra.DotNet
{
	/// <summary>
	/// Watches the value at a dotted property path below a source ("Order.Patient.Name"). Every
	/// object on the path that notifies is subscribed to (how, the subclass decides); on any change
	/// the path is read again, and ValueChanged is raised when the value differs.
	/// </summary>
	public abstract class DeepPropertyValueObserverBase<T>
	{
		private object _Source;
		private string[] _Path = new string[0];
		private readonly List<INotifyPropertyChanged> _Subscribed = new();

		public T Value { get; private set; }
		public event ValueChangedEventHandler<T> ValueChanged;

		protected DeepPropertyValueObserverBase() { }

		protected DeepPropertyValueObserverBase(object source, string path) => Observe(source, path);

		public void Observe(object source, string path)
		{
			_Source = source;
			_Path = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
			Update();
		}

		protected abstract void SubscribeAnyPropChanged(INotifyPropertyChanged item);
		protected abstract void UnsubscribeAnyPropChanged(INotifyPropertyChanged item);

		protected void AnyPropChanged(object sender, PropertyChangedEventArgs e) => Update();

		private void Update()
		{
			foreach (var item in _Subscribed)
				UnsubscribeAnyPropChanged(item);
			_Subscribed.Clear();
			var current = _Source;
			foreach (var name in _Path)
			{
				if (current == null)
					break;
				if (current is INotifyPropertyChanged item)
				{
					SubscribeAnyPropChanged(item);
					_Subscribed.Add(item);
				}
				current = current.GetType().GetProperty(name)?.GetValue(current);
			}
			var value = current is T t ? t : default;
			if (EqualityComparer<T>.Default.Equals(Value, value))
				return;
			var from = Value;
			Value = value;
			ValueChanged?.Invoke(from, value);
		}
	}
}
