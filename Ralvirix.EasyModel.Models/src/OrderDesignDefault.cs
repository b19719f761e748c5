/*
 * Declares an order design that keeps every behaviour of OrderPrintCreatable unchanged.
 */
namespace Ralvirix.EasyModel.Models
{
	public class OrderDesignDefault : OrderPrintCreatable
	{
	}
}
