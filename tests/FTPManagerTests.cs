/*
 * Integration tests that start an in-process FubarDev FTP server with a single account on a free
 * loopback port, serving a fresh temporary folder, and drive FTPManager against it. The
 * constructor builds and starts the server and Dispose tears it down, so each test gets its own
 * server and folders. Manager builds a session for that account with the given local paths,
 * WriteLocal creates files to send, and the tests then inspect the remote folder directly on disk.
 */
namespace CalveNex.Tools.Transport.Tests
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Net.Sockets;
  using System.Security.Claims;
  using System.Threading;
  using System.Threading.Tasks;
  using CalveNex.Tools.Transport.FTP;
  using FubarDev.FtpServer;
  using FubarDev.FtpServer.AccountManagement;
  using FubarDev.FtpServer.FileSystem.DotNet;
  using Microsoft.Extensions.DependencyInjection;
  using Xunit;

  /// <summary>
  /// Each test hosts a real FTP server on 127.0.0.1 over a temp folder; ServerPath "/in" is the
  /// folder mRemote.
  /// </summary>
  public sealed class FTPManagerTests : IDisposable
  {
    #region Private Fields
    /// <summary>
    /// Field initializers run before the constructor body, so the root folder and the port already
    /// exist when the server options read them.
    /// </summary>
    private readonly String mRoot = Directory.CreateTempSubdirectory().FullName;
    private readonly String mRemote;
    private readonly String mLocal;
    private readonly Int32 mPort = FTPManagerTests.FreePort();
    private readonly ServiceProvider mServices;
    #endregion

    #region Constructors
    public FTPManagerTests()
    {
      this.mRemote = Directory.CreateDirectory(Path.Combine(this.mRoot, "in")).FullName;
      this.mLocal = Directory.CreateDirectory(Path.Combine(this.mRoot, "local")).FullName;

      ServiceCollection services = new ServiceCollection();
      services.Configure<DotNetFileSystemOptions>(options => options.RootPath = this.mRoot);
      services.Configure<FtpServerOptions>(options => { options.ServerAddress = "127.0.0.1"; options.Port = this.mPort; });
      services.AddFtpServer(builder => builder.UseDotNetFileSystem());
      services.AddSingleton<IMembershipProvider, OneUserMembershipProvider>();

      this.mServices = services.BuildServiceProvider();
      // Waiting on StartAsync keeps a test from connecting before the server listens.
      this.mServices.GetRequiredService<IFtpServerHost>().StartAsync(CancellationToken.None).Wait();

      return;
    }

    public void Dispose()
    {
      // The host is stopped before the provider that owns it is disposed, and only then is the
      // whole temp tree, both folders included, removed.
      this.mServices.GetRequiredService<IFtpServerHost>().StopAsync(CancellationToken.None).Wait();
      this.mServices.Dispose();
      Directory.Delete(this.mRoot, true);

      return;
    }
    #endregion

    #region Tests
    [Fact]
    public void SendUploadsEachFileUnderItsName()
    {
      Directory.CreateDirectory(Path.Combine(this.mLocal, "sub"));
      String small = this.WriteLocal("sub/a.txt", "alpha\n");
      String large = this.WriteLocal("b.bin", null);

      // Only the file-name part of each local path names the remote file, so sub/a.txt lands as
      // a.txt; the 5000-byte file is compared byte for byte.
      this.Manager(small, large).Send();

      Assert.Equal(File.ReadAllBytes(small), File.ReadAllBytes(Path.Combine(this.mRemote, "a.txt")));
      Assert.Equal(File.ReadAllBytes(large), File.ReadAllBytes(Path.Combine(this.mRemote, "b.bin")));
    }

    [Fact]
    public void SendWithoutOverwriteSkipsFilesAlreadyThere()
    {
      File.WriteAllText(Path.Combine(this.mRemote, "a.txt"), "old");
      // abc.txt ends with c.txt, so c.txt is still expected to upload; a remote-name check that
      // matched by suffix or substring would skip it and fail the c.txt assertion.
      File.WriteAllText(Path.Combine(this.mRemote, "abc.txt"), "other");
      FTPManager manager = this.Manager(this.WriteLocal("a.txt", "new"), this.WriteLocal("c.txt", "gamma"));
      ((FTPSession)manager.Session).OverwiteTarget = false;

      manager.Send();

      Assert.Equal("old", File.ReadAllText(Path.Combine(this.mRemote, "a.txt")));
      Assert.Equal("gamma", File.ReadAllText(Path.Combine(this.mRemote, "c.txt")));
    }

    [Fact]
    public void ReceiveDownloadsEachFileToItsLocalPath()
    {
      File.WriteAllText(Path.Combine(this.mRemote, "a.txt"), "alpha");
      File.WriteAllText(Path.Combine(this.mRemote, "b.txt"), "beta");

      // Receive takes local paths and fills each one from the remote file with the same file-name
      // part.
      this.Manager(Path.Combine(this.mLocal, "a.txt"), Path.Combine(this.mLocal, "b.txt")).Receive();

      Assert.Equal("alpha", File.ReadAllText(Path.Combine(this.mLocal, "a.txt")));
      Assert.Equal("beta", File.ReadAllText(Path.Combine(this.mLocal, "b.txt")));
    }

    [Fact]
    public void GetFileListGivesTheNames()
    {
      File.WriteAllText(Path.Combine(this.mRemote, "a.txt"), "alpha");
      File.WriteAllText(Path.Combine(this.mRemote, "b.txt"), "beta");

      String[] names = this.Manager().GetFileList();

      // Entries starting with a dot are dropped and the rest sorted, so the check does not depend
      // on listing order or on such entries.
      Assert.Equal(new[] { "a.txt", "b.txt" }, names.Where(name => !name.StartsWith(".")).OrderBy(name => name));
    }

    [Fact]
    public void GetFilesDetailListGivesOneLinePerEntry()
    {
      File.WriteAllText(Path.Combine(this.mRemote, "a.txt"), "alpha");

      String[] lines = this.Manager().GetFilesDetailList();

      // The detail line for a.txt must show its size as a separate field: 5, for the five bytes of
      // alpha.
      Assert.Contains(lines, line => line.EndsWith(" a.txt") && line.Contains(" 5 "));
    }

    [Fact]
    public void DeleteFileRemovesTheFileNamePart()
    {
      File.WriteAllText(Path.Combine(this.mRemote, "a.txt"), "alpha");

      // A full local path is passed, yet the file removed on the server is the one named by its
      // file-name part in /in.
      this.Manager().DeleteFile(Path.Combine(this.mLocal, "a.txt"));

      Assert.False(File.Exists(Path.Combine(this.mRemote, "a.txt")));
    }

    [Fact]
    public void ValidateTransferMatchesTheFileNamePartOfEachEntry()
    {
      Directory.CreateDirectory(Path.Combine(this.mLocal, "sub"));
      // old-b.txt ends with b.txt but is another file, so after b.txt is deleted the second
      // validation must fail instead of counting it as a match.
      File.WriteAllText(Path.Combine(this.mRemote, "old-b.txt"), "beta");
      FTPManager manager = this.Manager(this.WriteLocal("sub/a.txt", "alpha"), this.WriteLocal("b.txt", "beta"));
      manager.Send();

      Assert.True(manager.ValidateTransfer());

      manager.DeleteFile("b.txt");

      Assert.False(manager.ValidateTransfer());
    }

    [Fact]
    public void WrongPasswordReachesTheCallerAsWebException()
    {
      FTPManager manager = this.Manager();
      manager.Session.Password = "wrong";

      Assert.Throws<WebException>(() => manager.GetFileList());
    }
    #endregion

    #region Private Methods
    private FTPManager Manager(params String[] files)
    {
      // Server and port go in one string as server:port; the account matches
      // OneUserMembershipProvider.
      FTPSession session = new FTPSession("127.0.0.1:" + this.mPort, "/in", "user", "secret");
      session.TransferFilenames.AddRange(files);

      return TransportManagerFactory.CreateFTPManager(session);
    }

    /// <summary>
    /// Writes the text, or 5000 bytes of every value when text is null, under the local folder.
    /// </summary>
    private String WriteLocal(String name, String text)
    {
      String path = Path.Combine(this.mLocal, name);

      if (text == null)
      {
        // The Byte cast wraps, so values run 0 to 255 and repeat: 5000 bytes are 19 full cycles
        // (4864 bytes) plus 0 to 135.
        File.WriteAllBytes(path, Enumerable.Range(0, 5000).Select(index => (Byte)index).ToArray());
      }
      else
      {
        File.WriteAllText(path, text);
      }

      return path;
    }

    /// <summary>
    /// Port 0 lets the system pick a free loopback port; the listener is stopped at once so the
    /// number can be handed to a server.
    /// </summary>
    internal static Int32 FreePort()
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      Int32 port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();

      return port;
    }
    #endregion

    #region Nested Types
    private sealed class OneUserMembershipProvider : IMembershipProvider
    {
      public Task<MemberValidationResult> ValidateUserAsync(String username, String password)
      {
        MemberValidationResult result = new MemberValidationResult(MemberValidationStatus.InvalidLogin);

        // Any other name or password gives InvalidLogin, which the wrong-password test relies on.
        if (username == "user" && password == "secret")
        {
          result = new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, "test")));
        }

        return Task.FromResult(result);
      }
    }
    #endregion
  }
}
