// Stand-in for UnityEngine.WWW: a real HTTP request (System.Net.Http) run on a background task.
// isDone turns true when it ends, so a coroutine that yields it waits on the frame loop; error
// holds the failure (no connection, a status other than 2xx, Dispose before the end).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
  public partial class WWW : CustomYieldInstruction, IDisposable {
    static readonly HttpClient client = new HttpClient();
    readonly CancellationTokenSource cancel = new CancellationTokenSource();
    volatile bool done;

    public string url { get; }
    public bool isDone => done;
    public string error { get; private set; }
    public byte[] bytes { get; private set; } = new byte[0];
    public string text => Encoding.UTF8.GetString(bytes);
    /// <summary>
    /// Header names match in any case.
    /// </summary>
    public Dictionary<string, string> responseHeaders { get; private set; } =
      new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public override bool keepWaiting => !done;

    /// <summary>
    /// A GET, or a POST of postData when given.
    /// </summary>
    public WWW(string url, byte[] postData = null, Dictionary<string, string> headers = null) {
      this.url = url;
      var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
      if (postData != null) request.Content = new ByteArrayContent(postData);
      foreach (var h in headers ?? new Dictionary<string, string>())
        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
          request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
      Task.Run(() => send(request));
    }

    async Task send(HttpRequestMessage request) {
      try {
        using (var response = await client.SendAsync(request, cancel.Token)) {
          foreach (var h in response.Headers.Concat(response.Content.Headers))
            responseHeaders[h.Key] = string.Join(", ", h.Value);
          bytes = await response.Content.ReadAsByteArrayAsync(cancel.Token);
          if (!response.IsSuccessStatusCode) error = $"{(int) response.StatusCode} {response.ReasonPhrase}";
        }
      }
      catch (Exception e) {
        error = e is OperationCanceledException ? "Aborted" : e.Message;
      }
      done = true;
    }

    /// <summary>
    /// Aborts the request if it is still running.
    /// </summary>
    public void Dispose() => cancel.Cancel();

    /// <summary>
    /// The image fetched, as a blank texture of the size its PNG header gives (1x1 otherwise).
    /// </summary>
    public Texture2D texture {
      get {
        var b = bytes;
        int be32(int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        return b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'
          ? new Texture2D(be32(16), be32(20)) : new Texture2D(1, 1);
      }
    }
  }
}
