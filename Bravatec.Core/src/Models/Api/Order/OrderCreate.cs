/*
 * Order header with Base's fields only, without OrdersId.
 */
namespace Bravatec.Core.Models.Api.Order
{
    public class OrderCreate : Base
    {
    }
}
