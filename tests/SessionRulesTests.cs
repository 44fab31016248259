/*
 * Checks rules that need no server: the factory's type matching and how sessions build their
 * credentials.
 */
namespace CalveNex.Tools.Transport.Tests
{
  using System;
  using System.Net;
  using CalveNex.Tools.Transport.FTP;
  using CalveNex.Tools.Transport.HTTP;
  using CalveNex.Tools.Transport.SMTP;
  using Xunit;

  public sealed class SessionRulesTests
  {
    #region Tests
    [Fact]
    public void FactoryGivesNullForASessionOfAnotherType()
    {
      // Each factory method returns null rather than throwing when the session is of another type
      // or null.
      Assert.Null(TransportManagerFactory.CreateFTPManager(new HTTPSession()));
      Assert.Null(TransportManagerFactory.CreateSMTPManager(new FTPSession()));
      Assert.Null(TransportManagerFactory.CreateHTTPManager(new SMTPSession()));
      Assert.Null(TransportManagerFactory.CreateFTPManager(null));
    }

    [Fact]
    public void CredentialsAreExplicitOnlyWhenUserAndPasswordAreSet()
    {
      // The same credential rules are checked for FTP and HTTP sessions through their shared
      // TransportSession base.
      TransportSession[] sessions = { new FTPSession(), new HTTPSession() };

      foreach (TransportSession session in sessions)
      {
        Assert.Same(CredentialCache.DefaultNetworkCredentials, session.Credentials);

        session.Password = "secret";
        // Setting only the password gives a plain credential with user anonymous and an empty
        // domain.
        NetworkCredential plain = Assert.IsType<NetworkCredential>(session.Credentials);
        Assert.Equal(new[] { "anonymous", "secret", "" }, new[] { plain.UserName, plain.Password, plain.Domain });

        session.Domain = "corp";
        Assert.Equal("corp", ((NetworkCredential)session.Credentials).Domain);

        // An empty user name falls back to the default credentials although a password is still
        // set.
        session.Username = String.Empty;
        Assert.Same(CredentialCache.DefaultNetworkCredentials, session.Credentials);
      }
    }
    #endregion
  }
}
