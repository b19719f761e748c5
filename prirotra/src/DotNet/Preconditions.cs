/*
 * Guard helpers that throw PreconditionException with the caller's text when a condition is false
 * or an object is null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace prirotra.DotNet
{
    public class PreconditionException : Exception
    {
        public PreconditionException(string message) : base(message) { }
    }

    public static class Preconditions
    {
        /// <summary>
        /// DoesNotReturnIf lets nullable analysis treat the condition as true after the call, e.g.
        /// Require(n &gt; 0, "n &gt; 0") fails with "n &gt; 0 unfulfilled".
        /// </summary>
        public static void Require([DoesNotReturnIf(false)] bool condition, string conditionAsText)
        {
            if (!condition)
                throw new PreconditionException(string.Format("{0} unfulfilled", conditionAsText));
        }

        public static void Require([NotNull] object obj, string objAsText)
        {
            if (obj == null)
                throw new PreconditionException(string.Format("{0} is null", objAsText));
        }
    }
}
