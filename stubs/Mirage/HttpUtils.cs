// Stand-in for the framework's HTTP client (Mirage.Nets.Http): blocking requests, answers handed over on a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Mirage.Sys;
using Mirage.Unity.Core;

namespace Mirage.Nets.Http
{
    public static class HttpUtils
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public static void Post(string url, IDictionary<string, string> form, Action<string> cb)
        {
            byte[] body = Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) });
            Reply(cb, body == null ? null : System.Text.Encoding.UTF8.GetString(body));
        }

        public static void GetText(string url, Action<string> cb)
        {
            byte[] body = Send(new HttpRequestMessage(HttpMethod.Get, url));
            Reply(cb, body == null ? null : System.Text.Encoding.UTF8.GetString(body));
        }

        public static void GetBytes(string url, Action<byte[]> cb)
        {
            Reply(cb, Send(new HttpRequestMessage(HttpMethod.Get, url)));
        }

        // The body of a successful answer; null on any failure.
        private static byte[] Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = client.Send(request))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.Error($"HTTP {(int)response.StatusCode} {request.Method} {request.RequestUri}");
                        return null;
                    }
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        response.Content.ReadAsStream().CopyTo(ms);
                        return ms.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"HTTP failed {request.Method} {request.RequestUri}: {e.Message}");
                return null;
            }
        }

        private static void Reply<T>(Action<T> cb, T result)
        {
            if (cb != null)
            {
                MirageEngine.DelayInvoke(0, () => cb(result));
            }
        }
    }
}
