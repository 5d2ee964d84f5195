/*
 * Plain data object for account settings; Newtonsoft.Json attributes pin each property to a fixed
 * camelCase JSON key, so renaming a property leaves the wire format unchanged.
 */
using Newtonsoft.Json;


namespace Photon.Web.Api.Client
{
  public class AccountDetails
  {
    [JsonProperty("accountingEmail")]
    public string AccountingEmail { get; set; }
    [JsonProperty("company")]
    public string Company { get; set; }
    [JsonProperty("email")]
    public string Email { get; set; }
    /// <summary>
    /// These three flags are separate booleans and stay false when their keys are absent from the
    /// JSON.
    /// </summary>
    [JsonProperty("emailAnnouncements")]
    public bool EmailAnnouncements { get; set; }
    [JsonProperty("emailCharges")]
    public bool EmailCharges { get; set; }
    [JsonProperty("emailPayments")]
    public bool EmailPayments { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("password")]
    public string Password { get; set; }
  }
}
