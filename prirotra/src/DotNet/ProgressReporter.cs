/*
 * Reports the progress of a multi-step job as ProgressUpdate values to an IProgress callback. A
 * ProgressReporter keeps the current update, sends Start on construction and End on Dispose, and
 * advances through StepDone. It also hands out Substep reporters that map a child's fraction into
 * the parent's current step. ProgressUnsynchronized runs the callback directly on whichever thread
 * reports.
 */
using System;

namespace prirotra.DotNet
{
    /// <summary>
    /// Unlike Progress&lt;T&gt;, no synchronization context is captured, so the action runs on the
    /// calling thread.
    /// </summary>
    public class ProgressUnsynchronized<T> : IProgress<T>
    {
        readonly Action<T> _Action;

        public ProgressUnsynchronized(Action<T> action)
        {
            _Action = action;
        }

        public void Report(T value)
        {
            _Action(value);
        }
    }

    public class ProgressReporter : IDisposable
    {
        public float Steps { get; set; } = 1;

        public ProgressUpdate Current = ProgressUpdate.Start;

        protected IProgress<ProgressUpdate> _Callback;

        /// <summary>
        /// Sum of the weights passed to StepDone; Substep reads it but never changes it.
        /// </summary>
        protected float _StepsDone = 0;

        public ProgressReporter(IProgress<ProgressUpdate> callback, float steps = 1)
        {
            _Callback = callback;
            Steps = steps;
            // Sends the Start update at once, so the callback sees the job begin before any step.
            Report();
        }

        public virtual void Report()
        {
            _Callback?.Report(Current);
        }

        /// <summary>
        /// A substep does not advance the step count, so call StepDone with the same weight when it
        /// finishes. E.g. with Steps 4 and one step done, a child reporting 0.5 at weight 1 gives
        /// (1 + 0.5) / 4 = 0.375.
        /// </summary>
        public IProgress<ProgressUpdate> Substep(bool takeMetaData = true, float weight = 1f)
        {
            return new ProgressUnsynchronized<ProgressUpdate>(t =>
            {
                if (takeMetaData)
                {
                    Current.StateDescription = t.StateDescription;
                    Current.Tag = t.Tag;
                }
                Current.State = OperationState.RUNNING;
                Current.FractionDone = (_StepsDone + t.FractionDone * weight) / Steps;
                Report();
            });
        }

        public virtual void StepDone(float weight = 1f)
        {
            _StepsDone += weight;
            Current.State = OperationState.RUNNING;
            Current.FractionDone = _StepsDone / Steps;
            Report();
        }

        public void Dispose()
        {
            // Replaces Current entirely, so the fraction becomes 1 and the description and tag are
            // cleared.
            Current = ProgressUpdate.End;
            Report();
        }
    }

    public struct ProgressUpdate
    {
        public readonly static ProgressUpdate Start = new ProgressUpdate(OperationState.START);
        public readonly static ProgressUpdate End = new ProgressUpdate(OperationState.END);

        /// <summary>
        /// Only END starts at fraction 1; the description starts empty here, whereas
        /// default(ProgressUpdate) leaves it null.
        /// </summary>
        public ProgressUpdate(OperationState state = OperationState.RUNNING)
        {
            State = state;
            if (state == OperationState.END)
                FractionDone = 1;
            else
                FractionDone = 0;
            StateDescription = "";
            Tag = null;
        }

        public float FractionDone;
        public OperationState State;
        public string StateDescription;
        public object Tag;

        public float FractionDoneProperty { get => FractionDone; }
        public OperationState StateProperty { get => State; }
        public string StateDescriptionProperty { get => StateDescription; }
        public object TagProperty { get => Tag; }
    }
}
