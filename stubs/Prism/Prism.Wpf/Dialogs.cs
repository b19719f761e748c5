/*
 * Stand-in for Prism's dialog service (Prism.Services.Dialogs), written from its callers in this
 * repo. Real work: Show/ShowDialog open a window (the one registered with RegisterDialogWindow,
 * else a plain Window sized to its content) holding the view registered under the name, with its
 * IDialogAware view model as DataContext and the window title bound to Title; OnDialogOpened gets
 * the parameters, RequestClose closes the window unless CanCloseDialog refuses, and the caller's
 * callback gets the IDialogResult (an empty one when the view model closed with null).
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prism.Common;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Prism.Services.Dialogs {
  public class DialogService : IDialogService {
    internal const string WindowName = "Prism.DialogWindow";

    private readonly IContainerExtension _container;

    public DialogService(IContainerExtension containerExtension) { _container = containerExtension; }

    public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Open(name, parameters, callback, false);

    public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) => Open(name, parameters, callback, true);

    private void Open(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal) {
      var content = _container.Resolve(typeof(object), name) as FrameworkElement
        ?? throw new InvalidOperationException($"Dialog '{name}' is not a FrameworkElement.");
      MvvmHelpers.AutowireViewModel(content);
      var aware = content.DataContext as IDialogAware
        ?? throw new InvalidOperationException($"The view model of dialog '{name}' is no IDialogAware.");
      Window window = null;
      IDialogResult result = null;
      bool closeRequested = false, finished = false;
      void RequestClose(IDialogResult r) {
        result = r;
        if (window == null)
          closeRequested = true;
        else if (!finished)
          window.Close();
      }
      void Finish() {
        finished = true;
        aware.RequestClose -= RequestClose;
        aware.OnDialogClosed();
        if (window != null)
          window.Content = null;
        callback?.Invoke(result ?? new DialogResult());
      }
      aware.RequestClose += RequestClose;
      aware.OnDialogOpened(parameters ?? new DialogParameters());
      // The view model may ask to close while opening (e.g. missing parameters): then no window shows.
      if (closeRequested && aware.CanCloseDialog()) {
        Finish();
        return;
      }
      window = _container.IsRegistered(typeof(Window), WindowName)
        ? (Window)_container.Resolve(typeof(Window), WindowName)
        : new Window { SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false };
      var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current?.MainWindow;
      if (owner != null && owner != window && owner.IsVisible) {
        window.Owner = owner;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
      else
        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
      window.Content = content;
      window.DataContext = aware;
      window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));
      window.Closing += (s, e) => e.Cancel = !aware.CanCloseDialog();
      window.Closed += (s, e) => Finish();
      if (modal)
        window.ShowDialog();
      else
        window.Show();
    }
  }
}

namespace Prism.Ioc {
  public static class DialogWindowExtensions {
    /// <summary>Dialogs open in TWindow instead of a plain Window.</summary>
    public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry containerRegistry) where TWindow : Window =>
      containerRegistry.Register(typeof(Window), typeof(TWindow), DialogService.WindowName);
  }
}
