/*
 * Serializes a reference to an object as its address in the shared PersistentPageTable, and
 * resolves the address again on every read of Data.
 */
using System.Runtime.Serialization;

namespace prirotra.DotNet
{
    [DataContract]
    public class PersistentReference<T>
    {
        [DataMember(Name = "address")]
        protected string _Address;

        public T Data
        {
            get => SingletonBase<PersistentPageTable>.Instance.ResolveData<T>(_Address);
            // Assigning data that has no address stores null.
            set => _Address = SingletonBase<PersistentPageTable>.Instance.ResolveAddress(value);
        }
    }
}
