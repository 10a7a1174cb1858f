// Stand-in for UnityHTTP (HTTP.Request, Response, Headers): written from the project's callers; real HTTP with HttpClient, cookies kept between requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;

namespace HTTP
{
    public class Headers
    {
        Dictionary<string, List<string>> values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public void Add(string name, string value)
        {
            List<string> list;
            if (!values.TryGetValue(name, out list)) values[name] = list = new List<string>();
            list.Add(value);
        }
        public void Set(string name, string value) { values[name] = new List<string> { value }; }
        public bool Contains(string name) { return values.ContainsKey(name); }
        public string Get(string name)
        {
            List<string> list;
            return values.TryGetValue(name, out list) ? string.Join(", ", list.ToArray()) : null;
        }
        internal List<string> GetAll(string name)
        {
            List<string> list;
            return values.TryGetValue(name, out list) ? list : new List<string>();
        }
        internal IEnumerable<string> Keys { get { return values.Keys; } }
    }

    public class Response
    {
        public int status;
        public byte[] bytes = new byte[0];
        public Headers headers = new Headers();

        public string Text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class Request
    {
        static readonly CookieContainer cookies = new CookieContainer();
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, UseCookies = true }) { Timeout = Timeout.InfiniteTimeSpan };

        string method;
        Uri uri;
        byte[] bytes;
        public Headers headers = new Headers();
        public float timeout = 0f;
        public Response response;
        public Exception exception;
        volatile bool done;

        public bool isDone { get { return done; } }

        public Request(string uri, WWWForm form)
        {
            method = "POST";
            this.uri = new Uri(uri);
            bytes = form.data;
            foreach (var key in form.headers.Keys) headers.Set(key.ToString(), form.headers[key].ToString());
            if (!headers.Contains("Content-Type")) headers.Set("Content-Type", "application/x-www-form-urlencoded");
        }

        public IEnumerator Send()
        {
            done = false;
            response = null;
            exception = null;
            var msg = new HttpRequestMessage(new HttpMethod(method), uri);
            if (bytes != null) msg.Content = new ByteArrayContent(bytes);
            foreach (string name in headers.Keys)
            {
                List<string> vals = headers.GetAll(name);
                if (!msg.Headers.TryAddWithoutValidation(name, vals) && msg.Content != null)
                {
                    msg.Content.Headers.Remove(name);
                    msg.Content.Headers.TryAddWithoutValidation(name, vals);
                }
            }
            var cts = timeout > 0f ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            client.SendAsync(msg, cts.Token).ContinueWith(t =>
            {
                try
                {
                    if (t.IsFaulted) throw t.Exception.GetBaseException();
                    if (t.IsCanceled) throw new TimeoutException("Request timed out: " + uri);
                    HttpResponseMessage res = t.Result;
                    var r = new Response { status = (int)res.StatusCode };
                    foreach (var h in res.Headers.Concat(res.Content.Headers))
                        foreach (string v in h.Value) r.headers.Add(h.Key, v);
                    r.bytes = res.Content.ReadAsByteArrayAsync(cts.Token).GetAwaiter().GetResult();
                    response = r;
                }
                catch (OperationCanceledException) { exception = new TimeoutException("Request timed out: " + uri); }
                catch (Exception e) { exception = e; }
                finally { cts.Dispose(); msg.Dispose(); done = true; }
            });
            return Wait();
        }

        IEnumerator Wait()
        {
            while (!done) yield return null;
        }
    }
}
