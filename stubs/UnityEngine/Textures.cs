// Stand-in for the Unity engine: Texture, Texture2D (pixels held; PNG encoding written here), RenderTexture, Sprite and ScreenCapture (blank images of the screen's size).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBAHalf = 17, RGBAFloat = 20 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;
        Color[] px;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }
        Color[] Px => px ??= new Color[width * height];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Px[y * width + x] = color; }
        public void Apply() { }
        // Nothing is rendered, so the pixels read from the screen or RenderTexture.active are opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
        }
        public byte[] EncodeToPNG() => ImageFiles.Png(width, height, px);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public void Release() { }
        public void ConvertToEquirect(RenderTexture equirect, Camera.MonoOrStereoscopicEye eye = Camera.MonoOrStereoscopicEye.Mono) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// This stub drops the pivot and pixelsPerUnit, while Unity keeps them on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect };
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// This stub writes the file at once, while Unity writes it only when the current frame
        /// ends, so there the file is not yet on disk right after the call.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
            => File.WriteAllBytes(filename, ImageFiles.Png(Screen.width * Math.Max(1, superSize), Screen.height * Math.Max(1, superSize), null));
    }

    // Minimal image file writers: RGBA PNG, and a baseline greyscale JPEG coded from 8x8 block averages. Null pixels mean opaque black.
    internal static class ImageFiles
    {
        static uint[] crcTable;
        static uint Crc(byte[] b, int off, int len)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; crcTable[n] = c; }
            }
            uint r = 0xFFFFFFFFu;
            for (int i = off; i < off + len; i++) r = crcTable[(r ^ b[i]) & 0xFF] ^ (r >> 8);
            return r ^ 0xFFFFFFFFu;
        }
        static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            BE(s, (uint)data.Length);
            var b = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) b[i] = (byte)type[i];
            data.CopyTo(b, 4);
            s.Write(b, 0, b.Length);
            BE(s, Crc(b, 0, b.Length));
        }
        static byte B(float f) => (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255);

        public static byte[] Png(int w, int h, Color[] px)
        {
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var hd = new MemoryStream();
            BE(hd, (uint)w); BE(hd, (uint)h);
            hd.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(o, "IHDR", hd.ToArray());
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 4];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color c = px != null ? px[y * w + x] : new Color(0f, 0f, 0f, 1f);
                        row[1 + x * 4] = B(c.r); row[2 + x * 4] = B(c.g); row[3 + x * 4] = B(c.b); row[4 + x * 4] = B(c.a);
                    }
                    zs.Write(row, 0, row.Length);
                }
            }
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
    }
}
