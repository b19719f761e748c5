/*
 * Obsolete singleton wrapper for PersistentPageTable built on SingletonBase; adds no members.
 */
using System;

namespace prirotra.DotNet
{
    [Obsolete("discouraged approach")]
    public class PersistentPageTableSingleton : SingletonBase<PersistentPageTable>
    {
        public PersistentPageTableSingleton()
        {

        }
    }
}
