// Stand-in for the Unity engine (UnityEngine): a download, done at once in the constructor.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Blocks for up to five seconds, where Unity's WWW downloads in the background.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public readonly string url;
        public readonly string error;
        public readonly byte[] bytes = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
                {
                    bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        // UTF-8, without a byte order mark.
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();

        public bool isDone => true;

        public float progress => 1;

        public override bool keepWaiting => false;

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
