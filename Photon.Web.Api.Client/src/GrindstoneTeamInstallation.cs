/*
 * Records one installation's device signature and network endpoint; ushort limits Port to 0–65535.
 */
using System;


namespace Photon.Web.Api.Client
{
  public class GrindstoneTeamInstallation
  {
    public string DeviceSignature { get; set; }
    public Guid? Id { get; set; }
    public string IpAddress { get; set; }
    public ushort Port { get; set; }
  }
}
