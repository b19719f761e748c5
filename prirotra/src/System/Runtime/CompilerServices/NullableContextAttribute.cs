/*
 * Internal attribute that stores one nullability flag byte. It can be applied once to classes,
 * delegates, interfaces, methods or structs, and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage( AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct , AllowMultiple = false , Inherited = false )]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute( byte flag )
        {
            Flag = flag;
        }
    }
}
