using System;
using System.Collections;

namespace Zenrilin.Support
{
    /// <summary>
    /// A request whose result type is fixed where it is built (ApiRequestFactory), so callers can
    /// send it without naming the type again. Sending is ApiRequest's own Send&lt;T&gt;.
    /// </summary>
    public class ApiRequest<T> : ApiRequest
    {
        public IEnumerator Send(
            Action<T> okAction = null,
            Func<int, string, bool> errorHandler = null,
            Action<float> progressAction = null)
        {
            return Send<T>(okAction, errorHandler, progressAction);
        }
    }
}
