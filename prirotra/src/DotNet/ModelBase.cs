using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace prirotra.DotNet
{
	/// <summary>
	/// Base of the observable models: raises PropertyChanged when SetProperty changes a value.
	/// </summary>
	[DataContract]
	public abstract class ModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <returns>True when the value changed and the change was raised.</returns>
		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value))
				return false;
			storage = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		protected bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
			=> SetProperty(ref storage, value, (from, to) => onChanged?.Invoke(), propertyName);

		/// <param name="onChanged">Called with the old and the new value before the change is raised.</param>
		protected bool SetProperty<T>(ref T storage, T value, Action<T, T> onChanged, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value))
				return false;
			T from = storage;
			storage = value;
			onChanged?.Invoke(from, value);
			RaisePropertyChanged(propertyName);
			return true;
		}

		public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
			=> OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
			=> PropertyChanged?.Invoke(this, args);

		/// <summary>The subscription of the extension of the same name, for derived classes' own calls.</summary>
		/// <param name="invokeInitial">Whether the handler is called at once, as if all properties had changed.</param>
		public void Subscribe(PropertyChangedEventHandler handler, bool invokeInitial)
			=> NotifyPropertyChangedExtensions.Subscribe(this, handler, invokeInitial);
	}

	/// <summary>
	/// A model whose properties carry validation errors (IDataErrorInfo). Rules registered per
	/// property run on ValidateOnce, and again on every change while validation is started.
	/// </summary>
	[DataContract]
	public abstract class ModelValidatableBase : ModelBase, IDataErrorInfo
	{
		private Dictionary<string, Func<string>> _Rules;
		private Dictionary<string, string> _Errors;
		private bool _IsValidating;

		private Dictionary<string, Func<string>> Rules => _Rules ??= new();
		private Dictionary<string, string> Errors => _Errors ??= new();

		/// <summary>All errors, one per line; null when there is none.</summary>
		public string Error
		{
			get
			{
				var errors = string.Join("\n", Errors.Values.Where(t => !string.IsNullOrEmpty(t)));
				return errors.Length == 0 ? null : errors;
			}
		}

		public string this[string propertyName] => propertyName != null && Errors.TryGetValue(propertyName, out var error) ? error : null;

		protected void RegisterValidatableProperty(string propertyName, Func<string> rule) => Rules[propertyName] = rule;

		/// <summary>The child's errors become the error of the property that holds it.</summary>
		protected void RegisterValidatableChild(string propertyName, ModelValidatableBase child)
		{
			Rules[propertyName] = () => { child.ValidateOnce(); return child.Error; };
			child.PropertyChanged += (s, e) => { if (_IsValidating && !IsErrorProperty(e)) ValidateOnce(); };
		}

		/// <returns>Null when valid, else a short error mark.</returns>
		protected string BooleanValidation(bool isValid) => isValid ? null : "*";

		protected void SetPropertyError(string propertyName, string error) => Errors[propertyName] = error;

		public void ValidateOnce()
		{
			foreach (var rule in Rules)
				Errors[rule.Key] = rule.Value();
			OnValidateOnce();
			RaisePropertyChanged(nameof(Error));
			RaisePropertyChanged("Item[]");
		}

		protected virtual void OnValidateOnce() { }

		public void StartValidation()
		{
			_IsValidating = true;
			OnStartValidation();
			ValidateOnce();
		}

		protected virtual void OnStartValidation() { }

		public void StopValidation()
		{
			OnStopValidation();
			_IsValidating = false;
		}

		protected virtual void OnStopValidation() { }

		public void ClearValidationResults()
		{
			Errors.Clear();
			OnClearValidationResults();
			RaisePropertyChanged(nameof(Error));
			RaisePropertyChanged("Item[]");
		}

		protected virtual void OnClearValidationResults() { }

		protected override void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			base.OnPropertyChanged(args);
			if (_IsValidating && !IsErrorProperty(args))
				ValidateOnce();
		}

		private static bool IsErrorProperty(PropertyChangedEventArgs e) => e.PropertyName == nameof(Error) || e.PropertyName == "Item[]";
	}
}
