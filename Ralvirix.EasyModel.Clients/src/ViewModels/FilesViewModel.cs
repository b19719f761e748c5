/*
 * Manages the scan files attached to the order being edited: it adds files picked through the file
 * service, removes single entries, and takes the allowed scan types from the navigation
 * parameters. A 100 ms tick, registered in the constructor and removed in Destroy, polls the order
 * and shows the file-merge notice while the order has too many jaws.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using prirotra.DotNet;
using prirotra.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;
using Ralvirix.Models.Data;
using Ralvirix.UiShared;


namespace Ralvirix.EasyModel.Clients.ViewModels {
    public class FilesViewModel : OrderEditorViewModelBase<OrderMinimum> {


        DelegateCommand _CmdAddFiles;
        public DelegateCommand CmdAddFiles => _CmdAddFiles ?? (_CmdAddFiles = new DelegateCommand(ExecCmdAddFiles));


        private IEnumerable<ScanType> _SupportedScanTypes;
        public IEnumerable<ScanType> SupportedScanTypes
        {
            get => _SupportedScanTypes;
            set { SetProperty(ref _SupportedScanTypes, value); }
        }



        DelegateCommand<FileMeta> _CmdRemoveFile;
        public DelegateCommand<FileMeta> CmdRemoveFile => _CmdRemoveFile ?? (_CmdRemoveFile = new DelegateCommand<FileMeta>(ExecCmdRemoveFile));



        protected IFileInteractionService _FileService;





        void ExecCmdRemoveFile(FileMeta obj)
        {
            ConfiguredOrder.Files.Remove(obj);
        }


        void ExecCmdAddFiles()
        {

            // The format filter depends on the order type. The argument is true only when the
            // order is an OrderConfigurable whose type is designed here; a failed cast or a null
            // type gives false.
            var lFiles = _FileService.SelectFilesSynchronous<Scan>(
                ServiceInfo.SupportedFileFormatsFilter(
                    (ConfiguredOrder as OrderConfigurable)?.Type?.IsDesignedHere == true
                )
            );

            BlockingOperationIndication.Do();
            ConfiguredOrder.Files.AddRange(lFiles);
        }




        protected override void PrepareNavigatingTo(NavigationContext navigationContext)
        {
            base.PrepareNavigatingTo(navigationContext);
            // The navigating caller must supply the scan types under the "Options" key; a missing
            // value fails the requirement below.
            SupportedScanTypes = navigationContext.Parameters.GetValue<IEnumerable<ScanType>>("Options");

            ErrorHandling.Require(SupportedScanTypes, nameof(SupportedScanTypes));
            
        }


        
        public FilesViewModel(
            IFileInteractionService fileService, 
            IEventAggregator eventAggregator
        ): 
            base(eventAggregator)
        {
            _FileService = fileService;

            // Must be matched by the Remove in Destroy, or the tick provider would go on calling
            // OnTick for this instance.
            SingletonBase<TickProvider>.Instance.Add(OnTick, TickProvider.INTERVAL_100_MS);
        }



        public override void Destroy()
        {
            SingletonBase<TickProvider>.Instance.Remove(OnTick, TickProvider.INTERVAL_100_MS);
            base.Destroy();
        }



        /// <summary>
        /// Runs every 100 ms. Until an order is set it leaves the notice unchanged, so the notice
        /// stays at its initial Visible value.
        /// </summary>
        protected virtual void OnTick(object sender, EventArgs e)
        {
            if(ConfiguredOrder == null)
            {
                return;
            }

            if((ConfiguredOrder as OrderConfigurable)?.HasTooManyJaws == true)
            {
                FileMergeNotificationVisibility = Visibility.Visible;
            }
            else
            {
                FileMergeNotificationVisibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Starts as Visible and is corrected on the first tick after an order is present.
        /// </summary>
        private Visibility _FileMergeNotificationVisibility = Visibility.Visible;
        public Visibility FileMergeNotificationVisibility
        {
            get => _FileMergeNotificationVisibility;
            protected set => SetProperty(ref _FileMergeNotificationVisibility, value);
        }

    }
}
