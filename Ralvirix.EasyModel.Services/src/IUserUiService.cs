/*
 * Declares UI entry points for starting the login flow and for placing an order, optionally with
 * target files.
 */
using System.Collections.Generic;
using Ralvirix.EasyModel.Models;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Services {
    public interface IUserUiService
    {
        void StartLogin();
        void OrderOrder(OrderMinimum order, IEnumerable<TargetFile> targetFiles = null);
    }
}
