/*
 * Delegate that computes a value of type T, given a cancellation token.
 */
using System.Threading;

namespace prirotra.DotNet
{
    public delegate T ValueOperation<T>( CancellationToken cancellation );
}
