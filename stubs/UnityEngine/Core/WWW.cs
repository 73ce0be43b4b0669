// Stand-in for Unity's UnityEngine.WWW and ThreadPriority: fetches file:// and loopback http://
// addresses; the request completes when it is made (so runs repeat). Other addresses fail as
// unreachable: the game runs on this machine only.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) text = File.ReadAllText(uri.LocalPath);
                else if (!uri.IsLoopback) error = "Cannot resolve destination host";
                else
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    using (HttpResponseMessage response = client.GetAsync(uri).GetAwaiter().GetResult())
                    {
                        text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { error = e.Message; }
        }

        public string url { get; private set; }
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public ThreadPriority threadPriority { get; set; }

        public void Dispose() { }
    }
}
