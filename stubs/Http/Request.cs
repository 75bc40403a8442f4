// Stand-in for the HTTP.Request / HTTP.Response client the game's ApiRequest uses.
// Send() returns at once and runs a real HTTP call through System.Net.Http on a worker thread;
// the caller polls isDone once per frame and reads Progress meanwhile. A transport failure or a
// timeout ends in exception; any answer from the server, whatever its status, ends in response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HTTP
{
    /// <summary>Header names with their values, in the order added; names compare case-insensitively.</summary>
    public class Headers
    {
        readonly List<KeyValuePair<string, string>> mHeaders = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            mHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>The first value under name, or null when there is none.</summary>
        public string Get(string name)
        {
            foreach (KeyValuePair<string, string> header in mHeaders)
                if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
                    return header.Value;
            return null;
        }

        internal List<KeyValuePair<string, string>> All
        {
            get { return mHeaders; }
        }
    }

    public class Response
    {
        public int status;
        public Headers headers = new Headers();
        public byte[] Bytes;
    }

    public class Request
    {
        // Response headers are read as UTF-8 (the "Player" header carries JSON text).
        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            ResponseHeaderEncodingSelector = (name, message) => Encoding.UTF8,
        })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        public string method;
        public Uri uri;
        public Headers headers = new Headers();
        public byte[] bytes;
        /// <summary>Seconds for the whole call, answer body included; 0 or less: no limit.</summary>
        public float timeout;

        volatile bool mIsDone;
        volatile float mProgress;
        volatile Exception mException;
        volatile Response mResponse;

        public Request(string method, string uri)
        {
            this.method = method;
            this.uri = new Uri(uri);
        }

        public bool isDone
        {
            get { return mIsDone; }
        }

        /// <summary>Share of the answer body received so far, 0 to 1 (stays 0 while the size is unknown).</summary>
        public float Progress
        {
            get { return mProgress; }
        }

        public Exception exception
        {
            get { return mException; }
        }

        public Response response
        {
            get { return mResponse; }
        }

        public void Send()
        {
            mIsDone = false;
            mProgress = 0f;
            mException = null;
            mResponse = null;
            Task.Run(Run);
        }

        async Task Run()
        {
            CancellationTokenSource cancel = (timeout > 0f)
                ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout))
                : new CancellationTokenSource();
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri))
                {
                    if (bytes != null)
                        message.Content = new ByteArrayContent(bytes);
                    foreach (KeyValuePair<string, string> header in headers.All)
                    {
                        // Content headers (Content-Type) can only travel with a body; without one
                        // they are left out.
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }

                    using (HttpResponseMessage answer = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        Response response = new Response();
                        response.status = (int)answer.StatusCode;
                        CopyHeaders(answer.Headers, response.headers);
                        CopyHeaders(answer.Content.Headers, response.headers);
                        response.Bytes = await ReadBody(answer.Content, cancel.Token);
                        mResponse = response;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                mException = new TimeoutException("The request to " + uri + " timed out after " + timeout + " s.");
            }
            catch (Exception e)
            {
                mException = e;
            }
            finally
            {
                cancel.Dispose();
                mIsDone = true;
            }
        }

        async Task<byte[]> ReadBody(HttpContent content, CancellationToken token)
        {
            long? length = content.Headers.ContentLength;
            using (Stream stream = await content.ReadAsStreamAsync(token))
            using (MemoryStream body = new MemoryStream())
            {
                byte[] buffer = new byte[16384];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    body.Write(buffer, 0, read);
                    if (length.HasValue && length.Value > 0)
                        mProgress = Math.Min(1f, (float)body.Length / length.Value);
                }
                mProgress = 1f;
                return body.ToArray();
            }
        }

        // Raw values, so a value holding commas (such as JSON) is kept whole.
        static void CopyHeaders(HttpHeaders from, Headers to)
        {
            foreach (KeyValuePair<string, HeaderStringValues> header in from.NonValidated)
                foreach (string value in header.Value)
                    to.Add(header.Key, value);
        }
    }
}
