namespace Photon.Web.Api.Client
{
  /// <summary>
  /// Sign-up payload; the same email and password later sign in.
  /// </summary>
  public class NewAccount
  {
    public string Email { get; set; }
    public string Password { get; set; }
  }
}
