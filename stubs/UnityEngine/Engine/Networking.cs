// Stand-in for UnityEngine.Networking's UnityWebRequest and download handlers (Unity engine): real HTTP through HttpClient, completed as an AsyncOperation.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data != null ? Encoding.UTF8.GetString(m_Data) : string.Empty; } }
        public bool isDone { get; internal set; }

        internal virtual void Received(byte[] bytes)
        {
            m_Data = bytes;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;

        public Texture2D texture
        {
            get { return m_Texture ?? (m_Texture = Texture2D.FromImageBytes(m_Data)); }
        }

        internal override void Received(byte[] bytes)
        {
            m_Data = bytes;
            m_Texture = null;
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal void Finish()
        {
            Complete();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }

        private static readonly HttpClient s_Client = new HttpClient();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandlerBuffer();
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.webRequest = this;
            result = Result.InProgress;
            Task.Run(() => Run(operation));
            return operation;
        }

        private async Task Run(UnityWebRequestAsyncOperation operation)
        {
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url))
                using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource())
                {
                    if (timeout > 0)
                    {
                        cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                    }
                    using (HttpResponseMessage response = await s_Client.SendAsync(message, cts.Token).ConfigureAwait(false))
                    {
                        responseCode = (long)response.StatusCode;
                        byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (downloadHandler != null)
                        {
                            downloadHandler.Received(bytes);
                            downloadHandler.isDone = true;
                        }
                        if (response.IsSuccessStatusCode)
                        {
                            result = Result.Success;
                        }
                        else
                        {
                            result = Result.ProtocolError;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            isDone = true;
            operation.Finish();
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerTexture();
            return request;
        }
    }
}
