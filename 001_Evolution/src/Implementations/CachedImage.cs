/*
 * Loads a cached image file into a Texture2D. LoadFromCache tries to read the size from JPEG
 * segment headers and falls back to 256 by 256 when that fails. Texture2D.LoadImage then decodes
 * the bytes, which also resizes the texture to the image's real size.
 */
using System;
using System.IO;
using Evolution.Common;
using Evolution.Interfaces;
using UnityEngine;

namespace Evolution.Implementations
{
    public class CachedImage : CachedGenericFile
    {
        public override FileType Type => FileType.Image;

        public CachedImage(string path, string filename) : base(path, filename)
        {
        }

        public override object LoadFromCache()
        {
            if(!IsReady)
                throw new FileNotFoundException("File was not found or file is not yet ready to be loaded!");

            int width = 0;
            int height = 0;

            try
            {
                // Any failure here, such as a file that does not begin with 0xFF or that ends
                // early, leads to the fallback size.
                Vector2 size = GetImageSizeFromHeaders(FullPath);
                width = (int)size.x;
                height = (int)size.y;
            }
            catch (Exception)
            {
                width = 256;
                height = 256;//wait for texture to resize
            }

            byte[] bytes = File.ReadAllBytes(FullPath);
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.Apply();

            // On a decode failure the texture is destroyed before the exception is thrown.
            if (texture.LoadImage(bytes))
                return texture;
            UnityEngine.Object.Destroy(texture);
            throw new FileNotFoundException("Failed to load file!");
        }

        private Vector2 GetImageSizeFromHeaders(string path)
        {
            using (BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open)))
            {

                // Each segment is read as 0xFF, a marker byte and a two-byte length that counts
                // itself, hence the minus 2 when skipping.
                while (br.ReadByte() == 0xff)
                {
                    byte marker = br.ReadByte();
                    short chunkLength = br.ReadBigEndianInt16();
                    if (marker == 0xc0)
                    {
                        // The byte after the length is skipped before height and width are read.
                        br.ReadByte();
                        var height = br.ReadBigEndianInt16();
                        var width = br.ReadBigEndianInt16();
                        // The frame header stores the height before the width.
                        return new Vector2(width, height);
                    }
                    if (chunkLength < 0)
                    {
                        // Lengths of 0x8000 and up read as negative, and the cast restores them:
                        // -28672 becomes 36864, and 36862 bytes are skipped.
                        ushort unsignedChunkLength = (ushort)chunkLength;
                        br.ReadBytes(unsignedChunkLength - 2);
                    }
                    else
                    {

                        br.ReadBytes(chunkLength - 2);
                    }
                }
            }
            throw new ArgumentException("Could not get image width");
        }
    }
}
