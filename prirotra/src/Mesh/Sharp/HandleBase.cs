/*
 * Owns a native object pointer and frees it once, from Dispose or from the finalizer, while
 * keeping the GC's memory pressure equal to the object's native size. Subclasses supply the delete
 * function and the size query. Instance calls run native code under a trace scope, turn a failed
 * Result into an exception, and then refresh the pressure. The array overloads pin managed arrays
 * and wrap them as unmanaged views before calling. _MemoryPressure is the shared state, so each
 * update adds or removes only the difference.
 */
using System;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    /// <summary>
    /// Owns one native object of at2meshdll: deletes it once, on Dispose or finalization, and
    /// reports its native size to the GC as memory pressure.
    /// </summary>
    public abstract class HandleBase : IDisposable
    {
        public unsafe delegate Result GetLongFunc(IntPtr handle, long* value);

        /// <summary>
        /// Amount currently registered with the GC; Dispose removes exactly this much.
        /// </summary>
        private long _MemoryPressure;

        protected HandleBase(IntPtr value)
        {
            Value = value;
            // A zero pointer skips the size query, so nothing is added.
            UpdateMemoryPressure();
        }

        /// <summary>
        /// Passes false because the finalizer runs without a Dispose call.
        /// </summary>
        ~HandleBase() => Dispose(false);

        /// <summary>The native object; zero once deleted.</summary>
        public IntPtr Value { get; private set; }

        /// <summary>False once the native object has been deleted.</summary>
        public bool OwnsValue => Value != IntPtr.Zero;

        protected abstract Func<IntPtr, Result> UnmanagedDeleteAction { get; }

        protected abstract GetLongFunc UnmanagedRequiredMemoryAction { get; }

        public static unsafe implicit operator void*(HandleBase handle) => handle.Value.ToPointer();

        /// <summary>Adds or removes GC memory pressure so that it matches the native size now.</summary>
        public unsafe void UpdateMemoryPressure()
        {
            long required = 0;
            // A deleted handle reports 0, so the next update removes all registered pressure.
            if (Value != IntPtr.Zero)
                UnmanagedRequiredMemoryAction(Value, &required).ThrowIfError();
            // Example: with 1000 registered, a report of 1500 adds 500, and a report of 400
            // removes 600.
            if (required > _MemoryPressure)
                GC.AddMemoryPressure(required - _MemoryPressure);
            else if (required < _MemoryPressure)
                GC.RemoveMemoryPressure(_MemoryPressure - required);
            _MemoryPressure = required;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose or a later finalizer finds Value zero and does nothing.
            if (Value == IntPtr.Zero)
                return;
            try
            {
                UnmanagedDeleteAction(Value).ThrowIfError();
            }
            catch (Exception e)
            {
                // A failed delete is only traced, so the handle and pressure are still cleared
                // below.
                e.TraceErrorException();
            }
            Value = IntPtr.Zero;
            if (_MemoryPressure > 0)
                GC.RemoveMemoryPressure(_MemoryPressure);
            _MemoryPressure = 0;
        }

        /// <summary>Calls the native function on this object and updates the memory pressure.</summary>
        protected void CommonCall(Func<Result> call, string name)
        {
            StaticCommonCall(call, name);
            UpdateMemoryPressure();
        }

        /// <summary>
        /// Static, so it cannot update any handle's memory pressure.
        /// </summary>
        protected static void StaticCommonCall(Func<Result> call, string name)
        {
            using (new ScopeTracer(name))
                call().ThrowIfError();
        }

        public unsafe delegate Result ReadFunc<T>(IntPtr handle, T* value) where T : unmanaged;
        public unsafe delegate Result CreateFunc(IntPtr handle, void** value);

        /// <returns>The array the native function hands out.</returns>
        protected UnmanagedArray_double Call(ReadFunc<UnmanagedArray_double> call, string name) => Read(call, name);

        /// <returns>The native object the function creates.</returns>
        protected IntPtr Call(ReadFunc<IntPtr> call, string name) => Read(call, name);

        /// <returns>The native object the function creates.</returns>
        protected unsafe void* Call(CreateFunc call, string name) => Read<IntPtr>((handle, value) => call(handle, (void**)value), name).ToPointer();

        /// <summary>
        /// The native function fills the stack local through its address; ThrowIfError leaves
        /// before an unfilled value can be returned.
        /// </summary>
        private unsafe T Read<T>(ReadFunc<T> call, string name) where T : unmanaged
        {
            T value;
            using (new ScopeTracer(name))
                call(Value, &value).ThrowIfError();
            UpdateMemoryPressure();
            return value;
        }

        protected unsafe void Call(Func<IntPtr, UnmanagedArray_int, Result> call, string name, int[] values, int itemDimension)
        {
            // The unmanaged view wraps the pinned address, so the whole call must finish inside
            // the fixed statement.
            fixed (int* pinned = values)
                Call(call, name, values.ToUnmanaged(pinned, itemDimension));
        }

        protected unsafe void Call(Func<IntPtr, UnmanagedArray_double, Result> call, string name, double[] values, int itemDimension)
        {
            fixed (double* pinned = values)
                Call(call, name, values.ToUnmanaged(pinned, itemDimension));
        }

        protected void Call(Func<IntPtr, UnmanagedArray_int, Result> call, string name, UnmanagedArray_int values)
            => CommonCall(() => call(Value, values), name);

        protected void Call(Func<IntPtr, UnmanagedArray_double, Result> call, string name, UnmanagedArray_double values)
            => CommonCall(() => call(Value, values), name);
    }
}
