using System.Linq;
using Prism.Events;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Events;

namespace Ralvirix.EasyModel.Services
{
    /// <summary>
    /// Owns the one editing session: the open edit processes (one per order), the active one and
    /// the selected order.
    /// </summary>
    public class UserFocusService : IUserFocusService
    {
        public OrderEditing OrderEditingInfo { get; } = new OrderEditing();

        public UserFocusService(IEventAggregator eventAggregator)
        {
            // The orders of the customer who leaves must not stay open for the next one.
            eventAggregator.GetEvent<ObliterateConfidentialData>().Subscribe(OnObliterateConfidentialData);
        }

        /// <summary>
        /// The process asks to be stopped through its StopRequest (e.g. the editor's save button).
        /// </summary>
        public OrderEditProcess StartNewOrderEditProcess(OrderBase pFor)
        {
            var process = new OrderEditProcess(pFor);
            process.StopRequest += StopOrderEditProcess;
            OrderEditingInfo.Processes.Add(process);
            return process;
        }

        /// <summary>
        /// Re-uses the order's open process. The order is set before the process, because the
        /// process change makes the views read both.
        /// </summary>
        public void EditOrder(OrderBase p)
        {
            var process = OrderToProcess(p) ?? StartNewOrderEditProcess(p);
            OrderEditingInfo.ActiveOrder = p;
            OrderEditingInfo.ActiveProcess = process;
        }

        public void SelectOrder(OrderBase p)
        {
            OrderEditingInfo.ActiveOrder = p;
        }

        /// <summary>
        /// Null is allowed (an order without a process). Leaving the active process lets the
        /// listeners of ActiveProcessWillChange save its order first.
        /// </summary>
        public void StopOrderEditProcess(OrderEditProcess p)
        {
            if (p == null) return;
            if (OrderEditingInfo.ActiveProcess == p)
            {
                OrderEditingInfo.ActiveProcess = null;
                OrderEditingInfo.ActiveOrder = null;
            }
            OrderEditingInfo.Processes.Remove(p);
            p.StopRequest -= StopOrderEditProcess;
            p.ClearCache();
        }

        public OrderEditProcess OrderToProcess(OrderBase p)
        {
            return OrderEditingInfo.Processes.FirstOrDefault(t => t.Order == p);
        }

        private void OnObliterateConfidentialData()
        {
            foreach (var process in OrderEditingInfo.Processes.ToArray())
            {
                StopOrderEditProcess(process);
            }
            OrderEditingInfo.ActiveOrder = null;
        }
    }
}
