// Stand-in for UnityEngine.Networking: UnityWebRequest as a real HTTP GET on HttpClient, with
// DownloadHandlerFile writing the body to its path. The setting UNITY_HOST_MAP
// ("host=127.0.0.1:port,...") sends a named host to this machine over plain http.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal virtual void Receive(byte[] body) { }
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string _path;
        public DownloadHandlerFile(string path) { _path = path; }
        internal override void Receive(byte[] body) { File.WriteAllBytes(_path, body); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET";
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public string url;
        public string method;
        public DownloadHandler downloadHandler;
        public Result result { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        // The shared HttpClient is kept; a request holds nothing else to release.
        public void Dispose() { }

        /// <summary>The URL after UNITY_HOST_MAP: a mapped host is reached over http at the given address.</summary>
        internal static string Map(string url)
        {
            var uri = new Uri(url);
            string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "";
            foreach (var entry in map.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = entry.Split('=', 2);
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return "http://" + kv[1].Trim() + uri.PathAndQuery;
            }
            return url;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            result = Result.InProgress;
            Task.Run(async () =>
            {
                try
                {
                    using var response = await _client.SendAsync(new HttpRequestMessage(new HttpMethod(method), Map(url)));
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    downloadHandler?.Receive(body);
                    if (response.IsSuccessStatusCode) result = Result.Success;
                    else { result = Result.ProtocolError; error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase; }
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                op.isDone = true;
            });
            return op;
        }
    }
}
