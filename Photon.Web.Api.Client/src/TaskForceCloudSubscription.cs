/*
 * Plain settable record of an optional Guid ID, a name and a status string.
 */
using System;


namespace Photon.Web.Api.Client
{
  public class TaskForceCloudSubscription
  {
    public Guid? Id { get; set; }
    public string Name { get; set; }
    public string Status { get; set; }
  }
}
