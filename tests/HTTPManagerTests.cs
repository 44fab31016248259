/*
 * Integration tests that serve one request from an HttpListener on a free loopback port and check
 * both what HTTPManager sent and what it reports back. The constructor starts the listener and
 * queues a single GetContextAsync, and Answer records the request and replies.
 */
namespace CalveNex.Tools.Transport.Tests
{
  using System;
  using System.Net;
  using System.Text;
  using CalveNex.Tools.Transport.HTTP;
  using Xunit;

  /// <summary>
  /// Each test hosts an HttpListener on 127.0.0.1 that records the request it gets and answers
  /// "hello", or 404 for "/missing".
  /// </summary>
  public sealed class HTTPManagerTests : IDisposable
  {
    #region Private Fields
    private readonly String mPrefix = "http://127.0.0.1:" + FTPManagerTests.FreePort() + "/";
    private readonly HttpListener mListener = new HttpListener();
    private HttpListenerRequest mReceived;
    #endregion

    #region Constructors
    public HTTPManagerTests()
    {
      this.mListener.Prefixes.Add(this.mPrefix);
      this.mListener.Start();
      // Only one context is awaited, so each test gets exactly one answered request; a second
      // request in the same test would get no answer.
      this.mListener.GetContextAsync().ContinueWith(task => this.Answer(task.Result));

      return;
    }

    public void Dispose()
    {
      this.mListener.Close();

      return;
    }
    #endregion

    #region Tests
    [Fact]
    public void SendAndReceiveMakeOneRequestWithTheSessionSettings()
    {
      HTTPSession session = new HTTPSession(this.mPrefix + "page", WebMethods.DELETE, "CalveNexTest/1.0", DecompressionMethods.GZip, 5000);

      using (HTTPManager manager = TransportManagerFactory.CreateHTTPManager(session))
      {
        manager.Send();
        manager.Receive();

        Assert.Equal("DELETE", this.mReceived.HttpMethod);
        Assert.Equal("CalveNexTest/1.0", this.mReceived.UserAgent);
        // The GZip setting in the session is expected to show up as gzip in the Accept-Encoding
        // header.
        Assert.Contains("gzip", this.mReceived.Headers["Accept-Encoding"]);
        Assert.Equal(HttpStatusCode.OK, manager.Response.StatusCode);
        Assert.Equal("hello", manager.GetResponseString);
      }
    }

    [Fact]
    public void ErrorStatusReachesTheCallerAsWebException()
    {
      using (HTTPManager manager = TransportManagerFactory.CreateHTTPManager(new HTTPSession(this.mPrefix + "missing", WebMethods.GET)))
      {
        manager.Send();

        // Send alone succeeds; the 404 surfaces from Receive as a WebException carrying the
        // HttpWebResponse.
        WebException exception = Assert.Throws<WebException>(() => manager.Receive());

        Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)exception.Response).StatusCode);
      }
    }
    #endregion

    #region Private Methods
    private void Answer(HttpListenerContext context)
    {
      // Stored before the response is closed, so a test that already has the reply can read it.
      this.mReceived = context.Request;

      Byte[] body = Encoding.UTF8.GetBytes("hello");
      // The body is hello for both answers; only the status differs.
      context.Response.StatusCode = (context.Request.Url.AbsolutePath == "/missing") ? 404 : 200;
      context.Response.OutputStream.Write(body, 0, body.Length);
      context.Response.Close();

      return;
    }
    #endregion
  }
}
