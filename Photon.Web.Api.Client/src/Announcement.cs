/*
 * Plain data object for one announcement, with its identifier, timestamp, title and text.
 */
using System;


namespace Photon.Web.Api.Client
{
  public class Announcement
  {
    public Guid Id { get; set; }
    public DateTime Instant { get; set; }
    public string Text { get; set; }
    public string Title { get; set; }
  }
}
