/*
 * Command contract with paired Do and UnDo operations for reversible actions.
 */
namespace prirotra.DotNet
{
    public interface IUndoableCommand
    {
        void Do();

        void UnDo();
    }
}
