/*
 * Stand-in for Prism's parameter, navigation-contract and dialog-contract types, written from
 * their callers in this repo; none of them needs WPF. Real work: the parameter bags store, convert
 * and look up values. The rest are the contracts the region navigation and the dialog service of
 * Prism.Wpf call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prism.Common;

namespace Prism.Common {
  /// <summary>Ordered key/value bag shared by navigation and dialog parameters.</summary>
  public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>> {
    private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

    public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

    public bool ContainsKey(string key) => _entries.Exists(e => e.Key == key);

    /// <summary>The value under key as T; default(T) when the key is missing.</summary>
    public T GetValue<T>(string key) {
      TryGetValue(key, out T value);
      return value;
    }

    /// <summary>True when the key is present; a value of another type is converted where it can be.</summary>
    public bool TryGetValue<T>(string key, out T value) {
      value = default;
      var i = _entries.FindIndex(e => e.Key == key);
      if (i < 0)
        return false;
      var v = _entries[i].Value;
      if (v is T t)
        value = t;
      else if (v != null) {
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        value = (T)(type.IsEnum ? Enum.Parse(type, v.ToString()) : Convert.ChangeType(v, type, System.Globalization.CultureInfo.InvariantCulture));
      }
      return true;
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace Prism.Navigation {
  /// <summary>Views and view models that release resources when they leave a region.</summary>
  public interface IDestructible {
    void Destroy();
  }
}

namespace Prism.Regions {
  public class NavigationParameters : ParametersBase { }

  public class NavigationContext {
    public NavigationContext(Uri uri, NavigationParameters parameters) {
      Uri = uri;
      Parameters = parameters ?? new NavigationParameters();
    }

    public Uri Uri { get; }
    public NavigationParameters Parameters { get; }
  }

  public interface INavigationAware {
    void OnNavigatedTo(NavigationContext navigationContext);
    bool IsNavigationTarget(NavigationContext navigationContext);
    void OnNavigatedFrom(NavigationContext navigationContext);
  }

  public interface IConfirmNavigationRequest : INavigationAware {
    void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
  }

  /// <summary>Result: true navigated, false refused or failed (Error set when it failed).</summary>
  public class NavigationResult {
    public NavigationResult(NavigationContext context, bool? result) {
      Context = context;
      Result = result;
    }

    public NavigationResult(NavigationContext context, Exception error) : this(context, false) {
      Error = error;
    }

    public NavigationContext Context { get; }
    public bool? Result { get; }
    public Exception Error { get; }
  }
}

namespace Prism.Services.Dialogs {
  public enum ButtonResult { None, OK, Cancel, Ignore, Yes, No }

  public interface IDialogParameters {
    void Add(string key, object value);
    T GetValue<T>(string key);
    bool TryGetValue<T>(string key, out T value);
  }

  public class DialogParameters : ParametersBase, IDialogParameters { }

  public interface IDialogResult {
    ButtonResult Result { get; }
    IDialogParameters Parameters { get; }
  }

  public class DialogResult : IDialogResult {
    public DialogResult() { }
    public DialogResult(ButtonResult result) { Result = result; }

    public ButtonResult Result { get; private set; }
    public IDialogParameters Parameters { get; private set; } = new DialogParameters();
  }

  /// <summary>View model of a dialog: the service binds the window title to Title and closes on RequestClose.</summary>
  public interface IDialogAware {
    string Title { get; }
    event Action<IDialogResult> RequestClose;
    bool CanCloseDialog();
    void OnDialogClosed();
    void OnDialogOpened(IDialogParameters parameters);
  }

  public interface IDialogService {
    /// <summary>Opens the dialog registered under name, non-modal; callback gets the result when it closes.</summary>
    void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    /// <summary>Opens the dialog registered under name, modal; returns after callback has run.</summary>
    void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
  }
}
