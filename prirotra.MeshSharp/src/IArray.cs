/*
 * Contract for native arrays: element pointer, total element count, and disposal.
 */
using System;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    public unsafe interface IArray<T>: IDisposable where T:unmanaged
    {
        unsafe T *Data { get; }
        long Length { get; }
    }
}
