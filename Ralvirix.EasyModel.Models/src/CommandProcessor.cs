using System.Collections.Generic;
using prirotra.DotNet;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// Runs commands and keeps them for undo and redo; a new command drops what could be redone.
  /// </summary>
  public class CommandProcessor {
    private readonly Stack<IUndoableCommand> _Done = new();
    private readonly Stack<IUndoableCommand> _Undone = new();

    public bool CanUndo => _Done.Count > 0;
    public bool CanRedo => _Undone.Count > 0;

    public void Do(IUndoableCommand command) {
      command.Do();
      _Done.Push(command);
      _Undone.Clear();
    }

    public void Undo() {
      var command = _Done.Pop();
      command.UnDo();
      _Undone.Push(command);
    }

    public void Redo() {
      var command = _Undone.Pop();
      command.Do();
      _Done.Push(command);
    }
  }
}
