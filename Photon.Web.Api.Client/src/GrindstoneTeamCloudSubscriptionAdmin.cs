/*
 * Plain settable record of an email, an optional Guid ID and a name.
 */
using System;


namespace Photon.Web.Api.Client
{
  public class GrindstoneTeamCloudSubscriptionAdmin
  {
    public string Email { get; set; }
    public Guid? Id { get; set; }
    public string Name { get; set; }
  }
}
