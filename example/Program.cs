/*
 * Parses the first argument as a transport name, builds the matching session from the remaining
 * positional arguments, gets a manager from TransportManagerFactory and prints what the call
 * returns. Main sets the exit code: 0 on success, 1 when a call throws (the message goes to
 * standard error), and 2 when the arguments fit no branch or RunFTP meets an unknown action.
 */
namespace CalveNex.Tools.Transport.Example
{
  using System;
  using System.Linq;
  using System.Net.Mail;
  using CalveNex.Tools.Transport.FTP;
  using CalveNex.Tools.Transport.HTTP;
  using CalveNex.Tools.Transport.SMTP;

  /// <summary>
  /// Runs one transport job per command and prints what the call returns.
  /// </summary>
  public static class Program
  {
    #region Private Constants
    private const String _USAGE = "usage: ftp SERVER[:PORT] SERVERPATH USER PASSWORD upload|download|list|details|delete|validate [FILE...]\n"
      + "       http URL METHOD\n"
      + "       smtp SERVER PORT FROM TO SUBJECT BODY [ATTACHMENT...]";
    #endregion

    #region Public Static Methods
    public static Int32 Main(String[] args)
    {
      Int32 result = 0;

      try
      {
        // Six arguments is the least an FTP job needs: name, server, path, user, password and
        // action; anything after the action is taken as the file list.
        if (args.Length >= 6 && args[0] == "ftp")
        {
          result = Program.RunFTP(args);
        }
        else if (args.Length == 3 && args[0] == "http" && Enum.IsDefined(typeof(WebMethods), args[2]))
        {
          // Reached only when args[2] is exactly the name of a WebMethods member, as
          // Enum.IsDefined checks a string case-sensitively, so the Enum.Parse in RunHTTP cannot
          // fail.
          result = Program.RunHTTP(args);
        }
        else if (args.Length >= 7 && args[0] == "smtp" && Int32.TryParse(args[2], out Int32 port))
        {
          // The session constructor takes the recipients (args[4]) before the sender (args[3]);
          // each argument from the eighth on is opened as a file attachment, and a port that does
          // not parse sends the command to the usage branch instead.
          SMTPSession session = new SMTPSession(args[1], args[4], args[3], args[5], args[6], args.Skip(7).Select(file => new Attachment(file)).ToArray(), port);

          TransportManagerFactory.CreateSMTPManager(session).Send();
          Console.WriteLine("sent");
        }
        else
        {
          result = 2;
        }
      }
      catch (Exception exception)
      {
        Console.Error.WriteLine(exception.Message);
        result = 1;
      }

      // Checked after the try block so that a 2 returned from RunFTP for an unknown action prints
      // the usage text just as a wrong argument count does.
      if (result == 2)
      {
        Console.Error.WriteLine(_USAGE);
      }

      return result;
    }
    #endregion

    #region Private Static Methods
    private static Int32 RunFTP(String[] args)
    {
      Int32 result = 0;

      FTPSession session = new FTPSession(args[1], args[2], args[3], args[4]);
      session.TransferFilenames.AddRange(args.Skip(6));

      FTPManager manager = TransportManagerFactory.CreateFTPManager(session);

      switch (args[5])
      {
        case "upload":
          manager.Send();
          Console.WriteLine("uploaded");
          break;
        case "download":
          manager.Receive();
          Console.WriteLine("downloaded");
          break;
        case "list":
          Console.WriteLine(String.Join(Environment.NewLine, manager.GetFileList()));
          break;
        case "details":
          Console.WriteLine(String.Join(Environment.NewLine, manager.GetFilesDetailList()));
          break;
        case "delete":
          foreach (String fileName in session.TransferFilenames)
          {
            manager.DeleteFile(fileName);
          }
          Console.WriteLine("deleted");
          break;
        case "validate":
          Console.WriteLine(manager.ValidateTransfer());
          break;
        default:
          result = 2;
          break;
      }

      return result;
    }

    private static Int32 RunHTTP(String[] args)
    {
      HTTPSession session = new HTTPSession(args[1], (WebMethods)Enum.Parse(typeof(WebMethods), args[2]));

      using (HTTPManager manager = TransportManagerFactory.CreateHTTPManager(session))
      {
        manager.Send();
        manager.Receive();

        Console.WriteLine((Int32)manager.Response.StatusCode);
        Console.WriteLine(manager.GetResponseString);
      }

      return 0;
    }
    #endregion
  }
}
