/*
 * Login dialog that either logs in with the customer and invoice numbers held in Auth or skips
 * login, and closes with OK in both cases. A two-value state guards the login so that it cannot
 * run twice at once, and CmdLogin is disabled while a login is in progress. Opening the dialog
 * with the quickstart parameter set to true starts the login at once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using prirotra.DotNet;
using prirotra.Wpf;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment.Mvvm;
using Ralvirix.Environment.Services;
using Ralvirix.Models;


namespace Ralvirix.EasyModel.Clients.ViewModels {
    public class LoginDialogueViewModel : ViewModelBase, IDialogAware{


        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public const string PARAM_LOGIN_IMMEDIATELY = "quickstart";


        private Preferences _Preferences;

        public Preferences Preferences
        {
            get => _Preferences;
            protected set => SetProperty(ref _Preferences, value);
        }


        DelegateCommand _CmdLogin;
        public DelegateCommand CmdLogin => _CmdLogin ?? (_CmdLogin = new DelegateCommand(ExecCmdLogin, CanExecCmdLogin));

        



        DelegateCommand _CmdSkip;
        public DelegateCommand CmdSkip => _CmdSkip ?? (_CmdSkip = new DelegateCommand(Skip));

        protected void Skip()
        {
            // Skipping still closes with OK, so the opener cannot tell a skip from a successful
            // login by the button result.
            _UserService.SkipLogin(Auth);
            _ButtonResult = ButtonResult.OK;

            RequestClose?.Invoke(new DialogResult(_ButtonResult));
        }





        protected IUserService _UserService;

        /// <summary>
        /// ENTERING_DATA allows a login; LOGGING_IN blocks CmdLogin until the attempt fails or the
        /// dialog closes.
        /// </summary>
        protected eState   _State            = eState.ENTERING_DATA;
        protected ButtonResult  _ButtonResult = ButtonResult.Cancel;





        readonly ILicenseService _LicenseService;




        public Authentication Auth { get; }


       




        public LoginDialogueViewModel(IUserService userService, ILicenseService licenseService)
        {
            _UserService = userService;
            _LicenseService = licenseService;
            // Prefilled from the stored authentication info, so the fields show the last numbers
            // used.
            Auth = new Authentication()
            {
                CustomerNumber = _UserService.AuthenticationInfo.CustomerNumber,
                InvoiceNumber = _UserService.AuthenticationInfo.InvoiceNumber
            };
        }





        protected virtual void ExecCmdLogin()
        {
            StartLogin();
        }


        private bool CanExecCmdLogin()
        {
            return ! ( _State == eState.LOGGING_IN );
        }



        protected enum eState: int
        {
            ENTERING_DATA = 0,
            LOGGING_IN = 1
        }






        


        protected async void StartLogin()
        {
            // Guards against re-entry, for example a quickstart login followed by a click, because
            // CanExecute alone does not stop a direct call.
            if (_State != eState.ENTERING_DATA)
                return;

            _State = eState.LOGGING_IN;
            CmdLogin.RaiseCanExecuteChanged();


            BlockingOperationIndication.Do();
            await _UserService.LoginAsync(Auth);
            _UserService.AuthenticationInfo.ValidateOnce();

            // A failed login returns to ENTERING_DATA and re-enables the command; the dialog stays
            // open so the user can correct the input.
            if(!string.IsNullOrEmpty(_UserService.AuthenticationInfo.Error))
            {
                _State = eState.ENTERING_DATA;
                CmdLogin.RaiseCanExecuteChanged();
                return;
            }

            _ButtonResult = ButtonResult.OK;
            RequestClose?.Invoke(new DialogResult(_ButtonResult));
        }


        public event Action<IDialogResult> RequestClose;
        public string Title => "Login";


        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }


        public void OnDialogOpened(IDialogParameters parameters)
        {
            Preferences = _UserService.Preferences;
            // A null parameter set or a missing or false flag makes the comparison false, so the
            // login then waits for the user.
            if (parameters?.GetValue<bool>(PARAM_LOGIN_IMMEDIATELY) == true)
            {
                CmdLogin.Execute();
            }
        }
    }
}
