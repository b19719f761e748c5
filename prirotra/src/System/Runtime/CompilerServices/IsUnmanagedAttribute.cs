/*
 * Empty internal marker attribute declared in the System.Runtime.CompilerServices namespace.
 */
using System;

namespace System.Runtime.CompilerServices
{
    internal sealed class IsUnmanagedAttribute : Attribute
    {
    }
}
