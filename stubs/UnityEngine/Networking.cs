// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through .NET's HttpClient, no canned answers.
// SendWebRequest starts the call and returns an AsyncOperation that is done when the call has ended (a coroutine
// can yield it); result then tells Success, ConnectionError (no answer) or ProtocolError (an HTTP error status).
// Post(uri, string) sends the string url-encoded, with Content-Type application/x-www-form-urlencoded unless
// SetRequestHeader sets another.
// Also here: StandInHttp (the HttpClient shared with Duck.Http), ServiceStandIns.Reset (for Host.Reset) and ServiceRunner, the stand-ins' own hidden object that delivers service answers (HTTP callbacks,
// Steam callbacks, remote settings, GPU readbacks) on the main thread during the player loop, as the real services do.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private readonly string method;
        private readonly string url;
        private readonly byte[] body;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private Task<Result> sending;

        private UnityWebRequest(string method, string url, byte[] body)
        {
            this.method = method;
            this.url = url;
            this.body = body;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest("POST", uri, Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData ?? "")));
            request.headers["Content-Type"] = "application/x-www-form-urlencoded";
            return request;
        }

        public Result result => sending == null || !sending.IsCompleted ? Result.InProgress : sending.Result;

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            sending = StandInHttp.Track(Send());
            return new UnityWebRequestAsyncOperation(sending);
        }

        private async Task<Result> Send()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                }
                foreach (var header in headers)
                {
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.Content != null)
                        {
                            message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        }
                    }
                    else
                    {
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using var response = await StandInHttp.Client.SendAsync(message).ConfigureAwait(false);
                await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            }
            catch (Exception e) when (StandInHttp.IsNoAnswer(e))
            {
                return Result.ConnectionError;
            }
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task)
        {
            this.task = task;
        }

        public override bool isDone => task.IsCompleted;
    }

    /// <summary>The HTTP side of the network stand-ins (UnityWebRequest, Duck.Http): one client, no timeout of its own.</summary>
    internal static class StandInHttp
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private static readonly List<Task> calls = new List<Task>();

        /// <summary>Keeps the call, so that Host.Run can let its answer arrive.</summary>
        internal static T Track<T>(T call) where T : Task
        {
            lock (calls) calls.Add(call);
            return call;
        }

        /// <summary>Waits, at most the timeout, for the calls still without an answer.</summary>
        internal static void AwaitAnswers(TimeSpan timeout)
        {
            Task[] open;
            lock (calls)
            {
                calls.RemoveAll(call => call.IsCompleted);
                open = calls.ToArray();
            }
            if (open.Length > 0) Task.WaitAny(new[] { Task.WhenAll(open) }, timeout);
        }

        /// <summary>An exception that means the request got no answer (refused, unreachable, a bad URL).</summary>
        internal static bool IsNoAnswer(Exception e)
        {
            return e is HttpRequestException || e is InvalidOperationException || e is UriFormatException;
        }
    }

    /// <summary>For Host.Reset: every service stand-in back to a fresh start.</summary>
    internal static class ServiceStandIns
    {
        internal static void Reset()
        {
            UnityEngine.Monetization.Monetization.Reset();
            UnityEngine.Analytics.Analytics.enabled = true;
            RemoteSettings.Reset();
            Steamworks.SteamStandIn.Reset();
            IngameDebugConsole.DebugLogConsole.Reset();
        }
    }

    /// <summary>
    /// A hidden DontDestroyOnLoad object, made on first need, that runs service answers on the main thread in its
    /// Update. Answers still waiting when it is destroyed (e.g. by Host.Reset) are dropped with it.
    /// </summary>
    internal sealed class ServiceRunner : MonoBehaviour
    {
        private sealed class Pending
        {
            public object Key;
            public Func<bool> Ready;
            public Action Run;
        }

        private static ServiceRunner instance;
        private readonly List<Pending> pending = new List<Pending>();

        /// <summary>Runs the action on the next frame.</summary>
        internal static void Post(Action run)
        {
            Add(null, () => true, run);
        }

        /// <summary>Runs the action on the next frame unless one with the same key is already waiting.</summary>
        internal static void PostOnce(object key, Action run)
        {
            Add(key, () => true, run);
        }

        /// <summary>Runs the action in a later frame than this one (or, between frames, in the next frame).</summary>
        internal static void AfterThisFrame(Action run)
        {
            int frame = Time.frameCount;
            Add(null, () => Time.frameCount > frame, run);
        }

        /// <summary>Runs the action in the first frame after the task has ended.</summary>
        internal static void WhenDone(Task task, Action run)
        {
            Add(null, () => task.IsCompleted, run);
        }

        private static void Add(object key, Func<bool> ready, Action run)
        {
            if (instance == null)
            {
                var go = new GameObject("[services]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ServiceRunner>();
            }
            if (key != null && instance.pending.Exists(p => p.Key == key))
            {
                return;
            }
            instance.pending.Add(new Pending { Key = key, Ready = ready, Run = run });
        }

        private void Update()
        {
            foreach (var item in pending.ToArray())
            {
                if (!item.Ready())
                {
                    continue;
                }
                pending.Remove(item);
                try
                {
                    item.Run();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
