/*
 * Downloads one file from a URL into a local folder and reports progress and readiness to callers.
 * DownloadAndCache is a coroutine, so it advances only while something keeps iterating it. It
 * writes the bytes to Path/Filename and signals the outcome through its events. Readiness is
 * judged only by the file existing on disk, and subclasses turn the file into an object through
 * LoadFromCache.
 */
using System;
using System.Collections;
using System.IO;
using Evolution.Common;
using Evolution.Interfaces;
using UnityEngine;

namespace Evolution.Implementations
{
    public class CachedGenericFile : ICachedData
    {
        /// <summary>
        /// Backing delegates for the events below, so the coroutine can invoke them directly.
        /// </summary>
        private Action _loaded;
        private Action _insufficientDiskSpace;
        private Action _downloadFailed;
        public virtual FileType Type => FileType.File;
        public string Filename { get; private set; }
        public string Path { get; private set; }
        public string FullPath => System.IO.Path.Combine(Path, Filename);
        public float Progress { get; private set; }

        /// <summary>
        /// Checks the disk on every call, so a file left from an earlier session counts as ready.
        /// </summary>
        public bool IsReady => File.Exists(System.IO.Path.Combine(Path, Filename));

        public bool IsLoading { get; private set; }

        public event System.Action Loaded
        {
            add { _loaded += value; }
            remove { _loaded -= value; }
        }

        public event System.Action DownloadFailed
        {
            add { _downloadFailed += value; }
            remove { _downloadFailed -= value; }
        }

        public event Action InsufficentDiskSpace
        {
            add { _insufficientDiskSpace += value; }
            remove { _insufficientDiskSpace -= value; }
        }

        public CachedGenericFile(string path, string filename)
        {
            Path = path;
            Filename = filename;
        }
        public virtual object LoadFromCache()
        {
            // Subclasses override this; the plain file type has no loaded form.
            Debug.LogError("No object could be returned!");
            return null;
        }

        /// <summary>
        /// Coroutine that reports progress each frame and raises exactly one of Loaded,
        /// DownloadFailed or InsufficentDiskSpace; a write error other than a full disk raises
        /// DownloadFailed.
        /// </summary>
        public IEnumerator DownloadAndCache(string url)
        {
            // A malformed url throws here, before IsLoading is set or any event is raised.
            Uri uri = new Uri(url);
            Directory.CreateDirectory(Path);

            IsLoading = true;
            Debug.Log($"Trying to download file from {url}");
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    // Progress keeps the last value seen before isDone and is not reset between
                    // downloads.
                    Progress = www.progress;
                    yield return null;
                }
                Debug.Log($"Finished downloading file from {url}");
                if (www.error != null)
                {
                    Debug.LogError($"Failed to get file from {url}\nError: {www.error}");
                    IsLoading = false;
                    if (_downloadFailed != null)
                        _downloadFailed.Invoke();
                }
                else
                {
                    bool success = true;
                    var file = System.IO.Path.Combine(Path, Filename);

                    try
                    {
                        if (File.Exists(file))
                            File.Delete(file);

                        File.WriteAllBytes(file, www.bytes);
                    }
                    catch (Exception e)
                    {
                        success = false;
                        // IsDiskFull, an extension on the exception, chooses between the two
                        // failure events; both are raised while IsLoading is still true.
                        if (e.IsDiskFull())
                        {
                            if (_insufficientDiskSpace != null)
                                _insufficientDiskSpace.Invoke();
                        }
                        else if (_downloadFailed != null)
                            _downloadFailed.Invoke();
                    }
                    // On success IsLoading is already false when Loaded runs.
                    IsLoading = false;
                    if (!success)
                        yield break;

                    if (_loaded != null)
                        _loaded.Invoke();
                }
            }
        }
    }
}
