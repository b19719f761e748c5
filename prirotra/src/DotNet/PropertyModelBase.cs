/*
 * Base for observable models that wrap a single value; the setter runs a subclass constraint hook
 * before storing. Only the value takes part in data contract serialization.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace prirotra.DotNet
{
    [DataContract]
    public abstract class PropertyModelBase<T> : ModelBase, IHasMainValue<T>
    {
        private string _Name;

        /// <summary>
        /// The serializer writes this field directly, so ApplyConstraints does not run on loaded
        /// values.
        /// </summary>
        [DataMember(Name = "value")]
        private T _Value;

        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        public T Value
        {
            get => _Value;
            set
            {
                // The value is constrained before SetProperty, so the stored and reported value is
                // the adjusted one.
                ApplyConstraints(ref value);
                SetProperty(ref _Value, value);
            }
        }

        protected abstract void ApplyConstraints(ref T to);

        public void SubscribeToValue(PropertyChangedEventHandler handler, bool invokeInitial = true)
        {
            Subscribe((s, e) =>
            {
                if (e.Is(nameof(Value)))
                    handler(s, e);
            }, invokeInitial);
        }
    }
}
