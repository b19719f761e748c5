/*
 * Mirrors the in-memory order list onto disk, keeping one folder per order under the customer data
 * folder, named by the order's FixedUniqueId. The constructor hooks order-list changes, the switch
 * of the active edit process and the snapshot events. Added orders get a folder plus file-list and
 * property listeners, and removed orders lose their folder. Dirty or just-sent orders are
 * serialized to exchange.json in their folder. On restore, each customer subfolder holding
 * exchange.json is read back and handed to the order service, whose list change comes back through
 * the same hooks; DebugOrder bundles trace files and, optionally, one order's folder into a
 * temporary zip.
 */
using Prism.Events;
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using System.IO;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;
using System.Diagnostics;
using System.IO.Compression;

namespace Ralvirix.EasyModel.Services
{
    public class OrderPersistentSynchronizer : IOrderPersistentSynchronizer
	{
        protected IUserService _UserService;
        protected ISerializationService _SerializationService;
        protected IUserFocusService _UserFocusService;
        protected IOrderService _OrderService;

        /// <summary>
        /// Name of the serialized order inside each order folder; WriteOrder writes it and the
        /// restore scan looks for it to recognise order folders.
        /// </summary>
        public const string ORDER_EXCHANGE_FILE_NAME = "exchange.json";

        /// <summary>
        /// Builds a zip in the temp folder and returns its path, leaving the file to the caller.
        /// Trace files from TraceExtensions.TargetFolderPath go in at the zip root, and when an
        /// order is given, its folder goes in under a subfolder of the same name.
        /// </summary>
        public string DebugOrder(OrderBase? order)
        {
            var tempFileName = $"{prirotra.DotNet.Abbreviations.ApplicationInfo.ProductName}_Debug_{DateTime.Now.ToString("s").ReplaceForFilesystem('-').BuildString()}.zip";
            var tempFileStr = Path.Combine(Path.GetTempPath(), tempFileName);

            using (var tempZipStream = System.IO.Compression.ZipFile.Open(tempFileStr, ZipArchiveMode.Create))
            {
                // Flush first so that buffered trace output is in the active file before it is
                // copied.
                Trace.Flush();

                // The loop below skips the active trace file itself; this '_active' copy is what
                // is meant to be picked up in its place, and it is removed again once the entries
                // are written.
                var traceCopyToInclude = TraceExtensions.ActiveTraceTextFilePath.ChangeFileNameWithoutExtension(t => t + "_active");

                File.Copy(TraceExtensions.ActiveTraceTextFilePath, traceCopyToInclude, true);
                foreach (var fileToAdd in Directory.EnumerateFiles(TraceExtensions.TargetFolderPath).Where(t => t != TraceExtensions.ActiveTraceTextFilePath))
                {
                    // Entry names are relative to the trace folder, so nested files keep their
                    // subpaths inside the zip.
                    var relative = Path.GetRelativePath(TraceExtensions.TargetFolderPath, fileToAdd);
                    tempZipStream.CreateEntryFromFile(fileToAdd, relative, CompressionLevel.Optimal);
                }

                //Just in case.. if we can not deal ..in a finally block
                try
                {
                    // A failed delete of the copy is swallowed so that the zip is still returned.
                    File.Delete(traceCopyToInclude);
                }
                catch (Exception)
                {
                }

                if (order != null)
                {
                    //add order
                    WriteOrder(order);
                    // WriteOrder above refreshes exchange.json first, so the zipped folder matches
                    // the in-memory order; the entry prefix is the folder's own name plus the
                    // directory separator.
                    var orderPath = OrderFolderPath(order);
                    var orderFolder = $"{Path.GetFileName(orderPath)}{Path.DirectorySeparatorChar}";

                    tempZipStream.CreateEntriesFromDirectory(orderPath, orderFolder, CompressionLevel.Optimal);
                }
            }

            return tempFileStr;
        }

        /// <summary>
        /// Uses OutputDirectoryOverride when it holds non-whitespace text; otherwise falls back to
        /// the order's own folder.
        /// </summary>
        public string OrderOutputPath(OrderPrintCreatable p)
        {
            var directory = p.OutputDirectoryOverride;
            if (string.IsNullOrWhiteSpace(directory))
            {
                directory = OrderFolderPath(p);
            }

            return directory;
        }

        /// <summary>
        /// Writes each design output mesh as STL into OrderOutputPath and returns the matching Scan
        /// records. Each Scan.Path is rewritten in place to the combined path before writing; if it
        /// was already absolute, Path.Combine returns it unchanged.
        /// </summary>
        public Scan[] WriteOutputGeometry(OrderPrintCreatable p)
        {
            var result = p.DesignOutputGeometries.ToArray();
            var dir = OrderOutputPath(p);
            foreach (var meshNScan in result)
            {
                meshNScan.Item2.Path = Path.Combine(dir, meshNScan.Item2.Path);
                File.WriteAllBytes(meshNScan.Item2.Path,
                    meshNScan.Item1.ExportStl(true));
            }


            return result.Select(t => t.Item2).ToArray();
        }

        /// <summary>
        /// The services are stored before subscribing because the handlers read them. Orders
        /// already in the list are not processed here; only later list changes reach
        /// OnOrdersChanged.
        /// </summary>
        public OrderPersistentSynchronizer(IOrderService orderService, IUserFocusService userFocusService, IUserService userService, ISerializationService serializationService, IEventAggregator eventAggregator)
        {
            _UserService = userService;
            _SerializationService = serializationService;
            _OrderService = orderService;
            _UserFocusService = userFocusService;

            eventAggregator.GetEvent<CreateSnapshotEvent>().Subscribe(OnCreateSnapshot);
            eventAggregator.GetEvent<RestoreFromSnapshotEvent>().Subscribe(OnRestoreFromSnapshot);

            orderService.OrdersChanged += OnOrdersChanged;
            userFocusService.OrderEditingInfo.ActiveProcessWillChange += OnBeforeActiveProcessChanged;
        }



        // this can handle only deletion, because of FileMeta constructor request to load file if it is not virtual only
        protected void OnFileRemoved(OrderBase pOnOrder, FileMeta pFile)
        {
            // Failed Require checks throw inside this try and are reported through
            // DealMessageError instead of escaping the collection-change handler.
            try
            {
                if (pFile.IsVirtualOnly) return; // can't remove a file that does not exist

                //File must exist, as we only handle deletes
                ErrorHandling.Require(File.Exists(pFile.Path), "File exists");
                var orderFolder = Path.GetFullPath(OrderFolderPath(pOnOrder));
                // Deletion proceeds only when the file's absolute path starts with the full path
                // of this order's folder.
                ErrorHandling.Require(pFile.PathAbsolute.StartsWith(orderFolder), "file is in order folder");

                File.Delete(pFile.Path);
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }

        /// <summary>
        /// Runs for files added to an order's file list; real files are copied into the order
        /// folder by CollectFile, which also repoints the FileMeta.
        /// </summary>
        protected void OnFileAdded(OrderBase pOnOrder, FileMeta pFile)
        {
            try
            {
                if (pFile.IsVirtualOnly) return; // can't collect a file that does not exist

                //File must be copied
                CollectFile(pOnOrder, pFile);
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }



        /// <summary>
        /// Copies a file into the order folder under its original name, overwriting a file of that
        /// name; unlike CollectFile, it changes no FileMeta.
        /// </summary>
        public void CollectFileSimple(OrderBase forOrder, string file)
        {
            var collectPath = Path.Combine(OrderFolderPath(forOrder), Path.GetFileName(file));
            File.Copy(file, collectPath, true);

        }



        /// <summary>
        /// Requires the order folder to exist, which CreateDirectoryFor ensures when the order
        /// enters the list.
        /// </summary>
        protected void CollectFile(OrderBase forOrder, FileMeta pFile)
        {
            //We will copy to our local folder. Create a subfolder for each order
            var collectFolder = OrderFolderPath(forOrder);
            Preconditions.Require(Directory.Exists(collectFolder),
                "Order folder exists");

            var numTries = "_";
            string? toCollect;
            // Adds underscores until the name is free: for FixedRandomId 'AB12C' and file
            // 'scan.stl' it tries 'AB12C_scan.stl', then 'AB12C__scan.stl', and so on.
            while (File.Exists(toCollect = Path.Combine(collectFolder, forOrder.FixedRandomId + numTries + pFile.FileName)))
            {
                numTries += "_";
            }

            // The FileMeta is repointed at the copy, stored relative to the process's current
            // directory.
            pFile.Path = Path.GetRelativePath(".", pFile.Copy(toCollect, true).Path);
        }

        #region Ongoing Snapshots

        /// <summary>
        /// Rebuilds orders from disk. The folder listing is materialized first because matching
        /// folders may be moved inside the loop, and the inner try lets one unreadable folder be
        /// reported without stopping the rest.
        /// </summary>
        void OnRestoreFromSnapshot(SnapshotBundle obj)
        {
            try
            {
                foreach (var dir in Directory.EnumerateDirectories(_UserService.CustomerDataFolder).ToArray())
                {
                    if (File.Exists(Path.Combine(dir, ORDER_EXCHANGE_FILE_NAME)))
                    {
                        try
                        {
                            var newOrder = SerializationService.FileToObject<OrderBase>(dir, ORDER_EXCHANGE_FILE_NAME);
                            ErrorHandling.Require(newOrder, "Order successfully deserialized");

                            if (newOrder is OrderDesignAxioPrisa)
                            {
                                // Orders of type OrderDesignAxioPrisa are skipped when
                                // WupiCached.CheckLicense(2) returns false.
                                if (WupiCached.CheckLicense(2) == false) continue;
                            }

                            // Exact type check: plain OrderMinimum instances need
                            // AreOrderMinimumAllowed, while subclasses pass through; a missing
                            // CustomerInfo also skips them.
                            if (newOrder.GetType() == typeof(OrderMinimum))
                            {
                                if (_UserService.CustomerInfo?.AreOrderMinimumAllowed != true) continue;
                            }

                            {
                                var shouldBeArea = Path.GetFileName(dir);
                                // A folder whose name differs from FixedUniqueId is moved to the
                                // expected name, unless that target already exists, in which case
                                // the folder stays where it is.
                                if (shouldBeArea != newOrder.FixedUniqueId)
                                {
                                    //rename for compatibility with manually moved import folders

                                    var orderPath = OrderFolderPath(newOrder);
                                    if (!Directory.Exists(orderPath))
                                    {
                                        Directory.Move(dir, orderPath);
                                    }
                                }
                            }

                            //The customer could have moved their folders and stuff to another PC etc.
                            ReassignFilePaths(newOrder as OrderMinimum);

                            // Adding raises OrdersChanged, so OnOrdersChanged creates the folder
                            // if needed and attaches the file and property listeners.
                            _OrderService._AddOrderSkipRegister(newOrder);
                        }
                        catch (Exception e)
                        {
                            e.DealMessageError();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }

        /// <summary>
        /// Points every file of an OrderMinimum at OrderFolderPath plus its FileName, whether or
        /// not the folder move above happened; orders of other types arrive as null and are left
        /// alone.
        /// </summary>
        protected void ReassignFilePaths(OrderMinimum? p)
        {
            if (p == null) return;
            foreach (var file in p.Files)
            {
                //Sets the path to the default.
                file.Path = Path.Combine(OrderFolderPath(p), file.FileName);
            }
        }
        #endregion

        /// <summary>
        /// Saves the order being left before the switch; the incoming order is marked dirty so the
        /// next snapshot writes it too.
        /// </summary>
        private void OnBeforeActiveProcessChanged(OrderEditProcess? oldValue, OrderEditProcess? newValue)
        {
            if (oldValue?.Order == null) return;

            WriteOrder(oldValue.Order);

            //Mark the new as 'dirty'.
            if (newValue?.Order == null) return;

            newValue.Order.IsDirty = true;
        }

        private void OnCreateSnapshot(SnapshotBundle obj)
        {
            // WriteOrder clears IsDirty on success, so unchanged orders are not rewritten at the
            // next snapshot.
            foreach (var pOrder in _OrderService.Orders.Where(pOrder => pOrder.IsDirty))
            {
                WriteOrder(pOrder);
            }
        }



        public void WriteScan(OrderBase p, int typeId)
        {
        }

        /// <summary>
        /// Serializes the order to exchange.json in its folder. On failure the error is reported
        /// and IsDirty keeps its value, so a dirty order is retried at the next snapshot.
        /// </summary>
        public void WriteOrder(OrderBase pFor)
        {
            try
            {
                ErrorHandling.Require(pFor, nameof(pFor));
                _SerializationService.ObjectToFile(pFor, OrderFolderPath(pFor), ORDER_EXCHANGE_FILE_NAME);
                pFor.IsDirty = false;
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }

        /// <summary>
        /// Ignored while no user is authenticated. OrderService does not raise this event while
        /// obliterating confidential data, so order folders are not deleted then.
        /// </summary>
        private void OnOrdersChanged(NotifyCollectionChangedEventArgs obj)
        {
            if (_UserService.AuthenticationInfo.IsAuthenticated == false) return;

            obj.ForEachOldNew<OrderBase>(pOld =>
            {
                if (pOld is OrderMinimum mo)
                {
                    mo.Unsubscribe(OrderPropChanged);
                    mo.FilesChanged -= OnOrderFilesChanged;
                }

                // Deletes the removed order's whole folder, including collected files.
                RemoveDirectoryFor(pOld);
            }, pNew =>
                  {
                      CreateDirectoryFor(pNew);
                      //Observing property changes
                      if (pNew is OrderMinimum mn)
                      {
                          mn.FilesChanged += OnOrderFilesChanged;
                          mn.Subscribe(OrderPropChanged);
                      }

                  });
        }

        /// <summary>
        /// Writes the order as soon as IsSent turns true; other property changes are left to
        /// snapshots.
        /// </summary>
        private void OrderPropChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is OrderBase order)
            {
                if (e.Is(nameof(OrderBase.IsSent)))
                {
                    if (order.IsSent)
                    {
                        WriteOrder(order);
                    }
                }
            }
        }

        /// <summary>
        /// Turns file-list changes into deletes and copies; like OnOrdersChanged, it does nothing
        /// without an authenticated user.
        /// </summary>
        protected void OnOrderFilesChanged(OrderMinimum pSender, NotifyCollectionChangedEventArgs pArgs)
        {
            if (_UserService.AuthenticationInfo.IsAuthenticated == false) return;

            pArgs.ForEachOldNew<FileMeta>(pOld =>
            {
                OnFileRemoved(pSender, pOld);
            }, pNew =>
                  {
                      OnFileAdded(pSender, pNew);
                  });
        }

        protected void RemoveDirectoryFor(OrderBase pOrder)
        {
            try
            {
                // Recursive delete; a missing folder or a failing file is reported rather than
                // thrown.
                Directory.Delete(OrderFolderPath(pOrder), true);
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }

        protected void CreateDirectoryFor(OrderBase pOrder)
        {
            try
            {
                if (!Directory.Exists(OrderFolderPath(pOrder)))
                {
                    Directory.CreateDirectory(OrderFolderPath(pOrder));
                }
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }


        /// <summary>
        /// Every per-order path in this class is built here, and the restore step moves folders
        /// whose name does not match this one.
        /// </summary>
        public string OrderFolderPath(OrderBase p)
        {
            var folderLocation = Path.Combine(_UserService.CustomerDataFolder, p.FixedUniqueId);
            return folderLocation;
        }
    }

}
