/*
 * Rents an array from the shared ArrayPool and gives it back on Dispose.
 */
using System;
using System.Buffers;

namespace prirotra.DotNet
{
    public struct PooledArray<T> : IDisposable
    {
        /// <summary>
        /// The rented array can be longer than requested, so callers must track their own length.
        /// </summary>
        public T[] Value;

        public PooledArray(int minimumLength)
        {
            Value = ArrayPool<T>.Shared.Rent(minimumLength);
        }

        public void Dispose()
        {
            ArrayPool<T>.Shared.Return(Value);
        }
    }
}
