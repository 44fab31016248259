/*
 * Starts a netDumbster SMTP server on a free loopback port and sends one mail through SMTPManager,
 * then checks recipients, subject, body and attachment as the server received them.
 */
namespace CalveNex.Tools.Transport.Tests
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Net.Mail;
  using System.Text;
  using System.Threading;
  using CalveNex.Tools.Transport.SMTP;
  using netDumbster.smtp;
  using Xunit;

  /// <summary>
  /// Hosts a netDumbster SMTP server on 127.0.0.1 for the test.
  /// </summary>
  public sealed class SMTPManagerTests : IDisposable
  {
    #region Private Fields
    private readonly Int32 mPort = FTPManagerTests.FreePort();
    private readonly SimpleSmtpServer mServer;
    #endregion

    #region Constructors
    public SMTPManagerTests()
    {
      this.mServer = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(this.mPort).Build();

      return;
    }

    public void Dispose()
    {
      this.mServer.Stop();

      return;
    }
    #endregion

    #region Tests
    [Fact]
    public void SendDeliversOneMailWithItsAttachmentToEveryAddress()
    {
      Attachment attachment = new Attachment(new MemoryStream(Encoding.ASCII.GetBytes("attached")), "note.txt");
      // Two recipients go in one comma-separated string; the constructor takes recipients before
      // the sender.
      SMTPSession session = new SMTPSession("127.0.0.1", "a@example.test, b@example.test", "me@example.test", "Hello", "Body text", new[] { attachment }, this.mPort);

      TransportManagerFactory.CreateSMTPManager(session).Send();

      // The mail may reach the server's count after Send returns, so the test polls every 100 ms
      // for up to 50 rounds, about five seconds, before asserting.
      for (Int32 wait = 0; wait < 50 && this.mServer.ReceivedEmailCount == 0; wait++)
      {
        Thread.Sleep(100);
      }

      // Exactly one message is expected even though it has two recipients.
      SmtpMessage mail = Assert.Single(this.mServer.ReceivedEmail);
      Assert.Equal(new[] { "a@example.test", "b@example.test" }, mail.ToAddresses.Select(address => address.Address).OrderBy(address => address));
      Assert.Equal("Hello", mail.Subject);
      Assert.Contains(mail.MessageParts, part => part.BodyData.Contains("Body text"));
      // The attachment part is found by its file name in the part headers and by its exact body
      // text.
      Assert.Contains(mail.MessageParts, part => part.HeaderData.Contains("note.txt") && part.BodyData == "attached");
    }
    #endregion
  }
}
