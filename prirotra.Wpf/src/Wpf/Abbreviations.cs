/*
 * Windows and WPF helpers covering HRESULT checks, choosing an owner window handle, folder and
 * file dialogs, global dispatcher exception handling, a cached registry path, culture setup for
 * bindings and running code on the UI thread. Both dialog helpers report cancelling as
 * OperationCanceledException, whether it comes from a COM HRESULT or a non-true ShowDialog result,
 * so callers can handle both alike. The dispatcher handler can be installed once per process,
 * tracked by a static flag.
 */
#nullable enable
using prirotra.DotNet;
using prirotra.Wpf.Interop;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;

namespace prirotra.Wpf
{
    public static class Abbreviations
    {
        public static void HandleHresult(int hresult)
        {
            const int HRESULT_ERROR_CANCELLED = unchecked((int)0x800704C7);

            // The COM dialog returns ERROR_CANCELLED when the user closes it without choosing;
            // that case becomes OperationCanceledException rather than a COM exception.
            if (hresult == HRESULT_ERROR_CANCELLED)
            {
                throw new OperationCanceledException();
            }

            // Success codes, which are non-negative, fall through without throwing.
            Marshal.ThrowExceptionForHR(hresult);
        }

        /// <summary>
        /// Falls back in order: the given or main window, the process's main window handle, then
        /// the desktop window from Interop.Loose. A window not yet shown has a zero handle and is
        /// skipped.
        /// </summary>
        public static IntPtr NextBestWindowHandle(Window? proposal = null)
        {
            var result = IntPtr.Zero;
            proposal ??= Application.Current?.MainWindow;
            if (proposal != null)
            {
                result = new WindowInteropHelper(proposal).Handle;
            }

            if (result == IntPtr.Zero)
            {
                result = Process.GetCurrentProcess().MainWindowHandle;
            }

            if (result == IntPtr.Zero)
            {
                result = Interop.Loose.GetDesktopWindow();
            }
            return result;
        }

        public static string[] PickerDialog(Window? owner = null, string title = "", FOS options = FOS.FOS_PICKFOLDERS)
        {
            var fileDialog = new FileOpenDialog() as IFileOpenDialog;

            HandleHresult(fileDialog.SetOptions(options));
            HandleHresult(fileDialog.SetTitle(title));

            var ownerWindow = NextBestWindowHandle(owner);

            HandleHresult(fileDialog.Show(ownerWindow));

            HandleHresult(fileDialog.GetResults(out var results));

            HandleHresult(results.GetCount(out var folderCount));

            // ToArray runs every GetItemAt and GetDisplayName call right here, so a failing
            // HRESULT throws from this method. Each item becomes its file system path.
            return Enumerable.Range(0, folderCount)
                .Select((t) =>
                {
                    HandleHresult(results.GetItemAt(t, out var folderItem));
                    return folderItem;
                })
                .Select((t) =>
                {
                    HandleHresult(t.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out var choice));
                    return choice;
                })
                .ToArray();
        }

        private static bool _IsHandleAllDispatcherExceptionsEnabled = false;

        public static void TryEnableHandleAllExceptions()
        {
            // Each enable step has its own try, so a failure in the first still lets the
            // dispatcher handler be installed; failures are only traced.
            try
            {
                DotNet.Abbreviations.EnableHandleAllExceptions();
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }

            try
            {
                EnableHandleAllDispatcherExceptions();
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }
        }

        public static void EnableHandleAllDispatcherExceptions()
        {
            // A second call fails this precondition; subscribing again would trace each exception
            // twice.
            Preconditions.Require(_IsHandleAllDispatcherExceptionsEnabled == false, "not already enabled");
            // Needs Application.Current. Setting Handled keeps the application running after an
            // unhandled UI-thread exception, which is then only traced.
            Application.Current.DispatcherUnhandledException += (s, e) =>
            {
                e.Exception.TraceErrorException();
                e.Handled = true;
            };
            _IsHandleAllDispatcherExceptionsEnabled = true;
        }

        private static string? _RegistryApplicationPath;
        /// <summary>
        /// Built on first use and cached: the current user hive name HKEY_CURRENT_USER, then
        /// SOFTWARE, the company name and the product name, joined as a path.
        /// </summary>
        public static string RegistryApplicationPath => _RegistryApplicationPath ??=
            System.IO.Path.Combine(
            Microsoft.Win32.Registry.CurrentUser.Name,
            "SOFTWARE",
            DotNet.Abbreviations.ApplicationInfo.CompanyName,
            DotNet.Abbreviations.ApplicationInfo.ProductName
            );

        public static void MagicSoCultureActuallyWorks()
        {
            // WPF elements default their Language to en-US whatever the current culture, so
            // bindings format numbers and dates that way. Overriding the default for
            // FrameworkElement makes them use the current culture. OverrideMetadata throws if
            // repeated for the same type, so call this once, before elements are created.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(
                        XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        public static Dispatcher AppDispatcher => Application.Current.Dispatcher;
        public static void ExecuteOnAppThread(Action p)
        {
            // On another thread the action runs synchronously at Send priority, blocking the
            // caller until the UI thread has run it; its exceptions reach the caller.
            if (System.Threading.Thread.CurrentThread != AppDispatcher.Thread)
            {
                AppDispatcher.Invoke(p, DispatcherPriority.Send);
                return;
            }
            p();
        }

        public static string[] FileDialog<T>(Window? owner = null, string? filter = null, string title = "", string initialFileName = "", bool multiSelect = false)
            where T : Microsoft.Win32.FileDialog, new()
        {
            var dialog = new T();
            dialog.Filter = filter;
            dialog.Title = title;
            dialog.FileName = initialFileName;
            // Only open dialogs have Multiselect, so save dialogs ignore multiSelect.
            if (dialog is Microsoft.Win32.OpenFileDialog openDialog)
            {
                openDialog.Multiselect = multiSelect;
            }

            // ShowDialog returns null or false when the dialog closes without a choice; both
            // become OperationCanceledException.
            if (dialog.ShowDialog(owner) != true)
            {
                throw new OperationCanceledException();
            }
            return dialog.FileNames;
        }
    }
}
