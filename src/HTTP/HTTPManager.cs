/*
 * Wraps one HttpWebRequest, built from the session's Server when the manager is constructed. Send
 * only copies the method, credentials, user agent, timeout and decompression from the HTTPSession
 * onto that request. Receive performs the request and keeps the HttpWebResponse, which Response
 * and GetResponseString expose. Dispose, or the finalizer, closes that response.
 */
namespace CalveNex.Tools.Transport.HTTP
{
  using System;
  using System.IO;
  using System.Text;
  using System.Net;

  [Serializable]
  public sealed class HTTPManager : TransportManager, IDisposable
  {
    #region Private Fields
    
    Boolean mDisposed;
    HttpWebResponse mResponse;
    
    #endregion

    #region Constructors
    public HTTPManager()
    {
      return;
    }

    public HTTPManager(TransportSession session)
      : base(session)
    {
      this.mRequest = WebRequest.Create(session.Server);

      if (session.Proxy != null)
      {
        this.mRequest.Proxy = session.Proxy;
      }

      this.mRequest.CachePolicy = session.CachePolicy;

      return;
    }

    ~HTTPManager()
    {
      Dispose(false);

      return;
    }

    #endregion

    #region Public Properties
    public HttpWebResponse Response
    {
      get
      {
        return this.mResponse;
      }
    }

    /// <summary>
    /// Reads the whole body of the last response; before any Receive it returns an empty string.
    /// </summary>
    public String GetResponseString
    {
      get
      {
        StringBuilder responseBuilder = new StringBuilder();

        if (this.mResponse != null)
        {
          using (StreamReader reader = new StreamReader(this.mResponse.GetResponseStream()))
          {
            if (reader != null)
            {
              responseBuilder.Append(reader.ReadToEnd());

              reader.Close();
            }
          }
        }

        return responseBuilder.ToString();
      }
    }
    #endregion

    #region Public Methods
    public void Dispose()
    {
      Dispose(true);

      // Suppressing finalization also skips the base finalizer, so Uninitialise does not run after
      // Dispose.
      GC.SuppressFinalize(this);

      return;
    }

    public override void Send()
    {
      this.SendHTTPMessage();

      return;
    }

    public override void Receive()
    {
      this.ReceiveHTTPMessage();

      return;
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

    /// <summary>
    /// The response is closed whether or not disposing is true, and mDisposed makes any second call
    /// do nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!mDisposed)
      {
        if (this.mResponse != null)
        {
          this.mResponse.Close();
        }

        this.mDisposed = true;
      }

      return;
    }
    #endregion

    #region Private Methods
    private void SendHTTPMessage()
    {
      HTTPSession session = (this.mCurrentSession as HTTPSession);

      if (this.mRequest != null && session != null)
      {
        // The enum member's name becomes the verb, so WebMethods.POST sends "POST".
        this.mRequest.Method = Enum.GetName(typeof(WebMethods), session.Method);

        HttpWebRequest httpRequest = (HttpWebRequest)this.mRequest;

        if (httpRequest != null)
        {
          httpRequest.Credentials = session.Credentials;
          httpRequest.UserAgent = session.UserAgent;
          httpRequest.Timeout = session.Timeout;
          httpRequest.AutomaticDecompression = session.AutomaticDecompression;
        }
      }

      return;
    }

    private void ReceiveHTTPMessage()
    {
      if (this.mRequest != null)
      {
        HttpWebRequest httpRequest = (HttpWebRequest)this.mRequest;

        if (httpRequest != null)
        {
          this.mResponse = (HttpWebResponse)httpRequest.GetResponse();
        }
      }

      return;
    }
    #endregion
  }


}
