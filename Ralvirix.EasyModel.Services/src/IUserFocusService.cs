/*
 * Declares how the user's focus on orders is tracked: starting, looking up and stopping edit
 * processes per order, plus editing and selecting an order.
 */
using Ralvirix.EasyModel.Models;

namespace Ralvirix.EasyModel.Services
{
    public interface IUserFocusService
    {
        OrderEditProcess StartNewOrderEditProcess(OrderBase pFor);
        OrderEditing OrderEditingInfo { get; }
        void EditOrder(OrderBase p);
        void SelectOrder(OrderBase p);
        void StopOrderEditProcess(OrderEditProcess p);
        OrderEditProcess OrderToProcess(OrderBase p);
    }
}
