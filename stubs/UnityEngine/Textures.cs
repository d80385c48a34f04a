// Stand-in for the Unity engine: Texture, Texture2D (pixels held; PNG/JPG encoding written here), RenderTexture, Sprite and ScreenCapture (blank images of the screen's size).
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
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        // Nothing is rendered, so the pixels read from the screen or RenderTexture.active are opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
        }
        public byte[] EncodeToPNG() => ImageFiles.Png(width, height, px);
        public byte[] EncodeToJPG(int quality = 75) => ImageFiles.Jpg(width, height, px);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public bool Create() => true;
        public void Release() { }
        public void ConvertToEquirect(RenderTexture equirect, Camera.MonoOrStereoscopicEye eye = Camera.MonoOrStereoscopicEye.Mono) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect };
    }

    public static class ScreenCapture
    {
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

        public static byte[] Jpg(int w, int h, Color[] px)
        {
            var o = new MemoryStream();
            void W(params int[] b) { foreach (int v in b) o.WriteByte((byte)v); }
            W(0xFF, 0xD8, 0xFF, 0xE0, 0, 16, 'J', 'F', 'I', 'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0);
            W(0xFF, 0xDB, 0, 67, 0); for (int i = 0; i < 64; i++) W(8);
            W(0xFF, 0xC0, 0, 11, 8, h >> 8, h & 255, w >> 8, w & 255, 1, 1, 0x11, 0);
            int[] bits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
            W(0xFF, 0xC4, 0, 31, 0x00); W(bits); for (int i = 0; i < 12; i++) W(i);
            W(0xFF, 0xC4, 0, 20, 0x10, 1); for (int i = 0; i < 15; i++) W(0); W(0);
            W(0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0);
            // Canonical DC codes from the bit counts; the AC table's only code is end-of-block, "0".
            int[] code = new int[12], len = new int[12];
            for (int l = 1, k = 0, c = 0; l <= 16; l++, c <<= 1) for (int j = 0; j < bits[l - 1]; j++, k++, c++) { code[k] = c; len[k] = l; }
            int acc = 0, nb = 0, prev = 0;
            void Put(int v, int n)
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    acc = (acc << 1) | ((v >> i) & 1);
                    if (++nb == 8) { o.WriteByte((byte)acc); if (acc == 0xFF) o.WriteByte(0); acc = 0; nb = 0; }
                }
            }
            for (int by = 0; by < (h + 7) / 8; by++)
                for (int bx = 0; bx < (w + 7) / 8; bx++)
                {
                    float sum = 0f;
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                        {
                            if (px == null) continue;
                            int ix = Math.Min(bx * 8 + x, w - 1), iy = h - 1 - Math.Min(by * 8 + y, h - 1);
                            Color c = px[iy * w + ix];
                            sum += 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
                        }
                    int dc = Mathf.Clamp(Mathf.RoundToInt(sum / 64f * 255f), 0, 255) - 128, diff = dc - prev, s = 0;
                    prev = dc;
                    for (int a = Math.Abs(diff); a > 0; a >>= 1) s++;
                    Put(code[s], len[s]);
                    if (s > 0) Put(diff < 0 ? diff + (1 << s) - 1 : diff, s);
                    Put(0, 1);
                }
            if (nb > 0) Put(0x7F, 8 - nb);
            W(0xFF, 0xD9);
            return o.ToArray();
        }
    }
}
