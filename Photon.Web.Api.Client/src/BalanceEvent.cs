using System;


namespace Photon.Web.Api.Client
{
  /// <summary>
  /// One charge or payment in the account's billing history.
  /// </summary>
  public class BalanceEvent
  {
    public decimal Amount { get; set; }
    public Guid? Id { get; set; }
    public DateTime Instant { get; set; }
  }
}
