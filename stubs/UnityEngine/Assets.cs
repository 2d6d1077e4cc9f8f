// Stands in for Unity's asset types (UnityEngine.Sprite, Texture, Texture2D, RenderTexture, Material, Shader,
// AudioClip) and ImageConversion/ScreenCapture: they keep sizes, pixels and settings; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps a size and a pixel array, but Apply and ReadPixels do nothing, unlike Unity,
    /// which uploads pixels to the GPU and copies them from the active render target; the format
    /// and mipmap arguments are ignored.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;

        // A blank 1x1 placeholder, made by Resources.Load (there is no art).
        Texture2D()
            : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
            : this(width, height)
        {
        }

        internal void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    int tx = x + i;
                    int ty = y + j;
                    if (tx >= 0 && ty >= 0 && tx < width && ty < height)
                    {
                        _pixels[ty * width + tx] = colors[j * blockWidth + i];
                    }
                }
            }
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // A placeholder: the PNG signature only, no image data.
        public byte[] EncodeToPNG()
        {
            return new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }

        /// <summary>
        /// The pivot is ignored, so bounds stay centred on zero, unlike Unity, where the pivot
        /// places the sprite's bounds.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Vector4> _globalVectors = new Dictionary<string, Vector4>();

        // Nothing is compiled, so any name is found.
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            _globalVectors[name] = value;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public static class ImageConversion
    {
        // Reads the size from a PNG header; the pixels are left white.
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
            {
                return false;
            }
            int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            tex.Resize(w, h);
            Color[] white = new Color[w * h];
            for (int i = 0; i < white.Length; i++)
            {
                white[i] = Color.white;
            }
            tex.SetPixels(0, 0, w, h, white);
            return true;
        }
    }

    public static class ScreenCapture
    {
        // Nothing is drawn, so nothing is captured.
        public static void CaptureScreenshot(string filename, int superSize) { }
    }
}
