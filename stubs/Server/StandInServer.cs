// Stand-in for the game's remote servers (configs, and whatever reports are posted): one small
// HTTP server on 127.0.0.1 with a free port. A GET serves the file of that name from the folder
// beside it (configs/, copied next to the build), 404 when there is none; every POST is recorded
// and answered 200. The game reaches it only through settings that hold its url.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Server {
  public sealed class StandInServer : IDisposable {
    /// <summary>
    /// One request posted to the server.
    /// </summary>
    public sealed class Post {
      public readonly string pathAndQuery, body;
      public readonly Dictionary<string, string> headers;

      public Post(string pathAndQuery, Dictionary<string, string> headers, string body) {
        this.pathAndQuery = pathAndQuery;
        this.headers = headers;
        this.body = body;
      }

      public override string ToString() => $"POST {pathAndQuery} {body}";
    }

    readonly HttpListener listener;
    readonly string filesDir;
    readonly List<Post> posts = new List<Post>();

    /// <summary>
    /// The server's base address, ending in '/'.
    /// </summary>
    public readonly string url;

    public StandInServer(string filesDir = null) {
      this.filesDir = filesDir ?? Path.Combine(AppContext.BaseDirectory, "Server", "configs");
      while (true) {
        url = $"http://127.0.0.1:{freePort()}/";
        listener = new HttpListener();
        listener.Prefixes.Add(url);
        try { listener.Start(); break; }
        catch (HttpListenerException) { listener.Close(); }
      }
      Task.Run(serve);
    }

    /// <summary>
    /// A port nothing listens on at the moment.
    /// </summary>
    public static int freePort() {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      var port = ((IPEndPoint) probe.LocalEndpoint).Port;
      probe.Stop();
      return port;
    }

    /// <summary>
    /// Every POST so far, in the order they came.
    /// </summary>
    public IReadOnlyList<Post> posted {
      get { lock (posts) return posts.ToArray(); }
    }

    async Task serve() {
      while (listener.IsListening) {
        HttpListenerContext context;
        try { context = await listener.GetContextAsync(); }
        catch (Exception) { return; }
        _ = Task.Run(() => answer(context));
      }
    }

    void answer(HttpListenerContext context) {
      var request = context.Request;
      var response = context.Response;
      if (request.HttpMethod == "POST") {
        using (var reader = new StreamReader(request.InputStream)) {
          var post = new Post(
            request.Url.PathAndQuery,
            request.Headers.AllKeys.ToDictionary(k => k, k => request.Headers[k]),
            reader.ReadToEnd()
          );
          lock (posts) posts.Add(post);
        }
      }
      else {
        var file = Path.Combine(filesDir, Path.GetFileName(request.Url.AbsolutePath));
        if (File.Exists(file)) {
          var content = File.ReadAllBytes(file);
          // A config names the server's own files by "{server}", as it cannot know the port.
          if (file.EndsWith(".json")) content = System.Text.Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{server}", url));
          response.ContentType = "application/json";
          response.OutputStream.Write(content, 0, content.Length);
        }
        else response.StatusCode = 404;
      }
      response.Close();
    }

    public void Dispose() => listener.Close();
  }
}
