/*
 * Stand-in for Prism's WPF application base (Prism.PrismApplicationBase, Prism.DryIoc
 * PrismApplication over this stand-in's own container), the view-model locator attached property
 * (Prism.Mvvm) and MvvmHelpers (Prism.Common), written from the repo's callers.
 * Real work: the start-up sequence an App overrides, in this order: OnStartup -> container ->
 * RegisterRequiredTypes -> RegisterTypes -> ConfigureModuleCatalog -> ConfigureRegionAdapterMappings
 * -> ConfigureDefaultRegionBehaviors -> CreateShell -> (region manager set on the shell)
 * InitializeShell -> modules (RegisterTypes, then OnInitialized) -> OnInitialized (shows the shell).
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]

namespace Prism {
  public abstract class PrismApplicationBase : Application {
    private IContainerExtension _containerExtension;
    private IModuleCatalog _moduleCatalog;

    public IContainerProvider Container => _containerExtension;

    protected override void OnStartup(StartupEventArgs e) {
      base.OnStartup(e);
      ViewModelLocationProvider.SetDefaultViewModelFactory(type => Container.Resolve(type));
      Initialize();
      OnInitialized();
    }

    protected virtual void Initialize() {
      ContainerLocator.SetContainerExtension(CreateContainerExtension);
      _containerExtension = ContainerLocator.Current;
      _moduleCatalog = CreateModuleCatalog();
      RegisterRequiredTypes(_containerExtension);
      RegisterTypes(_containerExtension);
      ConfigureModuleCatalog(_moduleCatalog);
      ConfigureRegionAdapterMappings(Container.Resolve<RegionAdapterMappings>());
      ConfigureDefaultRegionBehaviors(Container.Resolve<IRegionBehaviorFactory>());
      var shell = CreateShell();
      if (shell != null) {
        Common.MvvmHelpers.AutowireViewModel(shell);
        RegionManager.SetRegionManager(shell, Container.Resolve<IRegionManager>());
        InitializeShell(shell);
      }
      InitializeModules();
    }

    protected abstract IContainerExtension CreateContainerExtension();

    protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

    /// <summary>Event aggregator (made here, on the UI thread), region manager, dialog service, adapter mappings, behaviour factory.</summary>
    protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry) {
      containerRegistry.RegisterInstance(_moduleCatalog);
      containerRegistry.RegisterInstance<IEventAggregator>(new EventAggregator());
      containerRegistry.RegisterSingleton<IRegionManager, RegionManager>();
      containerRegistry.RegisterSingleton<IDialogService, DialogService>();
      containerRegistry.RegisterSingleton<RegionAdapterMappings>();
      containerRegistry.RegisterSingleton<IRegionBehaviorFactory, RegionBehaviorFactory>();
    }

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }

    /// <summary>Maps Selector, ItemsControl and ContentControl to the built-in adapters; call base before adding your own.</summary>
    protected virtual void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings) {
      regionAdapterMappings.RegisterMapping(typeof(Selector), Container.Resolve<SelectorRegionAdapter>());
      regionAdapterMappings.RegisterMapping(typeof(ItemsControl), Container.Resolve<ItemsControlRegionAdapter>());
      regionAdapterMappings.RegisterMapping(typeof(ContentControl), Container.Resolve<ContentControlRegionAdapter>());
    }

    protected virtual void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors) { }

    protected abstract Window CreateShell();

    protected virtual void InitializeShell(Window shell) => MainWindow = shell;

    /// <summary>Each module of the catalog, in order: made through the container, RegisterTypes, OnInitialized.</summary>
    protected virtual void InitializeModules() {
      foreach (var type in _moduleCatalog.Modules) {
        var module = (IModule)_containerExtension.Resolve(type);
        module.RegisterTypes(_containerExtension);
        module.OnInitialized(_containerExtension);
      }
    }

    protected virtual void OnInitialized() => MainWindow?.Show();
  }
}

namespace Prism.DryIoc {
  /// <summary>The application base over this stand-in's container (no DryIoc inside).</summary>
  public abstract class PrismApplication : PrismApplicationBase {
    protected override IContainerExtension CreateContainerExtension() => new ContainerExtension();
  }
}

namespace Prism.Mvvm {
  /// <summary>AutoWireViewModel="True" sets the view's DataContext to its view model (see ViewModelLocationProvider).</summary>
  public static class ViewModelLocator {
    public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
      "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

    public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);
    public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

    private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      if (!DesignerProperties.GetIsInDesignMode(d) && e.NewValue is true)
        ViewModelLocationProvider.AutoWireViewModelChanged(d, (view, viewModel) => ((FrameworkElement)view).DataContext = viewModel);
    }
  }
}

namespace Prism.Common {
  public static class MvvmHelpers {
    /// <summary>Runs action on the view and on its DataContext, each only if it is a T.</summary>
    public static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class {
      if (view is T v)
        action(v);
      if (view is FrameworkElement fe && fe.DataContext is T vm && !ReferenceEquals(vm, view))
        action(vm);
    }

    public static T GetImplementerFromViewOrViewModel<T>(object view) where T : class =>
      view as T ?? (view as FrameworkElement)?.DataContext as T;

    /// <summary>Gives a view without DataContext its view model, unless AutoWireViewModel is set false.</summary>
    public static void AutowireViewModel(object view) {
      if (view is FrameworkElement fe && fe.DataContext == null && ViewModelLocator.GetAutoWireViewModel(fe) == null)
        ViewModelLocator.SetAutoWireViewModel(fe, true);
    }
  }
}
