/*
 * Stand-in for Prism's container abstraction (Prism.Ioc) over a small container of its own, its
 * module contracts (Prism.Modularity) and the WPF-free half of the view-model locator
 * (Prism.Mvvm), written from the repo's callers. Real work: registrations (transient, singleton,
 * instance, named), constructor injection taking the constructor with the most resolvable
 * parameters, unregistered concrete classes built on demand, the module catalog, the view to view
 * model mapping by registration or by the .Views. -> .ViewModels. convention.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;

namespace Prism.Ioc {
  public interface IContainerProvider {
    object Resolve(Type type);
    object Resolve(Type type, string name);
  }

  public interface IContainerRegistry {
    IContainerRegistry RegisterInstance(Type type, object instance, string name = null);
    IContainerRegistry RegisterSingleton(Type from, Type to, string name = null);
    IContainerRegistry Register(Type from, Type to, string name = null);
    bool IsRegistered(Type type, string name = null);
  }

  public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

  /// <summary>The container: last registration of a type and name wins.</summary>
  public class ContainerExtension : IContainerExtension {
    private sealed class Registration {
      public Type To;
      public object Instance;
      public bool Singleton;
    }

    private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();
    private readonly HashSet<Type> _building = new HashSet<Type>();

    public ContainerExtension() {
      RegisterInstance(typeof(IContainerExtension), this);
      RegisterInstance(typeof(IContainerProvider), this);
      RegisterInstance(typeof(IContainerRegistry), this);
    }

    private IContainerRegistry Add(Type from, string name, Registration r) {
      lock (_registrations)
        _registrations[(from, name ?? "")] = r;
      return this;
    }

    public IContainerRegistry RegisterInstance(Type type, object instance, string name = null) => Add(type, name, new Registration { Instance = instance });
    public IContainerRegistry RegisterSingleton(Type from, Type to, string name = null) => Add(from, name, new Registration { To = to, Singleton = true });
    public IContainerRegistry Register(Type from, Type to, string name = null) => Add(from, name, new Registration { To = to });

    public bool IsRegistered(Type type, string name = null) {
      lock (_registrations)
        return _registrations.ContainsKey((type, name ?? ""));
    }

    public object Resolve(Type type) => Resolve(type, null);

    public object Resolve(Type type, string name) {
      lock (_registrations) {
        if (_registrations.TryGetValue((type, name ?? ""), out var r)) {
          if (r.Instance != null)
            return r.Instance;
          var made = Create(r.To);
          if (r.Singleton)
            r.Instance = made;
          return made;
        }
        if (name == null && CanCreate(type))
          return Create(type);
        throw new InvalidOperationException($"Nothing registered for {type}{(name == null ? "" : " named '" + name + "'")}.");
      }
    }

    private static bool CanCreate(Type t) =>
      t.IsClass && !t.IsAbstract && t != typeof(string) && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructors().Length > 0;

    private bool CanResolve(Type t) => _registrations.ContainsKey((t, "")) || CanCreate(t);

    private object Create(Type type) {
      if (!_building.Add(type))
        throw new InvalidOperationException($"Circular dependency while building {type}.");
      try {
        foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)) {
          var ps = ctor.GetParameters();
          if (ps.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
            return ctor.Invoke(ps.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray());
        }
        throw new InvalidOperationException($"No constructor of {type} has only resolvable parameters.");
      }
      finally {
        _building.Remove(type);
      }
    }
  }

  /// <summary>The application's container, for code that has no constructor to receive it (XAML attached properties).</summary>
  public static class ContainerLocator {
    public static IContainerExtension Current { get; private set; }
    public static IContainerProvider Container => Current;

    public static void SetContainerExtension(Func<IContainerExtension> factory) => Current = factory();
  }

  public static class ContainerExtensions {
    public static T Resolve<T>(this IContainerProvider c) => (T)c.Resolve(typeof(T));
    public static T Resolve<T>(this IContainerProvider c, string name) => (T)c.Resolve(typeof(T), name);

    public static IContainerRegistry Register<T>(this IContainerRegistry r) => r.Register(typeof(T), typeof(T));
    public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry r, string name = null) where TTo : TFrom => r.Register(typeof(TFrom), typeof(TTo), name);
    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry r) => r.RegisterSingleton(typeof(T), typeof(T));
    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry r, string name = null) where TTo : TFrom => r.RegisterSingleton(typeof(TFrom), typeof(TTo), name);
    public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry r, T instance, string name = null) => r.RegisterInstance(typeof(T), instance, name);
    public static bool IsRegistered<T>(this IContainerRegistry r, string name = null) => r.IsRegistered(typeof(T), name);

    /// <summary>Registers TView for region navigation under name (default: its class name), with TViewModel as its view model.</summary>
    public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry r, string name = null) {
      ViewModelLocationProvider.Register<TView, TViewModel>();
      return r.RegisterForNavigation<TView>(name);
    }

    /// <summary>Registers TView for region navigation; its view model follows the naming convention.</summary>
    public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry r, string name = null) =>
      r.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

    /// <summary>Registers TView as the content of the dialog name (default: its class name), with TViewModel (an IDialogAware).</summary>
    public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry r, string name = null) => r.RegisterForNavigation<TView, TViewModel>(name);
    public static IContainerRegistry RegisterDialog<TView>(this IContainerRegistry r, string name = null) => r.RegisterForNavigation<TView>(name);
  }
}

namespace Prism.Modularity {
  using Prism.Ioc;

  public interface IModule {
    void RegisterTypes(IContainerRegistry containerRegistry);
    void OnInitialized(IContainerProvider containerProvider);
  }

  public interface IModuleCatalog {
    IEnumerable<Type> Modules { get; }
    IModuleCatalog AddModule(Type moduleType);
  }

  public class ModuleCatalog : IModuleCatalog {
    private readonly List<Type> _modules = new List<Type>();

    public IEnumerable<Type> Modules => _modules;

    public IModuleCatalog AddModule(Type moduleType) {
      if (!_modules.Contains(moduleType))
        _modules.Add(moduleType);
      return this;
    }
  }

  public static class ModuleCatalogExtensions {
    public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule => catalog.AddModule(typeof(T));
  }
}

namespace Prism.Mvvm {
  /// <summary>Finds and makes the view model of a view: a registered one, else by convention
  /// (Ns.Views.XView -> Ns.ViewModels.XViewModel, Ns.Views.X -> Ns.ViewModels.XViewModel, same assembly).</summary>
  public static class ViewModelLocationProvider {
    private static readonly Dictionary<string, Type> _registered = new Dictionary<string, Type>();
    private static Func<Type, object> _factory = Activator.CreateInstance;

    public static void SetDefaultViewModelFactory(Func<Type, object> factory) => _factory = factory;

    public static void Register(string viewTypeName, Type viewModelType) {
      lock (_registered)
        _registered[viewTypeName] = viewModelType;
    }

    public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

    /// <summary>Calls setDataContextCallback(view, view model) when the view has a view model.</summary>
    public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback) {
      var viewType = view.GetType();
      Type vmType;
      lock (_registered)
        _registered.TryGetValue(viewType.ToString(), out vmType);
      if (vmType == null) {
        var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
        vmType = viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
      }
      if (vmType != null)
        setDataContextCallback(view, _factory(vmType));
    }
  }
}
