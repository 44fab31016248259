namespace CalveNex.Tools.Transport.FTP
{
  using System;
  using System.IO;
  using System.Net;
  using System.Collections.Generic;

  [Serializable]
  public sealed class FTPManager : TransportManager
  {
    #region Private Constants
    /// <summary>
    /// Chunk size in bytes for both copy loops; a 5000-byte file moves as 2048, 2048 and 904 bytes.
    /// </summary>
    private const Int32 _MAX_BUFFER = 2048;
    #endregion

    #region Constructors
    /// <summary>
    /// Leaves the session null, so every operation does nothing or gives an empty or false result
    /// until Session is set.
    /// </summary>
    public FTPManager()
    {
      return;
    }

    public FTPManager(TransportSession session) 
      : base(session)
    {
      return;
    }
    #endregion

    #region Public Methods

    public override void Send()
    {
      this.Upload();

      return;
    }

    public override void Receive()
    {
      this.Download();

      return;
    }
    
    /// <summary>
    /// Returns the raw ListDirectoryDetails lines unparsed, one array entry per line, blank lines
    /// included; each line's layout is whatever the server sends.
    /// </summary>
    public String[] GetFilesDetailList()
    {
      List<String> fileList = new List<String>();

      FTPSession session = (this.mCurrentSession as FTPSession);

      if (session != null && session.TransferFilenames != null)
      {
        this.mRequest = WebRequest.Create(new Uri(@"ftp://" + session.Server + session.ServerPath));

        FtpWebRequest ftpRequest = (this.mRequest as FtpWebRequest);

        if (ftpRequest != null)
        {
          ftpRequest.Credentials = session.Credentials;
          ftpRequest.UseBinary = session.UseBinary;
          ftpRequest.KeepAlive = session.KeepAlive;
          ftpRequest.Proxy = session.Proxy;

          ftpRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

          // A failed request throws from GetResponse and nothing is returned; the using blocks
          // close the reader and response on both paths.
          using (FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse())
          {
            using (StreamReader reader = new StreamReader(ftpResponse.GetResponseStream()))
            {
              String line = reader.ReadLine();

              while (line != null)
              {
                fileList.Add(line);
                line = reader.ReadLine();
              }

              reader.Close();
            }

            ftpResponse.Close();
          }
        }
      }

      return fileList.ToArray();
    }

    /// <summary>
    /// Lists bare names: blank lines are dropped and everything up to the last slash is cut, so a
    /// server line "in/a.txt" becomes "a.txt" while "a.txt" stays as is.
    /// </summary>
    public String[] GetFileList()
    {
      List<String> fileList = new List<String>();

      FTPSession session = (this.mCurrentSession as FTPSession);

      if (session != null && session.TransferFilenames != null)
      {
        this.mRequest = WebRequest.Create(new Uri(@"ftp://" + session.Server + session.ServerPath));

        FtpWebRequest ftpRequest = (this.mRequest as FtpWebRequest);

        if (ftpRequest != null)
        {
          ftpRequest.Credentials = session.Credentials;
          ftpRequest.UseBinary = session.UseBinary;
          ftpRequest.KeepAlive = session.KeepAlive;
          ftpRequest.Proxy = session.Proxy;

          ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;

          using (FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse())
          {
            using (StreamReader reader = new StreamReader(ftpResponse.GetResponseStream()))
            {
              String line = reader.ReadLine();

              while (line != null)
              {
                if (!String.IsNullOrEmpty(line))
                {
                  Int32 index = line.LastIndexOf(@"/");

                  if (index >= 0)
                  {
                    line = line.Substring(index + 1);
                  }

                  fileList.Add(line);
                }

                line = reader.ReadLine();
              }

              reader.Close();
            }

            ftpResponse.Close();
          }
        }
      }

      return fileList.ToArray();
    }

    public void DeleteFile(String fileName)
    {
      FTPSession session = (this.mCurrentSession as FTPSession);

      if (session != null && session.TransferFilenames != null)
      {
        this.mRequest = WebRequest.Create(new Uri(@"ftp://" + session.Server + session.ServerPath + @"/" + Path.GetFileName(fileName)));

        FtpWebRequest ftpRequest = (this.mRequest as FtpWebRequest);

        if (ftpRequest != null)
        {
          ftpRequest.Credentials = session.Credentials;
          ftpRequest.KeepAlive = session.KeepAlive;
          ftpRequest.Proxy = session.Proxy;

          ftpRequest.Method = WebRequestMethods.Ftp.DeleteFile;

          using (FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse())
          {
            using (Stream responseStream = response.GetResponseStream())
            {
              using (StreamReader reader = new StreamReader(responseStream))
              {
                // The response body is read to its end before the response is closed.
                reader.ReadToEnd();

                reader.Close();
              }

              responseStream.Close();
            }

            response.Close();
          }
        }
      }

      return;
    }

    /// <summary>
    /// True only when the file name part of every TransferFilenames entry equals some listed name;
    /// an empty listing gives false, even when TransferFilenames is empty. Matching is
    /// case-sensitive.
    /// </summary>
    public Boolean ValidateTransfer()
    {
      Boolean result = false;

      FTPSession session = (this.mCurrentSession as FTPSession);

      if (session != null && session.TransferFilenames != null)
      {
        String[] fileList = this.GetFileList();

        if (fileList != null && fileList.Length > 0)
        {
          // Counts transfer entries found in the listing; the break makes each entry count once at
          // most, while duplicate entries are each counted. With entries "C:\x\a.txt" and "b.txt"
          // and a listing of only "a.txt", match ends at 1 of 2, so the result is false.
          Int32 match = 0;

          foreach (String fileToTransfer in session.TransferFilenames)
          {
            foreach (String fileToMatch in fileList)
            {
              if (fileToMatch.Equals(Path.GetFileName(fileToTransfer)))
              {
                match++;
                break;
              }
            }
          }

          if (match == session.TransferFilenames.Count)
          {
            result = true;
          }
        }
      }

      return result;
    }
    #endregion

    #region Protected Methods
    protected override void Initialise()
    {
      return;
    }

    protected override void Uninitialise()
    {
      return;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Uploads the TransferFilenames entries in list order, each under its file name part, skipping
    /// any already listed on the server when OverwiteTarget is false. An exception from any entry
    /// stops the loop and leaves later files unsent.
    /// </summary>
    private void Upload()
    {
      FTPSession session = (this.mCurrentSession as FTPSession);

      if (session != null && session.TransferFilenames != null)
      {
        foreach (String fileToTransfer in session.TransferFilenames)
        {
          Boolean upload = true;

          if (!session.OverwiteTarget)
          {
            // The remote name list is fetched again for every file while overwriting is off.
            String[] targetServerFileList = this.GetFileList();

            if (targetServerFileList != null)
            {
              foreach (String targetFilename in targetServerFileList)
              {
                // Case-insensitive match of whole names, so "A.TXT" on the server skips "a.txt".
                if (targetFilename.ToLower().Equals(Path.GetFileName(fileToTransfer).ToLower()))
                {
                  upload = false;
                  break;
                }
              }
            }
          }

          if (upload)
          {
            this.mRequest = WebRequest.Create(new Uri(@"ftp://" + session.Server + session.ServerPath + @"/" + Path.GetFileName(fileToTransfer)));

            FtpWebRequest ftpRequest = (this.mRequest as FtpWebRequest);

            if (ftpRequest != null)
            {
              ftpRequest.Credentials = session.Credentials;
              ftpRequest.KeepAlive = session.KeepAlive;

              ftpRequest.UseBinary = session.UseBinary;
              
              ftpRequest.Proxy = session.Proxy;

              ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;

              FileInfo fileInfo = new FileInfo(fileToTransfer);

              // ContentLength is the local file size read up front; a missing local file throws
              // here before any data is sent.
              ftpRequest.ContentLength = fileInfo.Length;

              using (FileStream fileStream = File.OpenRead(fileToTransfer))
              {
                Int32 bytesRead = 0;
                Byte[] byteBuffer = new Byte[_MAX_BUFFER];

                using (Stream requestStream = ftpRequest.GetRequestStream())
                {
                  // Copies until Read returns 0, the end of the local file; each Write sends only
                  // the bytesRead prefix of the buffer.
                  bytesRead = fileStream.Read(byteBuffer, 0, _MAX_BUFFER);

                  while (bytesRead != 0)
                  {
                    requestStream.Write(byteBuffer, 0, bytesRead);

                    bytesRead = fileStream.Read(byteBuffer, 0, _MAX_BUFFER);
                  }

                  requestStream.Close();
                }

                fileStream.Close();
              }
            }
          }
        }
      }

      return;
    }

    /// <summary>
    /// Downloads each entry by its file name part and writes it to the entry's full local path, so
    /// "C:\in\a.txt" is fetched as a.txt and saved to C:\in\a.txt.
    /// </summary>
    private void Download()
    {
      FTPSession session = (this.mCurrentSession as FTPSession);

      if (session != null && session.TransferFilenames != null)
      {
        foreach (String fileToTransfer in session.TransferFilenames)
        {
          this.mRequest = WebRequest.Create(new Uri(@"ftp://" + session.Server + session.ServerPath + @"/" + Path.GetFileName(fileToTransfer)));

          FtpWebRequest ftpRequest = (this.mRequest as FtpWebRequest);

          if (ftpRequest != null)
          {
            ftpRequest.Credentials = session.Credentials;
            ftpRequest.KeepAlive = session.KeepAlive;
            ftpRequest.UseBinary = session.UseBinary;
            ftpRequest.Proxy = session.Proxy;

            ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;

            using (FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse())
            {
              using (Stream responseStream = ftpResponse.GetResponseStream())
              {
                // FileMode.Create replaces any existing local file, but the file is opened only
                // after the server has answered, so a failed request leaves an existing file
                // untouched.
                using (FileStream fileStream = new FileStream(fileToTransfer, FileMode.Create))
                {
                  Int32 bytesRead = 0;
                  Byte[] byteBuffer = new Byte[_MAX_BUFFER];

                  // Reads until Read returns 0, the end of the response stream.
                  bytesRead = responseStream.Read(byteBuffer, 0, _MAX_BUFFER);

                  while (bytesRead > 0)
                  {
                    fileStream.Write(byteBuffer, 0, bytesRead);

                    bytesRead = responseStream.Read(byteBuffer, 0, _MAX_BUFFER);
                  }

                  fileStream.Close();
                }

                responseStream.Close();
              }

              ftpResponse.Close();
            }
          }
        }
      }

      return;
    }
    #endregion
  }
}
