/*
 * Holds the addresses, subject, body, port and attachments of one email for SMTPManager, on top of
 * the server and credentials of the base session. The constructors chain so that each longer form
 * sets its extra values after the shorter form has run. No single constructor sets credentials,
 * attachments and port together, so that combination needs the setters.
 */
namespace CalveNex.Tools.Transport.SMTP
{
  using System;
  using System.Net.Mail;
  using System.Net.Mime;
  using System.Collections.Generic;

  [Serializable]
  public class SMTPSession : TransportSession
  {
    #region Private Fields
    private String mEmailTo = String.Empty;
    private String mEmailFrom = String.Empty;
    private String mEmailSubject = String.Empty;
    private String mEmailBody = String.Empty;
    /// <summary>
    /// Stays 25 unless a constructor or the Port setter changes it.
    /// </summary>
    private Int32 mPortNumber = 25;
    /// <summary>
    /// Starts empty; the attachment constructors append to it.
    /// </summary>
    private List<Attachment> mEmailAttachments = new List<Attachment>();
    #endregion

    #region Constructors
    public SMTPSession()
    {
      return;
    }

    /// <summary>
    /// Keeps the base defaults of user "anonymous" and an empty password, so Credentials yields the
    /// default network credentials.
    /// </summary>
    public SMTPSession(String serverIP, String emailTo, String emailFrom, String emailSubject, String emailBody)
      : base(serverIP)
    {
      this.mEmailTo = emailTo;
      this.mEmailFrom = emailFrom;
      this.mEmailSubject = emailSubject;
      this.mEmailBody = emailBody;

      return;
    }

    /// <summary>
    /// With user and password both non-empty, an empty domain gives a NetworkCredential without a
    /// domain; if either is empty, Credentials gives the default network credentials.
    /// </summary>
    public SMTPSession(String serverIP, String emailTo, String emailFrom, String emailSubject, String emailBody, String emailUserId, String emailPassword, String domain)
      : base(serverIP, emailUserId, emailPassword, domain)
    {
      this.mEmailTo = emailTo;
      this.mEmailFrom = emailFrom;
      this.mEmailSubject = emailSubject;
      this.mEmailBody = emailBody;

      return;
    }

    public SMTPSession(String serverIP, String emailTo, String emailFrom, String emailSubject, String emailBody, String emailUserId, String emailPassword, String domain, Int32 port)
      : this(serverIP, emailTo, emailFrom, emailSubject, emailBody, emailUserId, emailPassword, domain)
    {
      this.mPortNumber = port;

      return;
    }

    /// <summary>
    /// A null array makes AddRange throw ArgumentNullException; an empty array leaves the list
    /// empty.
    /// </summary>
    public SMTPSession(String serverIP, String emailTo, String emailFrom, String emailSubject, String emailBody, Attachment[] emailAttachments)
      : this(serverIP, emailTo, emailFrom, emailSubject, emailBody)
    {
      this.mEmailAttachments.AddRange(emailAttachments);

      return;
    }

    public SMTPSession(String serverIP, String emailTo, String emailFrom, String emailSubject, String emailBody, Attachment[] emailAttachments, Int32 port)
      : this(serverIP, emailTo, emailFrom, emailSubject, emailBody, emailAttachments)
    {
      this.mPortNumber = port;

      return;
    }

    public SMTPSession(String serverIP, String emailTo, String emailFrom, String emailSubject, String emailBody, String emailUserId, String emailPassword, String domain, Attachment[] emailAttachments)
      : this(serverIP, emailTo, emailFrom, emailSubject, emailBody, emailUserId, emailPassword, domain)
    {
      this.mEmailAttachments.AddRange(emailAttachments);

      return;
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Passed to the MailMessage constructor as the recipient string, along with From, Subject and
    /// Body.
    /// </summary>
    public String To
    {
      get
      {
        return this.mEmailTo;
      }
      set
      {
        this.mEmailTo = value;

        return;
      }
    }

    public String From
    {
      get
      {
        return this.mEmailFrom;
      }
      set
      {
        this.mEmailFrom = value;

        return;
      }
    }

    public String Subject
    {
      get
      {
        return this.mEmailSubject;
      }
      set
      {
        this.mEmailSubject = value;

        return;
      }
    }

    public String Body
    {
      get
      {
        return this.mEmailBody;
      }
      set
      {
        this.mEmailBody = value;

        return;
      }
    }

    /// <summary>
    /// SMTPManager copies this value onto SmtpClient.Port on each Send.
    /// </summary>
    public Int32 Port
    {
      get
      {
        return this.mPortNumber;
      }
      set
      {
        this.mPortNumber = value;

        return;
      }
    }

    /// <summary>
    /// The same Attachment instances are added to the sent MailMessage, so they are shared with it
    /// and disposed with it after sending.
    /// </summary>
    public List<Attachment> Attachments
    {
      get
      {
        return this.mEmailAttachments;
      }
      // Replacing the list with null makes SMTPManager.Send skip attachments, because it checks
      // for null before iterating.
      set
      {
        this.mEmailAttachments = value;

        return;
      }
    }
    #endregion
  }


}
