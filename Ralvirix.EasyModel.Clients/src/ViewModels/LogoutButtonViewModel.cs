/*
 * Drives a logout button whose command is enabled only while the user service reports an
 * authenticated user. It re-evaluates that state whenever IsAuthenticated changes on the
 * authentication info, using a handler attached in the constructor and detached in Destroy. Both
 * the logout command and the Loaded command start the login flow of the user UI service.
 */
using Prism.Mvvm;
using Prism.Commands;
using Ralvirix.EasyModel.Services;
using System.ComponentModel;
using Prism.Events;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Mvvm;
using Ralvirix.Models;
using Ralvirix.UiShared;


namespace Ralvirix.EasyModel.Clients.ViewModels {
	public class LogoutButtonViewModel : ViewModelBase
    {
        private DelegateCommand logoutCommand;
        private DelegateCommand _CmdLoaded;

        public DelegateCommand LogoutCommand => 
            logoutCommand ?? 
                (logoutCommand = new DelegateCommand(ExecLogoutCommand,CanExecLogoutCommand));

        protected IUserService _userService;
        protected IEventAggregator _EventAggregator;
        protected IUserUiService _userUiService;


        protected virtual void ExecLogoutCommand()
        {
            // Logging out is handled by starting the login flow again through the UI service.
            _userUiService.StartLogin();
        }


        protected virtual bool CanExecLogoutCommand()
        {
            // Read live on each query; the button updates only when RaiseCanExecuteChanged is
            // called from OnAuthPropertyChanged.
            return _userService.AuthenticationInfo.IsAuthenticated;
        }




        public DelegateCommand CmdLoaded => _CmdLoaded ?? (_CmdLoaded = new DelegateCommand(ExecCmdLoaded));


        public LogoutButtonViewModel(IUserService userService, IUserUiService userUiService, IEventAggregator eventAggregator)
		{
            _userService = userService;
            _EventAggregator = eventAggregator;
            _userUiService = userUiService;
            // Attaches to a shared authentication object that outlives this view model, so the
            // handler must be detached in Destroy.
            _userService.AuthenticationInfo.PropertyChanged += OnAuthPropertyChanged;
        }


        void ExecCmdLoaded()
        {
            _userUiService.StartLogin();
        }


        public override void Destroy()
        {
            _userService.AuthenticationInfo.PropertyChanged -= OnAuthPropertyChanged;
            base.Destroy();
        }
        private void OnAuthPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters by property name, so other authentication changes do not re-query
            // CanExecute.
            if (e.PropertyName == nameof(Authentication.IsAuthenticated))
            {
                LogoutCommand.RaiseCanExecuteChanged();
            }
        }
	}
}
