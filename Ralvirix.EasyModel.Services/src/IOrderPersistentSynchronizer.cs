/*
 * Declares the persistence operations the application needs for orders: collecting input files,
 * writing scans, orders and output geometry, resolving folder and output paths, and producing a
 * debug description.
 */
using Ralvirix.EasyModel.Models;

namespace Ralvirix.EasyModel.Services
{
    public interface IOrderPersistentSynchronizer
    {
        void CollectFileSimple(OrderBase forOrder, string file);
        Scan[] WriteOutputGeometry(OrderPrintCreatable p);
        void WriteScan(OrderBase p, int typeId);
        void WriteOrder(OrderBase p);
        string OrderFolderPath(OrderBase p);
        string OrderOutputPath(OrderPrintCreatable p);
        string DebugOrder(OrderBase order);
    }
}
