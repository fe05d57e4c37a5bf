// Stand-in for the Unity engine (UnityEngine): Resources.Load from <AppContext.BaseDirectory>/Resources and the asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Load looks under the Resources folder beside the program for the path plus a known text or
    /// image extension. It wraps the file as a TextAsset, Texture2D or Sprite according to the
    /// requested type, and caches the result per type and path until that object is destroyed.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (_cache.TryGetValue(key, out var cached) && cached) return cached;
            Object asset = null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(basePath, TextExtensions);
                if (file != null) asset = new TextAsset(File.ReadAllBytes(file));
            }
            if (asset == null && (systemTypeInstance.IsAssignableFrom(typeof(Sprite)) || systemTypeInstance.IsAssignableFrom(typeof(Texture2D))))
            {
                string file = FindFile(basePath, ImageExtensions);
                if (file != null)
                {
                    var texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(file));
                    asset = systemTypeInstance.IsAssignableFrom(typeof(Sprite)) ? new Sprite(texture) : (Object)texture;
                }
            }
            if (asset == null) return null;
            asset.name = Path.GetFileName(path);
            _cache[key] = asset;
            return asset;
        }

        internal static void ResetCache() { _cache.Clear(); }

        private static string FindFile(string basePath, string[] extensions)
        {
            foreach (var ext in extensions)
                if (File.Exists(basePath + ext)) return basePath + ext;
            return null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public byte[] bytes { get { return (byte[])_bytes.Clone(); } }
        public string text { get { return new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true).ReadToEnd(); } }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum TextureWrapMode { Clamp = 1 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mip chain are ignored, and only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the size from a PNG or JPEG header; pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    int marker = data[i + 1], length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing here, while Unity uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        internal Sprite(Texture2D texture) { this.texture = texture; }
        /// <summary>
        /// Rect and pivot are ignored here, unlike Unity, which cuts the sprite from that rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(texture); }
        public Texture2D texture { get; }
        // 100 pixels per unit, centred pivot.
        public Bounds bounds { get { return new Bounds(new Vector3(texture.width / 100f, texture.height / 100f, 0f)); } }
    }

    public sealed class AudioClip : Object { }

    // Nothing is rendered here, so a material takes its shader properties without keeping them.
    public class Material : Object
    {
        public void SetColor(string name, Color value) { }
        public void SetColor(int nameID, Color value) { }
        public void SetTextureOffset(string name, Vector2 value) { }
        public void SetTextureScale(string name, Vector2 value) { }
    }

    public sealed class Shader : Object
    {
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }
}
