/*
 * Obsolete contract for a disposable unmanaged buffer: a raw element pointer plus a 64-bit length.
 */
using System;
using System.Runtime.CompilerServices;

namespace prirotra.Mesh.Sharp
{
    [Obsolete]
    public interface IArray<T>
        : IDisposable
        where T : unmanaged
    {
        unsafe T* Data { get; }

        long Length { get; }
    }
}
