/*
 * Builds HTTP calls to the game API and runs them as Unity coroutines. A caller sets Method, Path,
 * Args and optionally postData, or sets isBinaryMode with binaryUrl, then iterates one of the two
 * Send overloads or GetBinary. Each attempt builds a fresh request with CreateHttpRequest and
 * yields every frame until the request is done. Transport failures get code 9001, which shows a
 * retry prompt and loops the whole attempt. In both Send overloads every other response goes
 * through ProcessResponse, which syncs inventory and session data and routes errors. Code 9003
 * shows a maintenance prompt built from a second parse of the body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Zenrilin.Model;

namespace Zenrilin.Support
{
    public class ApiRequest
    {
        /// <summary>
        /// Fixed Accept-Language value sent on every request.
        /// </summary>
        private const string AcceptLanguageHeaderValue = "ko-KR";

        /// <summary>
        /// Defaults to GET. Send lower-cases it before comparing, so "POST" and "post" both attach
        /// the body.
        /// </summary>
        public string Method = "GET";
        public string Path;
        public string NickName;
        public Dictionary<string, object> Args;
        public string postData;

        /// <summary>
        /// In binary mode CreateHttpRequest uses binaryUrl instead of RequestUrl and sends a
        /// different content type. binaryData is filled by GetBinary.
        /// </summary>
        public bool isBinaryMode;
        public string binaryUrl;
        public byte[] binaryData;

        /// <summary>
        /// Flattens Args into a query string: a generic collection or an array value repeats its
        /// key once per element. Example: Args {"id": [3, 5]} gives "?id=3&amp;id=5". When Args is
        /// null or yields nothing, the result is empty with no "?". Every value must be non-null
        /// because GetType is called on it.
        /// </summary>
        public string QueryString
        {
            get
            {
                string queryString = string.Empty;

                List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
                if (Args != null)
                    foreach (KeyValuePair<string, object> arg in Args)
                    {
                        // The generic test runs before the array test, and a string is neither
                        // generic nor an array, so it is added whole rather than split into
                        // characters.
                        if (arg.Value.GetType().IsGenericType && arg.Value is IEnumerable)
                            foreach (object childArg in (arg.Value as IEnumerable))
                                args.Add(new KeyValuePair<string, object>(arg.Key, childArg));
                        else if (arg.Value.GetType().IsArray)
                            foreach (object childArg in (arg.Value as Array))
                                args.Add(new KeyValuePair<string, object>(arg.Key, childArg));
                        else
                            args.Add(arg);
                    }

                if (args.Count > 0)
                {
                    List<string> querys = new List<string>();
                    // Keys and values are both URL-escaped, and each value is turned into text
                    // with ToString. Pair order follows the dictionary's enumeration.
                    args.ForEach(arg => querys.Add(string.Format("{0}={1}", UnityEngine.WWW.EscapeURL(arg.Key), UnityEngine.WWW.EscapeURL(arg.Value.ToString()))));
                    queryString = "?" + string.Join("&", querys.ToArray());
                }

                return queryString;
            }
        }

        /// <summary>
        /// The four parts are joined with no separator added, so Path follows ApiHost directly and
        /// the query follows Path.
        /// </summary>
        public string RequestUrl
        {
            get
            {
                return string.Format("{0}{1}{2}{3}", Constant.Protocol(), Constant.ApiHost, Path, QueryString);
            }
        }

        /// <summary>
        /// A new request is built on every attempt, so the session id is read again on each retry.
        /// No body is attached here; the Send methods set request.bytes afterwards.
        /// </summary>
        public HTTP.Request CreateHttpRequest()
        {
            HTTP.Request request;
            if (isBinaryMode)
            {
                request = new HTTP.Request(Method, binaryUrl);
            }
            else
            {
                request = new HTTP.Request(Method, RequestUrl);
            }

            request.timeout = Constant.REQUEST_TIME_OUT;

            // The session id header is added even in binary mode.
            request.headers.Add(Constant.REQUEST_SID, Util.SessionUtil.FindSID());

            if (isBinaryMode)
            {
                request.headers.Add(Constant.REQUEST_CONTENT_TYPE_HEADER_NAME, "image.touchhunter;charset=utf-8");
            }
            else
            {
                request.headers.Add(Constant.REQUEST_CONTENT_TYPE_HEADER_NAME, "application/json;charset=utf-8");
            }

            request.headers.Add("Accept-Language", AcceptLanguageHeaderValue);
            request.headers.Add("User-Agent", Constant.USER_AGENT);
            request.headers.Add("App-Version", Constant.CLIENT_VERSION);

            return request;
        }

        /// <summary>
        /// Inventory sync and saving the daily event happen before the code is examined, so they
        /// occur on error codes too, whenever the response carries them. On 200 the player is read
        /// from the "Player" response header, not from the body. 9003 does nothing here because the
        /// callers handle it. Any other code, including the 9002 parse failure, is offered to
        /// errorHandler first; when the handler returns true, SceneManager.ProcessApiError is
        /// skipped.
        /// </summary>
        private void ProcessResponse(ResultModifyContainer modifyData, DailyEvent dailyEvent, HTTP.Response response, int code, string message, Func<int, string, bool> errorHandler)
        {
            if (modifyData != null)
            {
                InventoryData.Sync(modifyData);
            }

            Util.SessionUtil.SaveDailyEvent(dailyEvent);

            switch (code)
            {
                case 200:
                    Player player = JsonParser.Parse<Player>(response.headers.Get("Player"));
                    Util.SessionUtil.SavePlayer(player);
                    break;

                case 9003:
                    break;

                default:
                    if (errorHandler != null && errorHandler(code, message))
                    {
                        return;
                    }

                    SceneManager.ProcessApiError(code, message);
                    break;
            }

        }

        /// <summary>
        /// Typed variant: response.result is parsed as T and passed to okAction only on code 200.
        /// It must be iterated as a coroutine, and it finishes when an attempt ends without retry
        /// being set.
        /// </summary>
        public IEnumerator Send<T>(
            Action<T> okAction = null,
            Func<int, string, bool> errorHandler = null,
            Action<float> progressAction = null)
        {
            // retry is set only by the first callback of the network-problem prompt; every other
            // outcome ends the loop after one attempt.
            bool retry = false;

            do
            {
                retry = false;

                HTTP.Request request = CreateHttpRequest();

                // The body is attached only for POST with non-empty postData; for other methods
                // postData is ignored.
                if (Method.ToLower() == "post" && !string.IsNullOrEmpty(postData))
                {
                    request.bytes = Encoding.UTF8.GetBytes(postData);
                }

                request.Send();

                // Progress is reported at most once per frame until the request completes.
                while (!request.isDone)
                {
                    if (progressAction != null)
                    {
                        progressAction(request.Progress);
                    }

                    yield return null;
                }

                ApiResponse<T> response = null;

                if (request.exception == null)
                {
                    bool isWaiting = true;

                    string content = null;

                    // Decoding and JSON parsing run on a thread-pool thread, and the coroutine
                    // polls isWaiting each frame until the worker finishes. A decode or parse
                    // exception becomes code 9002 with the exception kept, so it reaches
                    // ProcessResponse's default branch rather than the retry prompt.
                    ThreadPool.QueueUserWorkItem((state) =>
                    {
                        try
                        {
                            content = Encoding.UTF8.GetString(request.response.Bytes);
                            response = JsonParser.Parse<ApiResponse<T>>(content);
                        }
                        catch (Exception e)
                        {
                            response = new ApiResponse<T>();
                            response.code = 9002;
                            response.msg = e.Message;
                            response.innerException = e;
                        }

                        isWaiting = false;
                    });

                    while (isWaiting)
                    {
                        yield return null;
                    }

                    if (response.innerException != null)
                        UnityEngine.Debug.Log("EXP1:" + response.innerException);
                }
                else
                {
                    // A transport exception becomes code 9001, which sends this attempt into the
                    // retry prompt below.
                    UnityEngine.Debug.LogWarning("EXP2:" + request.exception);

                    response = new ApiResponse<T>();
                    response.innerException = request.exception;
                    response.code = 9001;
                    response.msg = request.exception.Message;
                }

                // Clicks are re-enabled and the loading popup hidden first, so that the prompt can
                // be used.
                if (response.code == 9001)
                {
                    UnityEngine.Debug.Log("Client Exception");

                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.EnableClick(true, 0.0f);
                        SceneManager.Instance.Popup("LoadingPopup").Hide();
                    }
         
                    bool waiting = true;

                    // Between scenes there is no scene manager; the prompt waits for the next one.
                    while (SceneManager.Instance == null)
                    {
                        yield return null;
                    }
                                    
                    // The first callback sets retry and then navigates: "stage" goes to "theme",
                    // "ingame" and "essenceDungeonIngame" stay where they are, and any other scene
                    // is reloaded with GoToScene. The second callback loads a parent scene
                    // instead: "ingame" to "theme", "essenceDungeonIngame" to "essenceDungeon",
                    // "raidIngame" to "raid", and otherwise reloads the current scene.
                    SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INTERNET_PROBLEM", delegate()
                    {
                        waiting = false;
                        retry = true;
                        
                        if (UnityEngine.Application.loadedLevelName == "stage")
                        {
                            SceneManager.Instance.GoToScene("theme");
                        }
                        else if (UnityEngine.Application.loadedLevelName != "ingame" && UnityEngine.Application.loadedLevelName != "essenceDungeonIngame")
                        {
                            SceneManager.Instance.GoToScene(UnityEngine.Application.loadedLevelName);
                        }
                    }, delegate()
                    {
                        if (UnityEngine.Application.loadedLevelName == "ingame")
                        {
                            UnityEngine.Application.LoadLevel("theme");
                        }
                        else if (UnityEngine.Application.loadedLevelName == "essenceDungeonIngame")
                        {
                            UnityEngine.Application.LoadLevel("essenceDungeon");
                        }
                        else if (UnityEngine.Application.loadedLevelName == "raidIngame")
                        {
                            UnityEngine.Application.LoadLevel("raid");
                        }
                        else
                        {
                            UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevelName);
                        }
                    });
                    
                    // Only the first callback clears waiting, so the loop exits only through that
                    // path.
                    while (waiting)
                    {
                        yield return null;
                    }
                }
                else
                {
                    // Every response that is not 9001 is processed first, so session and inventory
                    // updates land before okAction runs.
                    ProcessResponse(response.modifyData, response.dailyEvent, request.response, response.code, response.msg, errorHandler);

                    if (response.code == 200 && okAction != null)
                    {
                        okAction(response.result);
                    }
                    else if (response.code == 9003)
                    {
                        // The body is parsed again as ApiResponse<ServerMaintainStatus> because
                        // the typed result has a different shape. beginDtm and endDtm are Java
                        // timestamps, formatted to minutes and placed into the localized message.
                        SceneManager.Instance.Popup("LoadingPopup").Hide();

                        ApiResponse<ServerMaintainStatus> res = JsonParser.Parse<ApiResponse<ServerMaintainStatus>>(Encoding.UTF8.GetString(request.response.Bytes));
                        ServerMaintainStatus status = res.result;

                        // 서버점검 중 
                        string msg = string.Format(Localization.Localize("SERVER_MAINTERNANCE"), 
                                                   Util.FunctionUtil.JavaTimeStampToDateTime(status.beginDtm).ToString("yyyy-MM-dd HH:mm"),
                                                   Util.FunctionUtil.JavaTimeStampToDateTime(status.endDtm).ToString("yyyy-MM-dd HH:mm"));

                        SceneManager.Instance.EnableClick(true, 0.0f);
                        // The first button loads "login" and the second quits the application.
                        SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, msg,
                                                                      delegate() {
                                                                          UnityEngine.Application.LoadLevel("login");
                                                                      },
                                                                      delegate() {
                                                                          UnityEngine.Application.Quit();
                                                                      });
                    }
                }
            }
            while (retry);
        }

        /// <summary>
        /// Fetches raw bytes from binaryUrl without attaching a body and without JSON parsing or
        /// ProcessResponse. binaryData is cleared at the start, so an attempt that fails to read
        /// the bytes leaves it null.
        /// </summary>
        public IEnumerator GetBinary(
            Action<byte[]> okAction,
            Func<int, string, bool> errorHandler = null,
            Action<float> progressAction = null)
        {
            binaryData = null;

            bool retry = false;

            do
            {
                retry = false;

                HTTP.Request request = CreateHttpRequest();
                UnityEngine.Debug.Log("Send : "+request.uri.ToString());

                request.Send();

                while (!request.isDone)
                {
                    if (progressAction != null)
                    {
                        progressAction(request.Progress);
                    }

                    yield return null;
                }

                // response stays null on success and is set only on failure.
                ApiResponse response = null;

                if (request.exception == null)
                {
                    // When reading the bytes throws, the code is 9002. That still falls through to
                    // the okAction branch whenever okAction is set, and okAction then receives
                    // null.
                    try
                    {
                        binaryData = request.response.Bytes;
                        UnityEngine.Debug.Log("BinaryLoaded: " + binaryData.Length.ToString() + "bytes");
                    }
                    catch (Exception e)
                    {
                        response = new ApiResponse();
                        response.code = 9002;
                        response.msg = e.Message;
                    }
                }
                else
                {
                    response = new ApiResponse();
                    response.code = 9001;
                    response.msg = request.exception.Message;
                    response.innerException = request.exception;
                }

                if (response!=null && response.code == 9001)
                {
                    UnityEngine.Debug.Log("Client Exception");
                    
                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.EnableClick(true, 0.0f);
                        SceneManager.Instance.Popup("LoadingPopup").Hide();
                    }
                    
                    bool waiting = true;

                    // Between scenes there is no scene manager; the prompt waits for the next one.
                    while (SceneManager.Instance == null)
                    {
                        yield return null;
                    }
                    
                    SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INTERNET_PROBLEM", delegate()
                    {
                        waiting = false;
                        retry = true;
                        
                        if (UnityEngine.Application.loadedLevelName == "stage")
                        {
                            SceneManager.Instance.GoToScene("theme");
                        }
                        else if (UnityEngine.Application.loadedLevelName != "ingame" && UnityEngine.Application.loadedLevelName != "essenceDungeonIngame")
                        {
                            SceneManager.Instance.GoToScene(UnityEngine.Application.loadedLevelName);
                        }
                    }, delegate()
                    {
                        // Unlike Send<T>, the second callback here sends both "ingame" and
                        // "essenceDungeonIngame" to "stage".
                        if (UnityEngine.Application.loadedLevelName == "ingame")
                        {
                            UnityEngine.Application.LoadLevel("stage");
                        }
                        else if (UnityEngine.Application.loadedLevelName == "essenceDungeonIngame")
                        {
                            UnityEngine.Application.LoadLevel("stage");
                        }
                        else
                        {
                            UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevelName);
                        }
                    });
                    
                    while (waiting)
                    {
                        yield return null;
                    }
                }
                else if (okAction != null)
                {
                    okAction(binaryData);
                }
                else if ((response != null) && (response.code == 9003))
                {
                    SceneManager.Instance.Popup("LoadingPopup").Hide();
                    
                    ApiResponse<ServerMaintainStatus> res = JsonParser.Parse<ApiResponse<ServerMaintainStatus>>(Encoding.UTF8.GetString(request.response.Bytes));
                    ServerMaintainStatus status = res.result;
                    
                    // 서버점검 중 
                    string msg = string.Format(Localization.Localize("SERVER_MAINTERNANCE"), 
                                               Util.FunctionUtil.JavaTimeStampToDateTime(status.beginDtm).ToString("yyyy-MM-dd HH:mm"),
                                               Util.FunctionUtil.JavaTimeStampToDateTime(status.endDtm).ToString("yyyy-MM-dd HH:mm"));
                    
                    SceneManager.Instance.EnableClick(true, 0.0f);
                    SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, msg,
                                                                    delegate() {
                        UnityEngine.Application.LoadLevel("login");
                    },
                                                                    delegate() {
                        UnityEngine.Application.Quit();
                    });
                }
            }
            while (retry);
        }

        /// <summary>
        /// Untyped variant: the same attempt and retry flow as Send&lt;T&gt;, but the body is
        /// parsed as a plain ApiResponse and okAction takes no arguments.
        /// </summary>
        public IEnumerator Send(
            Action okAction,
            Func<int, string, bool> errorHandler = null,
            Action<float> progressAction = null)
        {
            bool retry = false;

            do
            {
                retry = false;

                HTTP.Request request = CreateHttpRequest();

                if (Method.ToLower() == "post" && !string.IsNullOrEmpty(postData))
                {
                    request.bytes = Encoding.UTF8.GetBytes(postData);
                }

                request.Send();

                while (!request.isDone)
                {
                    if (progressAction != null)
                    {
                        progressAction(request.Progress);
                    }

                    yield return null;
                }

                ApiResponse response = null;

                if (request.exception == null)
                {
                    // The body is logged, then decoded and parsed on the calling thread within the
                    // same frame, unlike the thread-pool parse in Send<T>. A failure becomes code
                    // 9002.
                    try
                    {
                        string content = Encoding.UTF8.GetString(request.response.Bytes);
						UnityEngine.Debug.Log(content);
                        response = JsonParser.Parse<ApiResponse>(content);
                    }
                    catch (Exception e)
                    {
                        response = new ApiResponse();
                        response.code = 9002;
                        response.msg = e.Message;
                    }
                }
                else
                {
                    response = new ApiResponse();
                    response.code = 9001;
                    response.msg = request.exception.Message;
                    response.innerException = request.exception;
                }

                if (response.code == 9001)
                {
                    UnityEngine.Debug.Log("Client Exception");

                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.EnableClick(true, 0.0f);
                        SceneManager.Instance.Popup("LoadingPopup").Hide();
                    }

                    bool waiting = true;

                    // Between scenes there is no scene manager; the prompt waits for the next one.
                    while (SceneManager.Instance == null)
                    {
                        yield return null;
                    }

                    SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INTERNET_PROBLEM", delegate()
                    {
                        waiting = false;
                        retry = true;

                        if (UnityEngine.Application.loadedLevelName == "stage")
                        {
                            SceneManager.Instance.GoToScene("theme");
                        }
                        else if (UnityEngine.Application.loadedLevelName != "ingame" && UnityEngine.Application.loadedLevelName != "essenceDungeonIngame")
                        {
                            SceneManager.Instance.GoToScene(UnityEngine.Application.loadedLevelName);
                        }
                    }, delegate()
                    {
                        // The second callback sends both in-game scenes to "stage" and reloads any
                        // other scene.
                        if (UnityEngine.Application.loadedLevelName == "ingame" || UnityEngine.Application.loadedLevelName == "essenceDungeonIngame")
                        {
                            UnityEngine.Application.LoadLevel("stage");
                        }
                        else
                        {
                            UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevelName);
                        }
                    });

                    while (waiting)
                    {
                        yield return null;
                    }
                }
                else
                {
                    ProcessResponse(response.modifyData, response.dailyEvent, request.response, response.code, response.msg, errorHandler);

                    // okAction runs only on 200, after ProcessResponse has already stored the
                    // player data.
                    if (response.code == 200 && okAction != null)
                    {
                        okAction();
                    }
                    else if (response.code == 9003)
                    {
                        // As in Send<T>, the maintenance window is read from a second parse of the
                        // raw body.
                        SceneManager.Instance.Popup("LoadingPopup").Hide();

                        ApiResponse<ServerMaintainStatus> res = JsonParser.Parse<ApiResponse<ServerMaintainStatus>>(Encoding.UTF8.GetString(request.response.Bytes));
                        ServerMaintainStatus status = res.result;

                        // 서버점검 중 
                        string msg = string.Format(Localization.Localize("SERVER_MAINTERNANCE"), 
                                                   Util.FunctionUtil.JavaTimeStampToDateTime(status.beginDtm).ToString("yyyy-MM-dd HH:mm"),
                                                   Util.FunctionUtil.JavaTimeStampToDateTime(status.endDtm).ToString("yyyy-MM-dd HH:mm"));

                        SceneManager.Instance.EnableClick(true, 0.0f);
                        SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, msg,
                                                                      delegate() {
                                                                          UnityEngine.Application.LoadLevel("login");
                                                                      },
                                                                      delegate() {
                                                                          UnityEngine.Application.Quit();
                                                                      });
                    }
                }
            }
            while (retry);
        }
    }
}
