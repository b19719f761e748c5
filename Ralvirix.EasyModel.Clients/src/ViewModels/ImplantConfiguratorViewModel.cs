/*
 * Dialog that edits one implant for one tooth spot. The opener passes an implant and the spot
 * under the PARAMETER_ keys. The dialog shows the spot's name and closes with OK, returning the
 * same implant object, only after its validation reports no error. A property-change subscription
 * made on opening switches Mode whenever the manufacturer changes, and it is removed again when
 * the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using prirotra.DotNet;
using Prism.Commands;
using Prism.Services.Dialogs;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment.Models;
using Ralvirix.Environment.Mvvm;


namespace Ralvirix.EasyModel.Clients.ViewModels {
    public class ImplantConfiguratorViewModel : ViewModelBase, IDialogAware{


        [SuppressMessage("ReSharper", "NotAccessedField.Global")]
        public static int MODE_KNOWN_DETAILS = 0;

        [SuppressMessage("ReSharper", "NotAccessedField.Global")]
        public static int MODE_UNKNOWN_DETAILS = 1;


        /// <summary>
        /// Parameter keys shared with the opener, DentalNotationViewModel, for both the input and
        /// the OK result.
        /// </summary>
        public const string PARAMETER_TOOTH_SPOT = "spot";
        public const string PARAMETER_IMPLANT = "implant";


        private Implant _ConfiguredImplant;
        public Implant ConfiguredImplant
        {
            get => _ConfiguredImplant;
            set { SetProperty(ref _ConfiguredImplant, value); }
        }


        private string _ToothSpotName;
        public string ToothSpotName
        {
            get => _ToothSpotName;
            set { SetProperty(ref _ToothSpotName, value); }
        }


        /// <summary>
        /// Switched to MODE_UNKNOWN_DETAILS only while the manufacturer is an AnyOtherManufacturer.
        /// </summary>
        private int _Mode = MODE_KNOWN_DETAILS;

        public int Mode
        {
            get => _Mode;
            protected set => SetProperty(ref _Mode, value);
        }


        DelegateCommand _CmdConfirm;
        public DelegateCommand CmdConfirm => _CmdConfirm ?? (_CmdConfirm = new DelegateCommand(ExecCmdConfirm));


        public ImplantConfiguratorViewModel()
        {
        }


        /// <summary>
        /// Starts validation and reads Error. On an error it returns early with validation still
        /// running and the dialog still open; otherwise it stops validation and closes.
        /// </summary>
        void ExecCmdConfirm()
        {
            ConfiguredImplant.StartValidation();

            if(!string.IsNullOrEmpty(ConfiguredImplant.Error))
            {
                return;
            }
            ConfiguredImplant.StopValidation();

            var lResult = new DialogResult(ButtonResult.OK);
            lResult.Parameters.Add(PARAMETER_IMPLANT, ConfiguredImplant);
            RequestClose?.Invoke(lResult);
        }




        public string Title => Strings.OrderConfigurator_ImplantDialogue_Header;

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            ConfiguredImplant.Unsubscribe(OnImplantPropertyChanged);
        }


        public void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                ToothSpot lSpot = null;
                Implant lImplant = null;

                ErrorHandling.Require(parameters.TryGetValue<ToothSpot>(PARAMETER_TOOTH_SPOT, out lSpot), "get PARAMETER_TOOTH_SPOT successful");
                ErrorHandling.Require(parameters.TryGetValue<Implant>(PARAMETER_IMPLANT, out lImplant), "get PARAMETER_IMPLANT successful");

                ConfiguredImplant = lImplant;
                ToothSpotName = lSpot.Name;

                ConfiguredImplant.Subscribe(OnImplantPropertyChanged, true);
            }
            catch (Exception e)
            {
                e.DealMessageError();
                // Closing with a null result makes the opener's callback treat it as not OK, so
                // the opener keeps its current implant.
                RequestClose?.Invoke(null);
            }
        }


        /// <summary>
        /// Reacts to Manufacturer changes only; changes to any other implant property leave Mode as
        /// it is.
        /// </summary>
        void OnImplantPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.Is(nameof(Implant.Manufacturer)))
            {
                if(ConfiguredImplant.Manufacturer is AnyOtherManufacturer)
                {
                    Mode = MODE_UNKNOWN_DETAILS;
                }
                else
                {
                    Mode = MODE_KNOWN_DETAILS;
                }
            }
        }

    }
}
