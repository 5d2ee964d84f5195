/*
 * Case data for bug, feature and inquiry reports; unlike the crash details it carries an Area and
 * no stack trace.
 */
namespace Photon.Web.Api.Client
{
    public class CustomerCaseDetails : ICustomerDetailsCase, IPlatformCase
    {
        public string Area { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerName { get; set; }
        public string Platform { get; set; }
        public string Project { get; set; }
        public string UserComment { get; set; }
        public string Version { get; set; }
    }
}
