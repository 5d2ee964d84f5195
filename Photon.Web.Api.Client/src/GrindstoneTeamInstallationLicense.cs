/*
 * One installation license record; a null limit or date means unset.
 */
using System;


namespace Photon.Web.Api.Client
{
  public class GrindstoneTeamInstallationLicense
  {
    public int? ConnectedPeopleLimit { get; set; }
    public DateTime? End { get; set; }
    public Guid? Id { get; set; }
    public DateTime? Start { get; set; }
  }
}
