/*
 * Platform field shared by both case detail classes.
 */
namespace Photon.Web.Api.Client
{
    public interface IPlatformCase
    {
        string Platform { get; }
    }
}
