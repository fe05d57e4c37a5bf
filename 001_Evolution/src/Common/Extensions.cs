using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Evolution.Common
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The first component of the object that is a T (an interface or a class), or null.
        /// </summary>
        public static T GetInterface<T>(this GameObject gameObject) where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public static bool TryGetComponent<T>(this GameObject gameObject, ref T component) where T : class
        {
            component = gameObject.GetComponent<T>();
            return component != null;
        }
    }

    public static class TransformExtensions
    {
        public static void DestroyChildren(this Transform transform)
        {
            for (var i = transform.childCount - 1; i >= 0; i--)
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    public static class CollectionExtensions
    {
        public static T Find<T>(this IEnumerable<T> source, Predicate<T> match)
        {
            foreach (var item in source)
                if (match(item))
                    return item;
            return default(T);
        }

        public static List<T> FindAll<T>(this IEnumerable<T> source, Predicate<T> match)
        {
            return source.Where(x => match(x)).ToList();
        }
    }

    public static class ExceptionExtensions
    {
        private const int ErrorHandleDiskFull = 0x27;
        private const int ErrorDiskFull = 0x70;
        // Where the runtime reports the POSIX error number (ENOSPC) instead of the Windows code.
        private const int NoSpaceLeftOnDevice = 28;

        public static bool IsDiskFull(this Exception exception)
        {
            var code = exception.HResult & 0xFFFF;
            return code == ErrorHandleDiskFull || code == ErrorDiskFull || code == NoSpaceLeftOnDevice;
        }
    }

    public static class BinaryReaderExtensions
    {
        /// <summary>
        /// Reads a big-endian 16 bit value, as JPEG stores them.
        /// </summary>
        public static short ReadBigEndianInt16(this BinaryReader reader)
        {
            var bytes = reader.ReadBytes(2);
            return (short) ((bytes[0] << 8) | bytes[1]);
        }
    }
}
