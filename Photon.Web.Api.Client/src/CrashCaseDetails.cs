/*
 * Crash report data (customer contact, platform, project, version, stack trace and comment) that
 * Support.CrashAsync posts as JSON.
 */
namespace Photon.Web.Api.Client
{
    public class CrashCaseDetails : ICustomerDetailsCase, IPlatformCase
    {
        public string CustomerEmail { get; set; }
        public string CustomerName { get; set; }
        public string Platform { get; set; }
        public string Project { get; set; }
        public string StackTrace { get; set; }
        public string UserComment { get; set; }
        public string Version { get; set; }
    }
}
