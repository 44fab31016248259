/*
 * Creates the manager that matches a session's concrete type and returns null when the session is
 * null or of another type, so callers must check the result before use.
 */
namespace CalveNex.Tools.Transport
{
  using System;
  using CalveNex.Tools.Transport.FTP;
  using CalveNex.Tools.Transport.SMTP;
  using CalveNex.Tools.Transport.HTTP;

  [Serializable]
  public static class TransportManagerFactory
  {
    #region Public Static Methods

    public static FTPManager CreateFTPManager(TransportSession session)
    {
      FTPManager manager = null;

      // A subclass of FTPSession also passes the is test.
      if (session != null && session is FTPSession)
      {
        manager = new FTPManager(session);
      }

      return manager;
    }

    public static SMTPManager CreateSMTPManager(TransportSession session)
    {
      SMTPManager manager = null;

      if (session != null && session is SMTPSession)
      {
        manager = new SMTPManager(session);
      }

      return manager;
    }

    /// <summary>
    /// The HTTPManager constructor creates its request immediately, so an unusable Server fails
    /// here rather than at Send.
    /// </summary>
    public static HTTPManager CreateHTTPManager(TransportSession session)
    {
      HTTPManager manager = null;

      if (session != null && session is HTTPSession)
      {
        manager = new HTTPManager(session);
      }

      return manager;
    }

    #endregion
  }
}
