/*
 * Base for the protocol managers: it holds the session to act on and the most recent WebRequest,
 * and ties Initialise to construction and Uninitialise to finalization.
 */
namespace CalveNex.Tools.Transport
{
  using System;
  using System.Net;
  using System.Xml.Serialization;

  [Serializable]
  public abstract class TransportManager
  {
    #region Protected Fields

    protected TransportSession mCurrentSession;
    protected WebRequest mRequest;

    #endregion

    #region Constructors

    protected abstract void Initialise();

    protected abstract void Uninitialise();

    public abstract void Send();

    public abstract void Receive();

    protected TransportManager()
    {
      // Initialise is dispatched virtually here, so a derived override runs before the derived
      // constructor body.
      this.Initialise();

      return;
    }

    protected TransportManager(TransportSession session)
    {
      this.mCurrentSession = session;

      this.Initialise();

      return;
    }

    /// <summary>
    /// Runs Uninitialise during garbage collection; GC.SuppressFinalize on a derived object
    /// prevents it.
    /// </summary>
    ~TransportManager()
    {
      this.Uninitialise();

      return;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// XmlIgnore keeps the request out of XML serialization.
    /// </summary>
    [XmlIgnore]
    public virtual WebRequest Protocol
    {
      get
      {
        return this.mRequest;
      }
      set
      {
        this.mRequest = value;

        return;
      }
    }

    [XmlIgnore]
    public virtual TransportSession Session
    {
      get
      {
        return this.mCurrentSession;
      }
      set
      {
        this.mCurrentSession = value;

        return;
      }
    }

    #endregion
  }
}
