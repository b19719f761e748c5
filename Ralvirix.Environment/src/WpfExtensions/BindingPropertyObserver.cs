/*
 * Watches a property on any object through a one-way WPF binding and raises a typed event with the
 * old and new values whenever that property changes. The binding targets the observer's own Value
 * dependency property, and the change callback of that property turns each update into the
 * ValueChanged event.
 */
using System.Windows;
using System.Windows.Data;

namespace Ralvirix.Environment.WpfExtensions
{
    public class BindingPropertyObserver<PropertyT>: DependencyObject
    {
        public delegate void ValueChangedDlgt(PropertyT oldValue, PropertyT newValue);
        public event ValueChangedDlgt ValueChanged;

        /// <summary>
        /// The registered callback runs only when WPF sees that the value actually differs, so
        /// setting an equal value raises no event.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(PropertyT), typeof(BindingPropertyObserver<PropertyT>),
                new PropertyMetadata(default(PropertyT), new PropertyChangedCallback(OnValueChanged)));
                
        public PropertyT Value
        {
            get => (PropertyT)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public BindingPropertyObserver(object pSource, string pPathToTheProperty)
        {
            Binding binding = new Binding(pPathToTheProperty);
            binding.Source = pSource;
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }
        
        /// <summary>
        /// Static callback shared by all instances. It casts the sender back to the observer and
        /// does nothing when no handler is attached.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BindingPropertyObserver<PropertyT>)?.ValueChanged?.Invoke(
                (PropertyT)(e.OldValue),
                (PropertyT)(e.NewValue)
                );
        }
    }
}
