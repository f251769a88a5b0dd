/*
 * Line item with OrdersItemBase's fields only, without stored ids.
 */
namespace Bravatec.Core.Models.Api.Order
{
    public class OrdersItemCreate : OrdersItemBase
    {
    }
}
