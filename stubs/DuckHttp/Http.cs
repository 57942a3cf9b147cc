// Stand-in for the Duck.Http package (namespaces Duck.Http and Duck.Http.Service): real HTTP through .NET's
// HttpClient. Post(url, fields) sends the fields as a url-encoded form; Send() starts the request and its outcome is
// delivered on the main thread, in the player loop, to OnSuccess (2xx), OnError (another HTTP status) or
// OnNetworkError (no answer: refused, unreachable, timed out; HttpResponse.Text then holds the error message).
// SetTimeout takes seconds, as UnityWebRequest.timeout does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Duck.Http.Service;
using UnityEngine.Networking;

namespace Duck.Http
{
    public static class Http
    {
        public static IHttpRequest Post(string uri, Dictionary<string, string> formData)
        {
            return new HttpRequest(HttpMethod.Post, uri, new FormUrlEncodedContent(formData));
        }
    }
}

namespace Duck.Http.Service
{
    public class HttpResponse
    {
        public string Text { get; }

        internal HttpResponse(string text)
        {
            Text = text;
        }
    }

    public interface IHttpRequest
    {
        IHttpRequest SetTimeout(int duration);
        IHttpRequest OnSuccess(Action<HttpResponse> onSuccess);
        IHttpRequest OnError(Action<HttpResponse> onError);
        IHttpRequest OnNetworkError(Action<HttpResponse> onNetworkError);
        void Send();
    }

    internal sealed class HttpRequest : IHttpRequest
    {
        private readonly HttpMethod method;
        private readonly string uri;
        private readonly HttpContent content;
        private int timeoutSeconds;
        private Action<HttpResponse> onSuccess;
        private Action<HttpResponse> onError;
        private Action<HttpResponse> onNetworkError;

        internal HttpRequest(HttpMethod method, string uri, HttpContent content)
        {
            this.method = method;
            this.uri = uri;
            this.content = content;
        }

        public IHttpRequest SetTimeout(int duration)
        {
            timeoutSeconds = duration;
            return this;
        }

        public IHttpRequest OnSuccess(Action<HttpResponse> onSuccess)
        {
            this.onSuccess = onSuccess;
            return this;
        }

        public IHttpRequest OnError(Action<HttpResponse> onError)
        {
            this.onError = onError;
            return this;
        }

        public IHttpRequest OnNetworkError(Action<HttpResponse> onNetworkError)
        {
            this.onNetworkError = onNetworkError;
            return this;
        }

        public void Send()
        {
            var task = StandInHttp.Track(Run());
            ServiceRunner.WhenDone(task, () =>
            {
                var (kind, text) = task.Result;
                var handler = kind == 0 ? onSuccess : kind == 1 ? onError : onNetworkError ?? onError;
                handler?.Invoke(new HttpResponse(text));
            });
        }

        /// <summary>0: success, 1: HTTP error, 2: network error; with the body or the error message.</summary>
        private async Task<(int, string)> Run()
        {
            using var cancel = timeoutSeconds > 0
                ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds))
                : new CancellationTokenSource();
            try
            {
                using var request = new HttpRequestMessage(method, uri) { Content = content };
                using var response = await StandInHttp.Client.SendAsync(request, cancel.Token).ConfigureAwait(false);
                var text = await response.Content.ReadAsStringAsync(cancel.Token).ConfigureAwait(false);
                return (response.IsSuccessStatusCode ? 0 : 1, text);
            }
            catch (OperationCanceledException)
            {
                return (2, "Request timeout");
            }
            catch (Exception e) when (StandInHttp.IsNoAnswer(e))
            {
                return (2, e.Message);
            }
        }
    }
}
