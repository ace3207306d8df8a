// Stand-in for the Unity engine's WWW and WWWForm: real HTTP, done synchronously inside the WWW constructor
// (so isDone is true at once); only the members the game calls.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        Texture2D tex;

        public string url { get; private set; }
        /// <summary>
        /// This stub always gives true, because the request ends inside the constructor. In Unity
        /// the download runs asynchronously, and isDone stays false until it finishes.
        /// </summary>
        public bool isDone { get { return true; } }
        /// <summary>Null on a 2xx answer, else the status ("404 Not Found") or the failure text.</summary>
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    tex.LoadImage(bytes ?? new byte[0]);
                }
                return tex;
            }
        }

        public WWW(string url) { Fetch(url, null); }

        public WWW(string url, WWWForm form) { Fetch(url, form == null ? null : form.data); }

        /// <summary>POST of raw bytes, sent as application/x-www-form-urlencoded like Unity does.</summary>
        public WWW(string url, byte[] postData) { Fetch(url, postData); }

        void Fetch(string url, byte[] postData)
        {
            this.url = url;
            bytes = new byte[0];
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage resp = client.Send(req))
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        resp.Content.ReadAsStream().CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
            }
        }

        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        /// <summary>The fields, URL-encoded (name=value&amp;...).</summary>
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
