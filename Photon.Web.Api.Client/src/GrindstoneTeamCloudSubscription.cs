/*
 * Describes one subscription and the admins attached to it.
 */
using System;
using System.Collections.Generic;

namespace Photon.Web.Api.Client
{
  public class GrindstoneTeamCloudSubscription
  {
    public Guid? Id { get; set; }
    public string Login { get; set; }
    public string Name { get; set; }
    public string Status { get; set; }
    /// <summary>
    /// Stays null unless assigned, so check before enumerating.
    /// </summary>
    public IEnumerable<GrindstoneTeamCloudSubscriptionAdmin> Admins { get; set; }
  }
}
