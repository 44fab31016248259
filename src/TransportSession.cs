/*
 * Holds what every protocol session shares: the server address, proxy and cache policy, plus the
 * user, password and domain from which Credentials is built on each read. The protocol managers
 * read these values when they build requests or clients.
 */
namespace CalveNex.Tools.Transport
{
  using System;
  using System.Net;
  using System.Net.Cache;

  [Serializable]
  public abstract class TransportSession
  {
    #region Protected Fields

    /// <summary>
    /// Null unless set; FTPManager copies it onto each request as is, while HTTPManager applies it
    /// only when it is not null.
    /// </summary>
    protected IWebProxy mWebProxy;
    protected String mServerIP = String.Empty;
    /// <summary>
    /// NoCacheNoStore by default; HTTPManager copies this onto its request.
    /// </summary>
    protected RequestCachePolicy mCachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
    /// <summary>
    /// Defaults to "anonymous", but with the empty default password Credentials ignores it.
    /// </summary>
    protected String mUserId = "anonymous";
    protected String mPassword = String.Empty;
    protected String mDomain = String.Empty;
  
    #endregion
  
    #region Constructors

    /// <summary>
    /// Public, unlike the other constructors, so a derived session can be created empty and filled
    /// in through the setters.
    /// </summary>
    public TransportSession()
    {
      return;
    }

    protected TransportSession(String serverIP)
    {
      this.mServerIP = serverIP;

      return;
    }

    protected TransportSession(String serverIP, String userId, String password)
      : this(serverIP)
    {
      this.mUserId = userId;
      this.mPassword = password;

      return;
    }

    protected TransportSession(String serverIP, String userId, String password, String domain) 
      : this(serverIP, userId, password)
    {
      this.mDomain = domain;

      return;
    }

    #endregion

    #region Public Properties

    public virtual String Server
    {
      get
      {
        return this.mServerIP;
      }
      set
      {
        this.mServerIP = value;

        return;
      }
    }
  
    public virtual IWebProxy Proxy
    {
      get
      {
        return this.mWebProxy;
      }
      set
      {
        this.mWebProxy = value;

        return;
      }
    }
  
    public virtual RequestCachePolicy CachePolicy
    {
      get
      {
        return this.mCachePolicy;
      }
      set
      {
        this.mCachePolicy = value;

        return;
      }
    }
  
    /// <summary>
    /// Built fresh on every read: user "u", password "p" and an empty domain give
    /// NetworkCredential(u, p), and adding domain "d" includes it; an empty user or password gives
    /// CredentialCache.DefaultNetworkCredentials regardless of domain.
    /// </summary>
    public virtual ICredentials Credentials
    {
      get
      {
        ICredentials result = null;

        if (String.IsNullOrEmpty(this.mUserId) || String.IsNullOrEmpty(this.mPassword))
        {
          result = CredentialCache.DefaultNetworkCredentials;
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
  
    public String Username
    {
      get
      {
        return this.mUserId;
      }
      set
      {
        this.mUserId = value;

        return;
      }
    }

    public String Password
    {
      get
      {
        return this.mPassword;
      }
      set
      {
        this.mPassword = value;

        return;
      }
    }

    public String Domain
    {
      get
      {
        return this.mDomain;
      }
      set
      {
        this.mDomain = value;

        return;
      }
    }
  
    #endregion
  }
}
