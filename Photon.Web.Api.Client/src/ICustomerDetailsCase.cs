/*
 * Customer contact fields that both case detail classes implement.
 */
namespace Photon.Web.Api.Client
{
    public interface ICustomerDetailsCase
    {
        string CustomerEmail { get; }
        string CustomerName { get; }
    }
}
