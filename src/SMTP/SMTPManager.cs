/*
 * Sends one email per Send call through SmtpClient over the network, built from the fields of an
 * SMTPSession; Receive does nothing. The message, its attachments and the client are disposed when
 * Send returns.
 */
namespace CalveNex.Tools.Transport.SMTP
{
  using System;
  using System.Net;
  using System.Net.Mail;
  using System.Net.Mime;

  [Serializable]
  public class SMTPManager : TransportManager
  {
    #region Constructors

    public SMTPManager()
    {
      return;
    }

    public SMTPManager(TransportSession session) 
      : base(session)
    {
      return;
    }

    protected override void Initialise()
    {
      return;
    }

    protected override void Uninitialise()
    {
      return;
    }
    #endregion

    #region Public Methods

    public override void Send()
    {
      SMTPSession session = (this.mCurrentSession as SMTPSession);

      if (session != null)
      {
        using (MailMessage message = new MailMessage(session.From, session.To, session.Subject, session.Body))
        {
          if (session.Attachments != null && session.Attachments.Count > 0)
          {
            foreach (Attachment attachment in session.Attachments)
            {
              // attachments are added to the attachments of the MailMessage object, which disposes
              // them
              message.Attachments.Add(attachment);
            }
          }

          using (SmtpClient client = new SmtpClient(session.Server))
          {
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            // The session's port defaults to 25.
            client.Port = session.Port;

            // For an SMTPSession, Credentials comes from the base session, which returns
            // DefaultNetworkCredentials or a NetworkCredential, so the cast yields a
            // NetworkCredential.
            if (session.Credentials != null)
            {
              client.Credentials = (session.Credentials as NetworkCredential);
            }
            else
            {
              client.UseDefaultCredentials = true;
            }

            // Send throws on delivery failure, and the using blocks still dispose the client,
            // message and attachments.
            client.Send(message);
          }
        }
      }

      return;
    }

    public override void Receive()
    {
      return;
    }
    #endregion
  }


}
