/*
 * Stand-in for Prism's regions (Prism.Regions), written from their callers in this repo.
 * Real work: a control marked with RegionManager.RegionName gets a region from the adapter mapped
 * to its type and is registered with the region manager (the one set on the control, else the
 * application's); RequestNavigate asks the active views (IConfirmNavigationRequest), tells them
 * OnNavigatedFrom, reuses a view registered under the name when it (or its view model) accepts
 * IsNavigationTarget, else makes it through the container with its view model, activates it and
 * calls OnNavigatedTo. Built-in adapters for ContentControl, ItemsControl and Selector; region
 * behaviours from the factory are attached to every region.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Prism.Common;
using Prism.Ioc;

namespace Prism.Regions {
  public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged {
    bool Contains(object value);
  }

  internal sealed class ViewsCollection : ObservableCollection<object>, IViewsCollection { }

  public interface IRegion {
    string Name { get; set; }
    IViewsCollection Views { get; }
    IViewsCollection ActiveViews { get; }
    IRegionBehaviorCollection Behaviors { get; }
    void Add(object view, string viewName = null);
    void Remove(object view);
    void RemoveAll();
    void Activate(object view);
    void Deactivate(object view);
    void RequestNavigate(string target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
  }

  /// <summary>A region whose views can be active in any number.</summary>
  public class Region : IRegion {
    private readonly ViewsCollection _views = new ViewsCollection();
    private readonly ViewsCollection _activeViews = new ViewsCollection();
    private readonly Dictionary<object, string> _names = new Dictionary<object, string>();

    public Region() { Behaviors = new RegionBehaviorCollection(this); }

    public string Name { get; set; }
    public IViewsCollection Views => _views;
    public IViewsCollection ActiveViews => _activeViews;
    public IRegionBehaviorCollection Behaviors { get; }

    public virtual void Add(object view, string viewName = null) {
      if (_views.Contains(view))
        throw new InvalidOperationException($"The view is already in region '{Name}'.");
      // Here a name may be given to several views of one region, unlike Prism, which throws when a
      // view name already exists in the region.
      if (viewName != null)
        _names[view] = viewName;
      _views.Add(view);
    }

    /// <summary>
    /// A view that is not in the region is ignored here, unlike Prism, which throws
    /// ArgumentException for it.
    /// </summary>
    public virtual void Remove(object view) {
      _activeViews.Remove(view);
      _views.Remove(view);
      _names.Remove(view);
    }

    public void RemoveAll() {
      foreach (var view in _views.ToList())
        Remove(view);
    }

    public virtual void Activate(object view) {
      if (!_views.Contains(view))
        throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
      if (!_activeViews.Contains(view))
        _activeViews.Add(view);
    }

    /// <summary>
    /// A view that is not in the region is ignored here, while Prism throws ArgumentException.
    /// </summary>
    public virtual void Deactivate(object view) => _activeViews.Remove(view);

    public void RequestNavigate(string target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters) {
      var context = new NavigationContext(new Uri(target, UriKind.RelativeOrAbsolute), navigationParameters);
      Confirm(ActiveViews.ToList(), 0, context, ok => {
        NavigationResult result;
        try {
          if (ok)
            Navigate(target, context);
          result = new NavigationResult(context, ok);
        }
        catch (Exception e) {
          result = new NavigationResult(context, e);
        }
        navigationCallback?.Invoke(result);
      });
    }

    private static void Confirm(List<object> views, int index, NavigationContext context, Action<bool> done) {
      if (index == views.Count) {
        done(true);
        return;
      }
      var confirm = MvvmHelpers.GetImplementerFromViewOrViewModel<IConfirmNavigationRequest>(views[index]);
      if (confirm == null)
        Confirm(views, index + 1, context, done);
      else
        confirm.ConfirmNavigationRequest(context, ok => {
          if (ok)
            Confirm(views, index + 1, context, done);
          else
            done(false);
        });
    }

    private void Navigate(string target, NavigationContext context) {
      foreach (var active in ActiveViews.ToList())
        MvvmHelpers.ViewAndViewModelAction<INavigationAware>(active, n => n.OnNavigatedFrom(context));
      // A view of the name is reused unless it or its view model declines IsNavigationTarget.
      var view = _views.FirstOrDefault(v => IsNamed(v, target) && IsNavigationTarget(v, context));
      if (view == null) {
        view = ContainerLocator.Container.Resolve(typeof(object), target);
        MvvmHelpers.AutowireViewModel(view);
        Add(view, target);
      }
      Activate(view);
      MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, n => n.OnNavigatedTo(context));
    }

    private bool IsNamed(object view, string target) =>
      (_names.TryGetValue(view, out var name) && name == target) || view.GetType().Name == target || view.GetType().FullName == target;

    private static bool IsNavigationTarget(object view, NavigationContext context) {
      var accept = true;
      MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, n => accept = accept && n.IsNavigationTarget(context));
      return accept;
    }
  }

  /// <summary>Every view is active (DockPanel, ItemsControl).</summary>
  public class AllActiveRegion : Region {
    public override void Add(object view, string viewName = null) {
      base.Add(view, viewName);
      base.Activate(view);
    }

    public override void Deactivate(object view) =>
      throw new InvalidOperationException($"Views of region '{Name}' cannot be deactivated.");
  }

  /// <summary>At most one view is active; activating one deactivates the other.</summary>
  public class SingleActiveRegion : Region {
    public override void Activate(object view) {
      var current = ActiveViews.FirstOrDefault();
      if (current != null && current != view)
        Deactivate(current);
      base.Activate(view);
    }
  }

  public interface IRegionCollection : IEnumerable<IRegion> {
    IRegion this[string regionName] { get; }
    void Add(IRegion region);
    bool Remove(string regionName);
    bool ContainsRegionWithName(string regionName);
  }

  internal sealed class RegionCollection : IRegionCollection {
    private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

    public IRegion this[string regionName] =>
      _regions.TryGetValue(regionName, out var r) ? r : throw new KeyNotFoundException($"Region '{regionName}' is not registered.");

    // A region made again under the same name (its control was built anew) replaces the old one.
    public void Add(IRegion region) => _regions[region.Name] = region;
    public bool Remove(string regionName) => _regions.Remove(regionName);
    public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);
    public IEnumerator<IRegion> GetEnumerator() => _regions.Values.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public interface IRegionManager {
    IRegionCollection Regions { get; }
    void RequestNavigate(string regionName, string source);
    void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
    void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
  }

  public class RegionManager : IRegionManager {
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
      "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
      "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

    public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);
    public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);
    public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);
    public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

    /// <summary>
    /// This stub makes and registers the region at once and takes the region manager only from the
    /// control itself or the container, whereas Prism defers region creation until the control is
    /// loaded and looks for the region manager up the element tree.
    /// </summary>
    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var container = ContainerLocator.Container;
      if (DesignerProperties.GetIsInDesignMode(d) || !(e.NewValue is string name) || container == null)
        return;
      var region = container.Resolve<RegionAdapterMappings>().GetMapping(d.GetType()).Initialize(d, name);
      (GetRegionManager(d) ?? container.Resolve<IRegionManager>()).Regions.Add(region);
    }

    public IRegionCollection Regions { get; } = new RegionCollection();

    public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null, null);
    public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) => RequestNavigate(regionName, source, navigationCallback, null);
    public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) => RequestNavigate(regionName, source, null, navigationParameters);

    /// <summary>Without a callback a failure is traced.</summary>
    public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters) {
      // This stub puts a tracing callback in place of a null one, unlike Prism, which throws
      // ArgumentNullException for a null callback.
      navigationCallback ??= r => {
        if (r.Error != null)
          Trace.TraceError($"Navigation of region '{regionName}' to '{source}' failed: {r.Error}");
      };
      if (Regions.ContainsRegionWithName(regionName))
        Regions[regionName].RequestNavigate(source, navigationCallback, navigationParameters);
      else
        navigationCallback(new NavigationResult(new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters),
          new KeyNotFoundException($"Region '{regionName}' is not registered.")));
    }
  }

  public interface IRegionBehavior {
    IRegion Region { get; set; }
    void Attach();
  }

  public abstract class RegionBehavior : IRegionBehavior {
    public IRegion Region { get; set; }
    public bool IsAttached { get; private set; }

    public void Attach() {
      if (Region == null)
        throw new InvalidOperationException("A region behaviour needs its Region before Attach.");
      IsAttached = true;
      OnAttach();
    }

    protected abstract void OnAttach();
  }

  public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>> {
    IRegionBehavior this[string key] { get; }
    void Add(string key, IRegionBehavior regionBehavior);
    bool ContainsKey(string key);
  }

  /// <summary>Adding a behaviour gives it the region and attaches it.</summary>
  internal sealed class RegionBehaviorCollection : IRegionBehaviorCollection {
    private readonly IRegion _region;
    private readonly Dictionary<string, IRegionBehavior> _behaviors = new Dictionary<string, IRegionBehavior>();

    public RegionBehaviorCollection(IRegion region) { _region = region; }

    public IRegionBehavior this[string key] => _behaviors[key];

    public void Add(string key, IRegionBehavior regionBehavior) {
      _behaviors.Add(key, regionBehavior);
      regionBehavior.Region = _region;
      regionBehavior.Attach();
    }

    public bool ContainsKey(string key) => _behaviors.ContainsKey(key);
    public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator() => _behaviors.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>The behaviours every new region gets, by key, made through the container.</summary>
  public interface IRegionBehaviorFactory : IEnumerable<string> {
    void AddIfMissing(string behaviorKey, Type behaviorType);
    bool ContainsKey(string behaviorKey);
    IRegionBehavior CreateFromKey(string key);
  }

  public class RegionBehaviorFactory : IRegionBehaviorFactory {
    private readonly IContainerExtension _container;
    private readonly List<KeyValuePair<string, Type>> _types = new List<KeyValuePair<string, Type>>();

    public RegionBehaviorFactory(IContainerExtension container) { _container = container; }

    public void AddIfMissing(string behaviorKey, Type behaviorType) {
      if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
        throw new ArgumentException($"{behaviorType} is no IRegionBehavior.", nameof(behaviorType));
      if (!ContainsKey(behaviorKey))
        _types.Add(new KeyValuePair<string, Type>(behaviorKey, behaviorType));
    }

    public bool ContainsKey(string behaviorKey) => _types.Exists(t => t.Key == behaviorKey);
    /// <summary>
    /// An unknown key throws InvalidOperationException from First here, where Prism throws
    /// ArgumentException.
    /// </summary>
    public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)_container.Resolve(_types.First(t => t.Key == key).Value);
    public IEnumerator<string> GetEnumerator() => _types.Select(t => t.Key).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public interface IRegionAdapter {
    IRegion Initialize(object regionTarget, string regionName);
  }

  /// <summary>Makes the region for a control of type T: CreateRegion, Adapt, AttachBehaviors, then the factory's behaviours.</summary>
  public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class {
    protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory) { RegionBehaviorFactory = regionBehaviorFactory; }

    public IRegionBehaviorFactory RegionBehaviorFactory { get; set; }

    public IRegion Initialize(T regionTarget, string regionName) {
      var region = CreateRegion();
      region.Name = regionName;
      Adapt(region, regionTarget);
      AttachBehaviors(region, regionTarget);
      foreach (var key in RegionBehaviorFactory)
        if (!region.Behaviors.ContainsKey(key))
          region.Behaviors.Add(key, RegionBehaviorFactory.CreateFromKey(key));
      return region;
    }

    IRegion IRegionAdapter.Initialize(object regionTarget, string regionName) =>
      Initialize(regionTarget as T ?? throw new InvalidOperationException($"{GetType().Name} adapts {typeof(T).Name}, not {regionTarget?.GetType().Name}."), regionName);

    protected abstract void Adapt(IRegion region, T regionTarget);
    protected virtual void AttachBehaviors(IRegion region, T regionTarget) { }
    protected abstract IRegion CreateRegion();
  }

  /// <summary>Which adapter serves which control type; a type without a mapping uses its nearest base type's.</summary>
  public class RegionAdapterMappings {
    private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

    /// <summary>
    /// A second mapping for the same type replaces the first here, unlike Prism, which throws
    /// InvalidOperationException for a type already mapped.
    /// </summary>
    public void RegisterMapping(Type controlType, IRegionAdapter adapter) => _mappings[controlType] = adapter;

    public IRegionAdapter GetMapping(Type controlType) {
      for (var t = controlType; t != null; t = t.BaseType)
        if (_mappings.TryGetValue(t, out var adapter))
          return adapter;
      throw new KeyNotFoundException($"No region adapter is mapped for {controlType}.");
    }
  }

  /// <summary>Content shows the active view; a view added while none is active becomes active.</summary>
  public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl> {
    public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

    /// <summary>
    /// Content already set or bound on the control is not checked here, while Prism throws
    /// InvalidOperationException for it.
    /// </summary>
    protected override void Adapt(IRegion region, ContentControl regionTarget) {
      region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
      region.Views.CollectionChanged += (s, e) => {
        if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
          region.Activate(e.NewItems[0]);
      };
    }

    protected override IRegion CreateRegion() => new SingleActiveRegion();
  }

  /// <summary>The items are the region's views, all active.</summary>
  public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl> {
    public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

    /// <summary>
    /// Items already in the control are not moved into the region here as Prism moves them; WPF
    /// throws when ItemsSource is set while Items is not empty.
    /// </summary>
    protected override void Adapt(IRegion region, ItemsControl regionTarget) => regionTarget.ItemsSource = region.ActiveViews;

    protected override IRegion CreateRegion() => new AllActiveRegion();
  }

  /// <summary>The items are the region's views; the selected item and the active view follow each other.</summary>
  public class SelectorRegionAdapter : RegionAdapterBase<Selector> {
    public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

    protected override void Adapt(IRegion region, Selector regionTarget) {
      // As with the ItemsControl adapter, items already in the selector are not taken into the
      // region here, unlike Prism.
      regionTarget.ItemsSource = region.Views;
      region.ActiveViews.CollectionChanged += (s, e) => regionTarget.SelectedItem = region.ActiveViews.FirstOrDefault();
      region.Views.CollectionChanged += (s, e) => {
        if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
          region.Activate(e.NewItems[0]);
      };
      regionTarget.SelectionChanged += (s, e) => {
        if (e.OriginalSource == regionTarget)
          foreach (var view in e.AddedItems)
            if (region.Views.Contains(view))
              region.Activate(view);
      };
    }

    protected override IRegion CreateRegion() => new SingleActiveRegion();
  }
}
