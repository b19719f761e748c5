/*
 * Keeps a two-way map between string addresses and objects, so an object can be stored as its
 * address and found again from it. Establish and Disband add and remove a pair in both maps.
 * ResolveData and ResolveAddress look up either direction and give default or null when nothing
 * matches. Exceptions in Establish and Disband are traced, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;

namespace prirotra.DotNet
{
    [Obsolete("I recommend to use an ID system per collection, so they don't have to be globally unique")]
    public class PersistentPageTable
    {
        /// <summary>
        /// Kept in step with _DataToAddress, so every address here has its object as a key there.
        /// </summary>
        protected IDictionary<string, object> _AddressToData = new Dictionary<string, object>();

        /// <summary>
        /// Keys compare with the default Equals and GetHashCode, so two equal objects count as the
        /// same data.
        /// </summary>
        protected IDictionary<object, string> _DataToAddress = new Dictionary<object, string>();

        /// <summary>The program's one table, the same as SingletonBase&lt;PersistentPageTable&gt;.Instance.</summary>
        public static PersistentPageTable Instance => SingletonBase<PersistentPageTable>.Instance;


        public void Establish<T>(string pAddress, T pData)
        {
            try
            {
                // The checks come before both writes, so a check that throws leaves both maps
                // unchanged. A null address or null data makes the dictionary throw, and the catch
                // traces it.
                Preconditions.Require(!_AddressToData.ContainsKey(pAddress), $@"address ""{pAddress}"" not allocated");
                Preconditions.Require(!_DataToAddress.ContainsKey(pData), $@"data not addressed");
                _AddressToData[pAddress] = pData;
                _DataToAddress[pData] = pAddress;
            }
            catch (Exception ex)
            {
                ex.TraceErrorException();
            }
        }

        public void Disband<T>(string pAddress, T pData)
        {
            try
            {
                // Each side is removed on its own, so a mismatched pair removes whatever it finds
                // and warns about the rest.
                if (!_AddressToData.Remove(pAddress))
                    Trace.TraceWarning($@"{nameof(PersistentPageTable)}: adress {pAddress} not disbanded");

                if (!_DataToAddress.Remove(pData))
                    Trace.TraceWarning($@"{nameof(PersistentPageTable)}: data {pData} not disbanded");
            }
            catch (Exception ex)
            {
                ex.TraceErrorException();
            }
        }

        public T ResolveData<T>(string pAddress)
        {
            // A null, empty or unknown address, or data of another type, returns default(T), such
            // as null for classes and 0 for int.
            if (!string.IsNullOrEmpty(pAddress) && _AddressToData.TryGetValue(pAddress, out var o))
                if (o is T t)
                    return t;

            return default(T);
        }

        public string ResolveAddress<T>(T pData)
        {
            // Checking for null first avoids the dictionary's exception on a null key.
            if (pData == null)
                return null;

            if (_DataToAddress.TryGetValue(pData, out var s))
                return s;

            return null;
        }
    }
}
