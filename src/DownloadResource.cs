/*
 * Downloads a zipped asset bundle from its URL, reports progress, unpacks it at the bundle path
 * and reports the outcome through three events. Download is a coroutine. The WebClient callbacks
 * may run off the main thread, so they only set local flags, and the coroutine polls those flags
 * once per frame so that events fire on the main thread. Unzipping runs on its own thread, which
 * shares unzipFilename and errorOccurred with the coroutine; the coroutine checks it with Join(0)
 * each frame. Completion with unzipping false and every error path destroy this GameObject.
 */
using UnityEngine;
using System.Collections;
using Zenrilin;
using System.IO;

using System.Net;
using System;

public class DownloadResource : MonoBehaviour
{
    /// <summary>
    /// unzipping true means the download finished and extraction is starting; false means the
    /// bundle is fully installed.
    /// </summary>
    public delegate void onDownloadCompletedEventDelegate(bool unzipping);
    public delegate void onDownloadProgressChangedEventDelegate(float progress);
    public delegate void onDownloadErrorEventDelegate(string error);

    public event onDownloadProgressChangedEventDelegate onDownloadProgressChangedEvent;
    public event onDownloadCompletedEventDelegate onDownloadCompletedEvent;
    public event onDownloadErrorEventDelegate onDownloadErrorEvent;

    /// <summary>
    /// Set by Download just before the unzip thread starts. That thread reads it as the bundle path
    /// without the .zip suffix.
    /// </summary>
    string unzipFilename = null;
    /// <summary>
    /// Written by the unzip thread and read by Download only after that thread has ended. Download
    /// resets it after reading so it does not carry into a later call.
    /// </summary>
    bool errorOccurred = false;

    void Awake()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// A null bundle makes the coroutine end at once without raising any event.
    /// </summary>
    public IEnumerator Download(ZenrilinAssetBundle bundle)
    {
        if (bundle != null)
        {
            string bundleFilename = bundle.Path;
            Debug.LogWarning("[Resource] Start downloading... " + bundleFilename);

            // Removes leftovers of an earlier attempt, including a partial zip, before a new one
            // is written.
            CleanBundlefile(bundle);

            // The archive is fetched from the bundle URL with .zip appended and saved to the
            // bundle path with .zip appended.
            string downloadFilename = bundle.Url + ".zip";
            Debug.Log(downloadFilename);
            bool downloadFailed = false;

            using (WebDownload client = new WebDownload())
            {
                float progress = 0f;
                bool needUpdateProgress = false;

                client.Headers[HttpRequestHeader.Accept] = "text/html, image/png, image/jpeg, image/gif, */*;q=0.1";
                client.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0 (Windows; U; Windows NT 6.1; de; rv:1.9.2.12) Gecko/20101026 Firefox/3.6.12";

                System.Net.DownloadProgressChangedEventHandler progressHandler = (sender, e) =>
                {
                    // ProgressPercentage runs from 0 to 100, so 45 becomes 0.45. The flag is
                    // raised only when the value changes, so repeated reports cause no extra
                    // events.
                    float p = e.ProgressPercentage/ 100f;
                    if(progress != p)
                    {
                        progress = p;
                        needUpdateProgress = true;
                    }
                };

                bool complete = false;
                // Runs on error too. Whether the download succeeded is decided afterwards by
                // checking the recorded error and whether the zip exists.
                System.ComponentModel.AsyncCompletedEventHandler complateHandler = (sender, e) =>
                {
                    if(e.Error != null)
                    {
                        downloadFailed = true;
                        Debug.LogWarning(e.Error.Message);
                        Debug.LogWarning(e.Error.StackTrace);
                    }
                    Debug.Log("Complete");
                    complete = true;
                };

                client.DownloadProgressChanged += progressHandler;

                client.DownloadFileCompleted += complateHandler;

                client.DownloadFileAsync(new Uri(downloadFilename), bundleFilename + ".zip");

                // Loops until the client is idle and the completed handler has run. A progress
                // change is forwarded on the frame after its flag is raised.
                while(client.IsBusy || complete == false) {
                    yield return null;

                    if(needUpdateProgress == true)
                    {
                        needUpdateProgress = false;
                        onProgressChanged(progress);
                    }
                }
            }

            // A missing zip file counts as failure even when no error was reported.
            if (downloadFailed == false && File.Exists(bundleFilename + ".zip") == true)
            {
                Debug.LogWarning("[Resource] Download complete. unzipping...");
                // Reports full progress and the start of unzipping before extraction begins.
                onProgressChanged(1f);
                onCompleted(true);
                yield return new WaitForEndOfFrame();

                // 다운로드 완료 페인팅을 보장해줌
                yield return new WaitForEndOfFrame();

                unzipFilename = bundleFilename;
                var thread = new System.Threading.Thread(UnzipCompressedfile);
                thread.Start();
                // Join(0) returns at once, so the coroutine yields a frame while the thread still
                // runs instead of blocking the main thread.
                while(thread.Join(0) == false)
                {
                    yield return null;
                }

                if (errorOccurred == true)
                {
                    errorOccurred = false;
                    // For a bad archive, both the zip and any partly extracted file are removed
                    // before the error is raised.
                    CleanBundlefile(bundle);
                    onError("zipfile error");
                }
                else
                {
                    // On success only the zip is deleted; the extracted bundle stays.
                    CleanBundlefile(bundle, true);
                    onCompleted(false);                 
                }
            }
            else
            {
                CleanBundlefile(bundle);
                // A failed download raises the error event with an empty message.
                onError(string.Empty);
            }
        }
    }

    /// <summary>
    /// Runs on a worker thread. It returns without touching errorOccurred when no filename is set
    /// or the zip is missing.
    /// </summary>
    void UnzipCompressedfile()
    {
        if (string.IsNullOrEmpty(unzipFilename) == true)
        {
            return;
        }

        string zipFilename = unzipFilename + ".zip";
        string destFilename = unzipFilename;

        if (File.Exists(zipFilename) == false)
        {
            return;
        }

        try
        {
            errorOccurred = false;

            using (FileStream file = new FileStream(zipFilename, FileMode.Open))
            {
                using (ICSharpCode.SharpZipLib.Zip.ZipInputStream zip = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(file))
                {
                    ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry;
                    while ((zipEntry = zip.GetNextEntry()) != null)
                    {
                        // Path.GetFileName gives an empty string for an entry name ending in a
                        // slash, so directory entries are skipped.
                        string directoryName = Path.GetFileName(zipEntry.Name);

                        if (string.IsNullOrEmpty(directoryName) == false)
                        {
                            // Every file entry is written to the bundle path itself, and
                            // File.Create truncates it, so with several file entries the last
                            // one's bytes remain.
                            string targetName = destFilename;
                            using (var fileWriter = File.Create(targetName))
                            {
                                int size = 2048;
                                var buffer = new byte[2048];
                                while (true)
                                {
                                    // Copies in 2048-byte chunks until Read returns 0 at the end
                                    // of the current entry.
                                    size = zip.Read(buffer, 0, buffer.Length);
                                    if (size > 0)
                                    {
                                        fileWriter.Write(buffer, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch 
        {
            // An exception while opening or reading the archive or writing the file is reported
            // only through this flag.
            errorOccurred = true;
        }
    }

    void onError(string error)
    {
        if (onDownloadErrorEvent != null)
        {
            onDownloadErrorEvent(error);
        }

        // Listeners are notified first, then the downloader is destroyed.
        UnityEngine.Object.Destroy(gameObject);
    }

    void onProgressChanged(float progress)
    {
        if (onDownloadProgressChangedEvent != null)
        {
            onDownloadProgressChangedEvent(progress);
        }
    }

    void onCompleted(bool unzipping)
    {
        if (onDownloadCompletedEvent != null)
        {
            onDownloadCompletedEvent(unzipping);
        }

        // Only the final completion destroys the object; the earlier call with true keeps it alive
        // for extraction.
        if (unzipping == false)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Makes sure the dlc folder under persistentDataPath exists, then deletes the files matching
    /// the bundle's PathPattern and the same pattern with .zip appended. With zipfileOnly set, the
    /// first group is kept.
    /// </summary>
    void CleanBundlefile(ZenrilinAssetBundle bundle, bool zipfileOnly = false)
    {
        string dirPath = Path.Combine(Application.persistentDataPath, "dlc");
        if (Directory.Exists(dirPath) == false)
        {
            Directory.CreateDirectory(dirPath);
        }

        string pattern = bundle.PathPattern;

        if (zipfileOnly == false)
        {
            DeleteFiles(pattern);
        }

        pattern = pattern + ".zip";

        DeleteFiles(pattern);
    }

    void DeleteFiles(string pattern)
    {
        // The pattern is split into a folder and a file-name part that may hold wildcards;
        // Directory.GetFiles throws if that folder does not exist.
        var files = Directory.GetFiles(Path.GetDirectoryName(pattern), Path.GetFileName(pattern));

        foreach (string file in files)
        {
            if(File.Exists(file) == true)
            {
                File.Delete(file);
            }
        }
    }

}

#region class WebDownload : WebClient

/// <summary>
/// WebClient whose requests get a configurable Timeout.
/// </summary>
public class WebDownload : WebClient
{              
    /// <summary>
    /// Time in milliseconds
    /// </summary>
    public int Timeout { get; set; }

    /// <summary>
    /// 6,000,000 ms is 100 minutes.
    /// </summary>
    public WebDownload() : this(6000000) { }

    public WebDownload(int timeout)
    {
        this.Timeout = timeout;
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
        // The timeout is set on each request the client creates, whenever the base class returns
        // one.
        var request = base.GetWebRequest(address);
        if (request != null)
        {
            request.Timeout = this.Timeout;
        }
        return request;
    }


}
#endregion
