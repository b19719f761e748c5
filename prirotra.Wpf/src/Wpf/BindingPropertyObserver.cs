/*
 * Watches a property path on any source object. It binds that path one-way into a dependency
 * property and forwards each change of the property to subscribed handlers as an old and new value
 * pair. The parameterless constructor sets up no binding, so Value then changes only when set
 * directly.
 */
using prirotra.DotNet;
using System.Windows;
using System.Windows.Data;

namespace prirotra.Wpf
{
    [System.Obsolete]
    public class BindingPropertyObserver<PropertyT> : DependencyObject
    {
        public BindingPropertyObserver()
        {
        }

        public BindingPropertyObserver(object source, string pathToTheProperty)
        {
            var binding = new Binding(pathToTheProperty);
            binding.Source = source;
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(PropertyT), typeof(BindingPropertyObserver<PropertyT>), new PropertyMetadata(default(PropertyT), OnValueChanged));

        public PropertyT Value
        {
            get => (PropertyT)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Called by WPF whenever Value changes, whether through the binding or a direct set, and
        /// passes both values to every subscriber.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BindingPropertyObserver<PropertyT>)?._ValueChanged?.Invoke((PropertyT)e.OldValue, (PropertyT)e.NewValue);
        }

        protected event ValueChangedEventHandler<PropertyT> _ValueChanged;

        public void Subscribe(ValueChangedEventHandler<PropertyT> changedDlgt, bool invokeInitial = true)
        {
            _ValueChanged += changedDlgt;
            // Only the new handler gets this first call, with default as the old value and the
            // current Value as the new one.
            if (invokeInitial)
            {
                changedDlgt(default, Value);
            }
        }

        public void Unsubscribe(ValueChangedEventHandler<PropertyT> changedDlgt)
        {
            _ValueChanged -= changedDlgt;
        }
    }
}
