/*
 * Declares the user session contract implemented by UserService: login online or offline, logout,
 * the loaded authentication, preferences and customer, the per-customer data folder and moving all
 * customer data.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;

namespace Ralvirix.EasyModel.Services
{
    public interface IUserService : INotifyPropertyChanged
    {
        string DataTransferAcceptanceText { get; }
        Authentication   AuthenticationInfo { get; }
        Preferences      Preferences { get; }
        Customer         CustomerInfo { get; }
        public Task LoginAsync(Authentication authentication);
        void SkipLogin(Authentication authentication);
        void Logout();
        string CustomerDataFolder { get; }
        void MoveAllCustomersData(string to);
    }
}
