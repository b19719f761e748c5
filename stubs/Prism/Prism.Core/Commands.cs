/*
 * Stand-in for Prism's DelegateCommand (Prism.Commands), written from its callers in this repo.
 * Real work: Execute/CanExecute call the given delegates; RaiseCanExecuteChanged raises
 * CanExecuteChanged on the context the command was made on (at once when already there).
 */
using System;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands {
  public abstract class DelegateCommandBase : ICommand {
    private readonly SynchronizationContext _context = SynchronizationContext.Current;

    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged() {
      if (_context != null && _context != SynchronizationContext.Current)
        _context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
      else
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    protected abstract void Execute(object parameter);
    protected abstract bool CanExecute(object parameter);

    void ICommand.Execute(object parameter) => Execute(parameter);
    bool ICommand.CanExecute(object parameter) => CanExecute(parameter);
  }

  public class DelegateCommand : DelegateCommandBase {
    private readonly Action _execute;
    private readonly Func<bool> _canExecute;

    public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) {
      _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
      _canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    public void Execute() => _execute();
    public bool CanExecute() => _canExecute();

    protected override void Execute(object parameter) => Execute();
    protected override bool CanExecute(object parameter) => CanExecute();
  }

  public class DelegateCommand<T> : DelegateCommandBase {
    private readonly Action<T> _execute;
    private readonly Func<T, bool> _canExecute;

    public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

    /// <summary>
    /// Real Prism's constructor throws InvalidCastException when T is a value type other than
    /// Nullable&lt;&gt;; this stub accepts any T.
    /// </summary>
    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod) {
      _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
      _canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    public void Execute(T parameter) => _execute(parameter);
    public bool CanExecute(T parameter) => _canExecute(parameter);

    // A null parameter arrives as default(T); a value of another type is converted (e.g. "1" for int?).
    private static T Convert(object p) {
      if (p == null)
        return default;
      if (p is T v)
        return v;
      var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
      return (T)System.Convert.ChangeType(p, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Real Prism casts the parameter with (T)parameter here, so a value of another type throws
    /// InvalidCastException; this stub converts it instead.
    /// </summary>
    protected override void Execute(object parameter) => Execute(Convert(parameter));
    protected override bool CanExecute(object parameter) => CanExecute(Convert(parameter));
  }
}
