using System;
using System.Collections;
using Evolution.Common;

namespace Evolution.Interfaces
{
    /// <summary>
    /// A single downloadable file and its cache state, driven by a coroutine.
    /// </summary>
    public interface ICachedData
    {
        // The type of data that is stored in the cache.
        FileType Type { get; }

        // The filename e.g. q32ifj0.png
        string Filename { get; }

        // The directory where the file is stored e.g. "./Data/Caching/Quests/Art"
        string Path { get; }

        // The full path to the file e.g. "./Data/Caching/Quests/Art/q32ifj0.png"
        string FullPath { get; }

        // Download progress from zero to one.
        float Progress { get; }

        // Invoked when the content is loaded and ready.
        event Action Loaded;
        /// <summary>
        /// Raised instead of downloading when the disk-space check in DownloadAndCache fails.
        /// </summary>
        event Action InsufficentDiskSpace;
        /// <summary>
        /// Raised when fetching the url fails; IsReady stays false in that case.
        /// </summary>
        event Action DownloadFailed;

        // Is true when the data is loaded.
        bool IsReady { get; }

        // Is true while the data is loading.
        bool IsLoading { get; }

        // Should only be called when IsReady = true. Ensure one can cast the
        // return object into type T. For example after loading a png file it
        // think it should return a UnityEngine.Texture2D, which can be cast
        // into.
        object LoadFromCache();

        // Only use in a coroutine
        // Checks if there is sufficient disk space available. If so the file
        // will be downloaded from the given url and stored in cache. Whilst
        // downloading the Progress variable should be updated to reflect the
        // state of the download. After the download the cached data should be
        // readily available throught the LoadFromCache function. The IsReady
        // flag and Loaded event should be triggered.
        IEnumerator DownloadAndCache(string url);
    }
}
