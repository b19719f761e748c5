using System.Runtime.CompilerServices;

namespace prirotra.Mesh.Sharp
{
    /// <summary>
    /// Offers <see cref="Data"/> as a convenient raw array pointer for easy handling in c/gl and <see cref="DataLength"/> for easier bound checking.
    /// <para>Invariant: if not null, data is a <strong>VALID</strong> pointer to a chunk of memory <strong>offering at least <see cref="DataLength"/> elements</strong>.
    /// We <strong>purposefully</strong> can not guarantee that <see cref="Data"/> has NO MORE than <see cref="DataLength"/> elements, because that decision often
    /// needs to be made by the implementation itself and because the allocation of memory might not be known or <strong>even be beyond our control</strong>.</para>
    /// </summary>
    public interface IUnmanagedArray<T>
        where T : unmanaged
    {
        /// <summary>
        /// invariant: NEVER lt 1 Byte, i.e. there are no empty buffers - <see cref="Data"/> is null in that case
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Style" , "IDE1006:Benennungsstile" , Justification = "openGLs naming" )]
        unsafe T* Data { get; set; }

        /// <summary>
        /// number of elements available at <see cref="Data"/>
        /// </summary>
        long DataLength { get; }
    }
}
