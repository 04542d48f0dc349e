// Stand-in for Unity's UnityEngine.WWW (GET, or POST of a WWWForm, over real HTTP; a yield instruction until done).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task task;
        byte[] data;
        string failure;
        Texture2D tex;

        public WWW(string url)
        {
            this.url = url;
            task = Fetch(() => client.GetAsync(url));
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Fetch(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields)));
        }

        async Task Fetch(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using (HttpResponseMessage response = await send().ConfigureAwait(false))
                {
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                data = new byte[0];
                failure = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }

        public string url { get; }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !task.IsCompleted;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? data : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        /// <summary>
        /// Empty here. Unity's Dispose aborts a download still in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
