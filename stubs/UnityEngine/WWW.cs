// Stand-in for the Unity engine (UnityEngine): WWW (HTTP GET / form POST over HttpClient) and WWWForm.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// WWWForm URL-encodes its fields into a body. WWW sends a GET, or a POST when given a form, as
    /// soon as it is built, and shows the response once done.
    /// </summary>
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _done;
        private bool _disposed;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null)
            {
                request.Content = new ByteArrayContent(form.data);
                request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            _ = Run(request);
        }

        private async Task Run(HttpRequestMessage request)
        {
            try
            {
                using (var response = await _client.SendAsync(request, _cancel.Token).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync(_cancel.Token).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) when (_cancel.IsCancellationRequested) { _error = "Aborted"; }
            catch (Exception e) { _error = e.InnerException != null ? e.InnerException.Message : e.Message; }
            finally { _done = true; }
        }

        public bool isDone { get { return _done || _disposed; } }
        /// <summary>
        /// Jumps from 0 to 1 here, while Unity reports progress during the download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get { CheckDisposed(); return _done ? _error : null; }
        }

        public byte[] bytes
        {
            get { CheckDisposed(); return _done ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { CheckDisposed(); return _done ? Encoding.UTF8.GetString(_bytes) : ""; }
        }

        private void CheckDisposed()
        {
            if (_disposed) throw new ObjectDisposedException("WWW", "WWW class has already been disposed.");
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _cancel.Cancel();
        }
    }
}
