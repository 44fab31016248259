/*
 * Adds HTTP request settings to the base session: the verb, user agent, timeout in milliseconds,
 * automatic decompression and an optional proxy, all of which HTTPManager.Send copies onto the
 * request. When the user or password is empty, its Credentials uses the process's default
 * credentials rather than the default network credentials.
 */
namespace CalveNex.Tools.Transport.HTTP
{
  using System;
  using System.Net;
  using System.Net.Cache;

  [Serializable]
  public class HTTPSession : TransportSession
  {
    #region Private Fields
    
    /// <summary>
    /// A session built without a method sends OPTIONS.
    /// </summary>
    private WebMethods mMethod = WebMethods.OPTIONS;
    private String mUserAgent = String.Empty;
    /// <summary>
    /// 100000 ms is 100 seconds; HTTPManager copies this value to HttpWebRequest.Timeout.
    /// </summary>
    private Int32 mTimeout = 100000; // milliseconds
    /// <summary>
    /// Defaults to DecompressionMethods.None, the enum's zero value.
    /// </summary>
    private DecompressionMethods mAutomaticDecompression;

    #endregion

    #region Constructors
    public HTTPSession()
    {
      return;
    }

    /// <summary>
    /// Keeps the base defaults of user "anonymous" and an empty password, so Credentials resolves
    /// to the default credentials.
    /// </summary>
    public HTTPSession(String serverIP, WebMethods method)
      : base(serverIP)
    {
      this.mMethod = method;

      return;
    }

    public HTTPSession(String serverIP, WebMethods method, String userAgent, DecompressionMethods automaticDecompression, Int32 timeout)
      : this(serverIP, method)
    {
      this.mUserAgent = userAgent;
      this.mAutomaticDecompression = automaticDecompression;
      this.mTimeout = timeout;

      return;
    }

    /// <summary>
    /// The proxy authenticates with the process's default credentials, independent of the session's
    /// own user and password.
    /// </summary>
    public HTTPSession(String serverIP, WebMethods method, String proxyAddress, Int32 proxyPort)
      : this(serverIP, method)
    {
      this.mMethod = method;
      this.mWebProxy = new WebProxy(proxyAddress, proxyPort);
      this.mWebProxy.Credentials = CredentialCache.DefaultCredentials;

      return;
    }

    /// <summary>
    /// Chains through the proxy constructor, so the proxy is set before the user agent,
    /// decompression and timeout are applied.
    /// </summary>
    public HTTPSession(String serverIP, WebMethods method, String proxyAddress, Int32 proxyPort, String userAgent, DecompressionMethods automaticDecompression, Int32 timeout)
      : this(serverIP, method, proxyAddress, proxyPort)
    {
      this.mUserAgent = userAgent;
      this.mAutomaticDecompression = automaticDecompression;
      this.mTimeout = timeout;

      return;
    }
    #endregion

    #region Public Properties
    public WebMethods Method
    {
      get
      {
        return this.mMethod;
      }
      set
      {
        this.mMethod = value;

        return;
      }
    }

    public String UserAgent
    {
      get
      {
        return this.mUserAgent;
      }
      set
      {
        this.mUserAgent = value;

        return;
      }
    }

    public Int32 Timeout
    {
      get
      {
        return this.mTimeout;
      }
      set
      {
        this.mTimeout = value;

        return;
      }
    }

    public DecompressionMethods AutomaticDecompression
    {
      get
      {
        return this.mAutomaticDecompression;
      }
      set
      {
        this.mAutomaticDecompression = value;

        return;
      }
    }

    /// <summary>
    /// With the default user "anonymous" and an empty password this returns
    /// CredentialCache.DefaultCredentials; user "u", password "p" and domain "d" give a
    /// NetworkCredential for u in domain d.
    /// </summary>
    public override ICredentials Credentials
    {
      get
      {
        ICredentials result = null;

        if (String.IsNullOrEmpty(this.mUserId) || String.IsNullOrEmpty(this.mPassword))
        {
          result = CredentialCache.DefaultCredentials;
        }
        else
        {
          if (String.IsNullOrEmpty(this.mDomain))
          {
            result = new NetworkCredential(this.mUserId, this.mPassword);
          }
          else
          {
            result = new NetworkCredential(this.mUserId, this.mPassword, this.mDomain);
          }
        }

        return result;
      }
    }
    #endregion
  }
}
