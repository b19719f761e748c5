/*
 * Starts the program in a fixed order: OnStartup sets up tracing and exception handling, then
 * base.OnStartup runs the Prism bootstrapping that registers the singleton services, navigation
 * views and dialogs, adds the module and region adapters and builds the shell. CreateShell fixes
 * the licence tier before the services that read it are created. OnInitialized shows a splash
 * while CheckInstallation verifies the installation, then switches to the main window, starts
 * update polling and hands over the command-line arguments. OnExit publishes Shutdown, disposes
 * the update and SharePoint services and closes tracing last.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using prirotra.DotNet;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using Ralvirix.EasyModel.Clients.ViewModels;
using Ralvirix.EasyModel.Clients.Views;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Mvvm;
using Ralvirix.Environment.Services;
using Ralvirix.RegionAdapters;
using Ralvirix.Services;
using Ralvirix.UiShared;
using Ralvirix.UiShared.Views;
using Ralvirix.ViewModels;
using Ralvirix.Views;
using Prism.Events;

namespace Ralvirix
{
    /// <summary>
    /// The program's start: tracing and exception handling, the licence tier from the licence
    /// checks, the services, views and dialogs, the splash with the self-update check, then the
    /// main window, the command-line order and the update polling; at exit the Shutdown event.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Kept from OnStartup until OnInitialized passes them to OrderIntegrationService, after
        /// the main window is shown.
        /// </summary>
        private string[] _Args;

        protected override void OnStartup(StartupEventArgs e)
        {
            _Args = e.Args;
            // Tracing comes first so that everything after it, the Prism bootstrapping included,
            // can be traced; the trace folder lies under the user's local application data.
            TraceExtensions.Setup(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), prirotra.DotNet.Abbreviations.ProductPathPart(), "Trace"), 30);
            TraceExtensions.TraceInfoEnvironment();
            // Set up before base.OnStartup, so the exception handling is already in place during
            // registration, shell creation and module loading.
            prirotra.DotNet.Abbreviations.EnableHandleAllExceptions();
            prirotra.Wpf.Abbreviations.MagicSoCultureActuallyWorks();
            // Runs Prism's bootstrapping, which calls RegisterTypes, ConfigureModuleCatalog, the
            // region configuration and CreateShell, and finally OnInitialized.
            base.OnStartup(e);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Every service here is a singleton, so each later Resolve returns the same instance;
            // CreateShell, CheckInstallation and OnExit rely on that to set the licence on,
            // configure and dispose the very instances the views use.
            containerRegistry.RegisterSingleton<ILicenseService, LicenseService>();
            containerRegistry.RegisterSingleton<IViewportService, ViewportService>();
            containerRegistry.RegisterSingleton<UpdateService>();
            containerRegistry.RegisterSingleton<SelfUpdateService>();
            containerRegistry.RegisterSingleton<ISharePointService, SharePointService>();
            containerRegistry.RegisterSingleton<IFileInteractionService, FileInteractionService>();
            containerRegistry.RegisterSingleton<ISerializationService, SerializationService>();
            containerRegistry.RegisterSingleton<IRalvirixWebService, RalvirixWebService>();
            containerRegistry.RegisterSingleton<CatalogueUpdateService>();
            containerRegistry.RegisterSingleton<IUserService, UserService>();
            containerRegistry.RegisterSingleton<IUserUiService, UserUiService>();
            containerRegistry.RegisterSingleton<IUserFocusService, UserFocusService>();
            containerRegistry.RegisterSingleton<IOrderService, OrderService>();
            containerRegistry.RegisterSingleton<IOrderPersistentSynchronizer, OrderPersistentSynchronizer>();
            containerRegistry.RegisterSingleton<IOutboxService, OutboxService>();
            containerRegistry.RegisterSingleton<OrderIntegrationService>();

            // The strings are navigation keys; OnInitialized navigates by "SplashView" and
            // "OrderEditProcessesView", so renaming a key means changing those calls too.
            containerRegistry.RegisterForNavigation<SplashView, SplashViewModel>("SplashView");
            containerRegistry.RegisterForNavigation<EmptyView>("EmptyView");
            containerRegistry.RegisterForNavigation<RalvirixLogoBigView>("RalvirixLogoBigView");
            containerRegistry.RegisterForNavigation<OrderEditProcessesView, OrderEditProcessesViewModel>("OrderEditProcessesView");
            containerRegistry.RegisterForNavigation<OrderListView, OrderListViewModel>("OrderListView");
            containerRegistry.RegisterForNavigation<OrderConfiguratorView, OrderConfiguratorViewModel>("OrderConfiguratorView");
            containerRegistry.RegisterForNavigation<OrderMinimumEditorView, OrderMinimumEditorViewModel>("OrderMinimumEditorView");
            containerRegistry.RegisterForNavigation<FilesView, FilesViewModel>("FilesView");

            // Dialog names are the keys given to IDialogService; CheckInstallation opens the
            // update dialog as "UpdateView".
            containerRegistry.RegisterDialog<LoginDialogueView, LoginDialogueViewModel>("LoginDialogueView");
            containerRegistry.RegisterDialog<OrderSendDialogueView, OrderSendDialogueViewModel>("OrderOrderDialogue");
            containerRegistry.RegisterDialog<ImplantConfiguratorView, ImplantConfiguratorViewModel>("ImplantConfiguratorView");
            containerRegistry.RegisterDialog<UpdateView, UpdateViewModel>("UpdateView");
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) => moduleCatalog.AddModule<PushyInteractionsModule>();

        protected override void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
        {
            // The base call keeps Prism's standard adapters; the two added below are resolved from
            // the container so their own dependencies are injected.
            base.ConfigureRegionAdapterMappings(regionAdapterMappings);
            regionAdapterMappings.RegisterMapping(typeof(DockPanel), Container.Resolve<DockPanelRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(TabControl), Container.Resolve<TabControlRegionAdapter>());
        }

        /// <summary>
        /// AddIfMissing leaves a behavior already registered under the same key in place.
        /// </summary>
        protected override void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors)
            => regionBehaviors.AddIfMissing(WorkingDestructibleRegionBehavior.BehaviorKey, typeof(WorkingDestructibleRegionBehavior));

        /// <summary>
        /// The first licence check that passes sets the tier: FULL if its check passes, else PRINT
        /// if that check passes, else UPLOAD, e.g. a failed full check with a passing print check
        /// gives PRINT.
        /// </summary>
        protected override Window CreateShell()
        {
            // The licence tier comes from the licence checks, before the user service reads it.
            Container.Resolve<ILicenseService>()._SetActive(
                WupiCached.CheckLicense(Licenses.FULL_ID) ? Licenses.FULL
                : WupiCached.CheckLicense(Licenses.PRINT_ID) ? Licenses.PRINT
                : Licenses.UPLOAD);
            // The user service restores a snapshot before the order folders are read.
            Container.Resolve<IUserService>();
            // Resolved only so the singleton exists before the main window; the returned instance
            // is not kept.
            Container.Resolve<IOrderPersistentSynchronizer>();
            return Container.Resolve<MainWindow>();
        }

        /// <summary>
        /// async void because the Prism override returns void; an exception after an await is
        /// raised on the dispatcher rather than returned to any caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            var regionManager = Container.Resolve<IRegionManager>();
            // The logout button's services come from PushyInteractionsModule, initialized after the shell.
            var logout = Container.Resolve<LogoutButtonView>();
            DockPanel.SetDock(logout, Dock.Right);
            regionManager.Regions[RegionNames.ToolBarRegion].Add(logout);
            // The splash is a plain borderless window built here; attaching the region manager to
            // it lets its ContentControl be registered as the splash region.
            var splashHost = new ContentControl();
            var splash = new Window { Content = splashHost, Width = 640, Height = 400, WindowStyle = WindowStyle.None, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            RegionManager.SetRegionManager(splash, regionManager);
            RegionManager.SetRegionName(splashHost, RegionNames.SplashRegion);
            // Created on the UI thread, so Progress raises its reports through that thread's
            // context and the splash can update its controls.
            var progress = new Progress<ProgressUpdate>();
            // The progress object travels to the splash view model as the navigation parameter
            // "progress".
            regionManager.RequestNavigate(RegionNames.SplashRegion, "SplashView", new NavigationParameters { { "progress", progress } });
            // Shown before the await, so the splash is on screen during the whole installation
            // check.
            splash.Show();

            // CheckInstallation catches its own errors, so the main window still opens when the
            // check fails.
            await CheckInstallation(progress);

            // MainWindow is the shell from CreateShell; it is shown before the splash closes, so a
            // window stays on screen throughout.
            MainWindow.Show();
            splash.Close();
            regionManager.RequestNavigate(RegionNames.ContentRegion, "OrderEditProcessesView");

            var updateService = Container.Resolve<UpdateService>();
            // The same singleton that CheckInstallation configured now keeps updating toward the
            // target version.
            Container.Resolve<SelfUpdateService>().StartUpdatingTargetVersion();
            updateService.StartObserving();

            // The command-line arguments are handled last, once the main window and its content
            // view are in place.
            await Container.Resolve<OrderIntegrationService>().HandleArgs(_Args);
        }

        /// <summary>
        /// Verifies the installation against the version file of the licence's channel (that of
        /// the self-update service, which then goes on polling it); when it is not current, the
        /// update dialog applies the target version.
        /// </summary>
        private async System.Threading.Tasks.Task CheckInstallation(IProgress<ProgressUpdate> progress)
        {
            try
            {
                var selfUpdateService = Container.Resolve<SelfUpdateService>();
                // Only a licence without PRINT switches the self-update service to its submit
                // setup, and that happens before its Updater and VersionRequestUri are read.
                if (!Container.Resolve<ILicenseService>().Active.Has(Licenses.PRINT))
                    selfUpdateService.SetupForSubmit();
                var updater = selfUpdateService.Updater;
                // A false result means the installation is not current; ShowDialog is modal, so
                // OnInitialized waits here with the splash open until the dialog closes, and the
                // result callback ignores the outcome.
                if (!await updater.InitAndVerifyAsync(selfUpdateService.VersionRequestUri, progress))
                    Container.Resolve<IDialogService>().ShowDialog("UpdateView", new DialogParameters
                    {
                        { UpdateViewModel.PARAMETER_UPDATER, updater },
                        { UpdateViewModel.PARAMETER_TARGET_VERSION, updater.Wrapped.TargetVersion },
                    }, result => { });
            }
            catch (Exception e)
            {
                // Reported rather than rethrown, so startup goes on.
                e.DealMessageError();
            }
            // Reached on every path, failure included, so the splash always receives its end.
            progress.Report(ProgressUpdate.End);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Shutdown is published first, while the services below are still undisposed, so
                // subscribers can still use them.
                Container.Resolve<IEventAggregator>().GetEvent<Shutdown>().Publish();
                Container.Resolve<SelfUpdateService>().Dispose();
                Container.Resolve<UpdateService>().Dispose();
                Container.Resolve<ISharePointService>().Dispose();
            }
            catch (Exception ex)
            {
                // A failure here is reported but does not stop tracing from closing or base.OnExit
                // from running.
                ex.DealMessageError();
            }
            // Closed last so that messages from the shutdown steps above are still written.
            TraceExtensions.Shutdown();
            base.OnExit(e);
        }
    }
}
