// Stand-in for Unity's textures, sprites and webcam capture: pixels live in a plain Color32 array; nothing is uploaded or captured (no webcams).
using System;
using System.IO;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RFloat = 18, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RFloat = 14, DefaultHDR = 9 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Reinitialize(width, height);
        }

        public TextureFormat format { get; private set; }

        void Reinitialize(int width, int height)
        {
            base.width = width;
            base.height = height;
            _pixels = new Color32[Math.Max(0, width * height)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return _pixels.Length == 0 ? default(Color) : (Color)_pixels[y * width + x];
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < _pixels.Length && i < colors.Length; i++)
            {
                _pixels[i] = colors[i];
            }
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])_pixels.Clone();
        }

        public void Apply()
        {
        }

        // Nothing is rendered, so the read pixels are blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        // Takes the size from a PNG or JPEG header; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            int w = 0, h = 0;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            if (w <= 0 || h <= 0)
            {
                return false;
            }
            Reinitialize(w, h);
            return true;
        }

        // Encodes the pixels, top row first, as a JPEG at the given quality (StbImageWriteSharp).
        public byte[] EncodeToJPG(int quality = 75)
        {
            var rgba = new byte[_pixels.Length * 4];
            for (int i = 0; i < _pixels.Length; i++)
            {
                var p = _pixels[(height - 1 - i / width) * width + i % width];
                rgba[i * 4] = p.r;
                rgba[i * 4 + 1] = p.g;
                rgba[i * 4 + 2] = p.b;
                rgba[i * 4 + 3] = p.a;
            }
            var jpg = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, jpg, quality);
            return jpg.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
            this.format = format;
        }

        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth, textureToCopy.format)
        {
            enableRandomWrite = textureToCopy.enableRandomWrite;
            antiAliasing = textureToCopy.antiAliasing;
        }

        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format = RenderTextureFormat.ARGB32;
        public bool enableRandomWrite;
        public int antiAliasing = 1;

        /// <summary>
        /// Create always returns true and allocates nothing, and Release frees nothing; Unity
        /// creates and destroys the GPU render target here.
        /// </summary>
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        internal Vector4 outerUV => texture == null || texture.width == 0 || texture.height == 0 ? new Vector4(0, 0, 1, 1)
            : new Vector4(rect.xMin / texture.width, rect.yMin / texture.height, rect.xMax / texture.width, rect.yMax / texture.height);

        internal Vector4 innerUV
        {
            get
            {
                var o = outerUV;
                if (texture == null || texture.width == 0 || texture.height == 0)
                {
                    return o;
                }
                return new Vector4(o.x + border.x / texture.width, o.y + border.y / texture.height, o.z - border.z / texture.width, o.w - border.w / texture.height);
            }
        }

        /// <summary>
        /// The extrude and meshType arguments are ignored and no sprite mesh is generated; Unity
        /// uses them to build the sprite's geometry.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border };
        }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];

        public WebCamTexture()
        {
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
        }

        public bool isPlaying => false;
        public bool didUpdateThisFrame => false;

        /// <summary>
        /// The size is always 16 by 16 here; Unity reports 16 by 16 only until the camera delivers
        /// its first frame, then the real size.
        /// </summary>
        public override int width => 16;
        public override int height => 16;

        public void Play() { }
        public void Pause() { }
        public void Stop() { }

        public Color32[] GetPixels32()
        {
            return new Color32[width * height];
        }

        /// <summary>
        /// A non-null array is returned unchanged and unfilled; Unity writes the current frame's
        /// pixels into it.
        /// </summary>
        public Color32[] GetPixels32(Color32[] colors)
        {
            return colors ?? GetPixels32();
        }
    }
}
