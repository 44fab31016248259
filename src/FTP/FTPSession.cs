/*
 * Holds the FTP-specific settings that FTPManager reads for every request: the server path,
 * transfer mode, keep-alive setting, overwrite choice and list of files to move. The server,
 * credentials and proxy come from the base session.
 */
namespace CalveNex.Tools.Transport.FTP
{
  using System;
  using System.Collections.Generic;

  [Serializable]
  public class FTPSession : TransportSession
  {
    #region Private Fields

    /// <summary>
    /// False by default, which FtpWebRequest treats as an ASCII-mode transfer.
    /// </summary>
    private Boolean mBinaryTransfer = false;
    /// <summary>
    /// False by default, so each FtpWebRequest closes its control connection after the request.
    /// </summary>
    private Boolean mKeepConnectionAlive = false;
    private String mFTPServerPath = String.Empty;
    /// <summary>
    /// Entries are local paths; only their file name part is used on the server.
    /// </summary>
    private List<String> mFTPTransferFilenames = new List<string>();
    /// <summary>
    /// True by default, so Upload sends every file without first listing the server.
    /// </summary>
    private Boolean mFTPOverwiteTarget = true;

    #endregion

    #region Constructors

    public FTPSession()
    {
      return;
    }

    /// <summary>
    /// The user and password go to the base session; with an empty password its Credentials falls
    /// back to the default network credentials.
    /// </summary>
    public FTPSession(String ftpServerIP, String ftpServerPath, String ftpUserId, String ftpPassword)
      : base(ftpServerIP, ftpUserId, ftpPassword)
    {
      this.mFTPServerPath = ftpServerPath;

      return;
    }

    public FTPSession(String ftpServerIP, String ftpServerPath, String ftpUserId, String ftpPassword, Boolean ftpOverwiteTarget)
      : this(ftpServerIP, ftpServerPath, ftpUserId, ftpPassword)
    {
      this.mFTPOverwiteTarget = ftpOverwiteTarget;

      return;
    }

    #endregion

    #region Public Properties
    public String ServerPath
    {
      get
      {
        return this.mFTPServerPath;
      }
      set
      {
        this.mFTPServerPath = value;

        return;
      }
    }

    public Boolean UseBinary
    {
      get
      {
        return this.mBinaryTransfer;
      }
      set
      {
        this.mBinaryTransfer = value;

        return;
      }
    }

    public Boolean KeepAlive
    {
      get
      {
        return this.mKeepConnectionAlive;
      }
      set
      {
        this.mKeepConnectionAlive = value;

        return;
      }
    }

    public List<String> TransferFilenames
    {
      get
      {
        return this.mFTPTransferFilenames;
      }
      set
      {
        this.mFTPTransferFilenames = value;

        return;
      }
    }

    /// <summary>
    /// Builds an ftp URI naming SampleFile.txt, with a slash on each side of the server path,
    /// whereas the managers join Server and ServerPath directly.
    /// </summary>
    public Uri URI
    {
      get
      {
        return new Uri(@"ftp://" + this.mServerIP + @"/" + this.mFTPServerPath + @"/SampleFile.txt");
      }
    }

    public Boolean OverwiteTarget
    {
      get
      {
        return this.mFTPOverwiteTarget;
      }
      set
      {
        this.mFTPOverwiteTarget = value;

        return;
      }
    }

    #endregion
  }
}
