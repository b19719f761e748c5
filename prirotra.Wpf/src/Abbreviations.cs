/*
 * Static helpers for desktop app setup and UI work. They build a per-user registry key path from
 * the application's company and product names, apply one culture to threads and to WPF element
 * language, run delegates synchronously on the application dispatcher, and show file dialogs that
 * report cancellation as an exception. Culture setup has an order: call SetCurrentCultures before
 * MagicSoCultureActuallyWorks, which reads CultureInfo.CurrentCulture once. Call both before any
 * window is created.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Runtime;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

using prirotra.DotNet;
using Microsoft.Win32;
using System.Threading;

namespace prirotra.Wpf
{
    public static class Abbreviations
    {
        /// <summary>
        /// Built on first read and cached in the field below. The first segment is the key name of
        /// the current-user hive, so the result is a registry-style path, not a file path.
        /// </summary>
        public static string RegistryApplicationPath => _RegistryApplicationPath ?? (_RegistryApplicationPath = System.IO.Path.Combine(Registry.CurrentUser.Name, "SOFTWARE", prirotra.DotNet.Abbreviations.ApplicationInfo.CompanyName, prirotra.DotNet.Abbreviations.ApplicationInfo.ProductName));
        static string? _RegistryApplicationPath;

        public static void SetCurrentCultures(CultureInfo to)
        {
            // Covers the calling thread and sets the default for threads that have not set their
            // own culture.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = to;
        }

        // https://stackoverflow.com/questions/4214953/wpf-property-values-are-picked-from-en-us-culture-instead-of-the-os-culture
        public static void MagicSoCultureActuallyWorks()
        {
            // Metadata can be overridden only once per type, so this must run exactly once at
            // startup; a second call throws.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        public static System.Windows.Threading.Dispatcher AppDispatcher => Application.Current.Dispatcher;

        public static void ExecuteOnAppThread(Action p)
        {
            // Runs inline when already on the dispatcher thread. Otherwise the caller blocks until
            // the UI thread has run p at Send priority, and an exception from p reaches the
            // caller.
            if (Thread.CurrentThread != AppDispatcher.Thread)
            {
                AppDispatcher.Invoke(p, System.Windows.Threading.DispatcherPriority.Send);
            }
            else
            {
                p();
            }
        }

        [Obsolete]
        public static string OpenFileDialog(string? filter = null)
        {
            return FileDialog<OpenFileDialog>(filter);
        }

        public static string FileDialog<T>(string? filter = null, string title = "", string initialFileName = "")
            where T : FileDialog, new()
        {
            var fileDialog = new T();
            fileDialog.Filter = filter;
            fileDialog.Title = title;
            fileDialog.FileName = initialFileName;

            // ShowDialog returns false or null when the user cancels or closes the dialog, so
            // callers get OperationCanceledException instead of an empty name.
            if (fileDialog.ShowDialog() != true)
            {
                throw new OperationCanceledException();
            }

            return fileDialog.FileName;
        }
    }
}
