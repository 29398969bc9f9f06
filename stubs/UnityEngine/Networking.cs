// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: a real HTTP GET on a background task (WEB_HOST_OVERRIDE redirects every request).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest m_Request;
        private float m_WaitedAt = -1;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { m_Request = request; }

        // While the request is in flight simulated time runs no faster than real time: each frame waits up to its own length.
        public override bool isDone
        {
            get
            {
                if (!m_Request.isDone && m_WaitedAt != Time.unscaledTime)
                {
                    m_WaitedAt = Time.unscaledTime;
                    m_Request.Wait(Time.unscaledDeltaTime);
                }
                return m_Request.isDone;
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// Every request here gives up after 15 seconds, while Unity's UnityWebRequest.timeout
        /// defaults to 0, meaning no timeout.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private Task m_Task;

        public string url { get; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => m_Task != null && m_Task.IsCompleted;

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Task = Task.Run(Fetch);
            return new UnityWebRequestAsyncOperation(this);
        }

        internal void Wait(float seconds) => ((IAsyncResult)m_Task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(Math.Max(0, seconds)));

        private async Task Fetch()
        {
            try
            {
                var target = new Uri(url);
                var host = Environment.GetEnvironmentVariable("WEB_HOST_OVERRIDE");
                if (!string.IsNullOrEmpty(host)) target = new Uri(new Uri(host), target.PathAndQuery);
                using (var response = await s_Client.GetAsync(target, m_Cancel.Token))
                {
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode) result = Result.Success;
                    else { error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase; result = Result.ProtocolError; }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
        }

        public void Dispose() => m_Cancel.Cancel();
    }
}
