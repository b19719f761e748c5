/*
 * Four lifecycle states of an operation: start, running, end, error.
 */
namespace prirotra.DotNet
{
    public enum OperationState
    {
        START, RUNNING, END, ERROR
    }
}
