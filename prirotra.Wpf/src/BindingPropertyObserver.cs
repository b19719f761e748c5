/*
 * Watches one value on another object by binding it one-way to the Value dependency property.
 * WPF's property-changed callback is turned into a subscribable event that carries the old and new
 * values. The constructor that takes a source and path sets up the binding. Subscribe adds a
 * handler and can call it at once with the current value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Windows;
using System.Windows.Data;

using prirotra.DotNet;
namespace prirotra.Wpf
{
    [Obsolete]
    public class BindingPropertyObserver<PropertyT> : DependencyObject
    {
        protected event ValueChangedEventHandler<PropertyT>? _ValueChanged;

        /// <summary>
        /// Creates no binding, so Value changes only when it is set directly.
        /// </summary>
        public BindingPropertyObserver() { }
        public BindingPropertyObserver(object source, string pathToTheProperty)
        {
            var binding = new Binding(pathToTheProperty);
            binding.Source = source;
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        public PropertyT Value
        {
            get { return (PropertyT)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(PropertyT),
                typeof(BindingPropertyObserver<PropertyT>),
                new PropertyMetadata(default(PropertyT), OnValueChanged));

        /// <summary>
        /// Called by the dependency property system whenever Value changes, including changes
        /// pushed in through the binding. It forwards both values to every subscriber.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BindingPropertyObserver<PropertyT>)?._ValueChanged?.Invoke((PropertyT)e.OldValue, (PropertyT)e.NewValue);
        }

        public void Subscribe(ValueChangedEventHandler<PropertyT> changedDlgt, bool invokeInitial = true)
        {
            _ValueChanged += changedDlgt;
            if (invokeInitial)
            {
                // The initial call reports a change from default(PropertyT) to the current value.
                changedDlgt.Invoke(default(PropertyT), Value);
            }
        }

        public void Unsubscribe(ValueChangedEventHandler<PropertyT> changedDlgt)
        {
            _ValueChanged -= changedDlgt;
        }
    }

}
