/*
 * Holds one license record; every property can be null when unset.
 */
using System;


namespace Photon.Web.Api.Client
{
  public class GrindstoneProLicense
  {
    public DateTime? End { get; set; }
    public string HardwareSignature { get; set; }
    public Guid? Id { get; set; }
    public DateTime? Start { get; set; }
  }
}
