using System;
using System.Collections;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace Zenrilin.Support
{
    /// <summary>
    /// Downloads one file at a time into a folder under Application.persistentDataPath and, for
    /// UNZIP, unpacks it there. It runs as a coroutine on a hidden object that lives across scenes;
    /// the events are raised on the main thread, progress once per frame while the body arrives.
    /// </summary>
    public class FileDownloader : MonoBehaviour
    {
        public enum DownloadType
        {
            NORMAL,
            UNZIP,
        }

        /// <summary>
        /// One download: where it comes from, where it is saved, and the error if it failed.
        /// </summary>
        public class RequestState
        {
            public string url;
            public string filePath;
            public DownloadType type;
            public Exception exception;
        }

        public static event Action<string> OnDownloadComplete;
        public static event Action<RequestState> OnDownloadError;
        public static event Action<string, float> OnDownloadProgressChanged;

        private static FileDownloader instance;

        /// <summary>
        /// Saves url's file as persistentDataPath/path/name. With UNZIP the archive holds one
        /// file, which is written next to it under the archive's name without ".zip" (as
        /// DownloadResource does); deleteZip then removes the archive.
        /// </summary>
        public static void DownloadFile(string url, string path, DownloadType type, bool deleteZip)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("FileDownloader");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<FileDownloader>();
            }

            string folder = Path.Combine(Application.persistentDataPath, path);
            RequestState state = new RequestState
            {
                url = url,
                filePath = Path.Combine(folder, Path.GetFileName(new Uri(url).AbsolutePath)),
                type = type,
            };

            instance.StartCoroutine(instance.Download(state, deleteZip));
        }

        private IEnumerator Download(RequestState state, bool deleteZip)
        {
            string fileName = Path.GetFileName(state.filePath);

            HTTP.Request request = new HTTP.Request("GET", state.url);
            request.Send();

            while (!request.isDone)
            {
                if (OnDownloadProgressChanged != null)
                {
                    OnDownloadProgressChanged(fileName, request.Progress);
                }

                yield return null;
            }

            if (request.exception != null)
            {
                state.exception = request.exception;
            }
            else if (request.response.status != 200)
            {
                state.exception = new IOException(string.Format("{0} answered {1}", state.url, request.response.status));
            }

            if (state.exception == null)
            {
                bool working = true;

                // Writing and unpacking run on a worker thread so frames keep rendering.
                ThreadPool.QueueUserWorkItem((s) =>
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(state.filePath));
                        File.WriteAllBytes(state.filePath, request.response.Bytes);

                        if (state.type == DownloadType.UNZIP)
                        {
                            Unzip(state.filePath, Path.ChangeExtension(state.filePath, null));

                            if (deleteZip)
                            {
                                File.Delete(state.filePath);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        state.exception = e;
                    }

                    working = false;
                });

                while (working)
                {
                    yield return null;
                }
            }

            if (state.exception != null)
            {
                Debug.LogWarning("Download failed: " + state.exception);
                if (OnDownloadError != null)
                {
                    OnDownloadError(state);
                }
                yield break;
            }

            if (OnDownloadProgressChanged != null)
            {
                OnDownloadProgressChanged(fileName, 1f);
            }

            if (OnDownloadComplete != null)
            {
                OnDownloadComplete(state.url);
            }
        }

        private static void Unzip(string zipPath, string targetPath)
        {
            using (ZipInputStream zip = new ZipInputStream(File.OpenRead(zipPath)))
            {
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    if (entry.IsFile)
                    {
                        using (FileStream target = File.Create(targetPath))
                        {
                            zip.CopyTo(target);
                        }
                    }
                }
            }
        }
    }
}
