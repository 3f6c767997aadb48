// Stand-in for the Unity engine: textures with real pixels, PNG files read and written with
// BigGustave, and Resources.Load of a PNG from Resources/ beside the program.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32,
        ARGB32
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode = FilterMode.Bilinear;
        internal Color[] pixels;
    }

    public class Texture2D : Texture
    {
        internal bool readable = true;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// format and mipChain are ignored in this stub; Unity creates the texture in that format,
        /// with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public Color[] GetPixels()
        {
            if (!readable) throw new UnityException("Texture '" + name + "' is not readable.");
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Does nothing in this stub; in Unity, Apply uploads changed pixels to the GPU, while here
        /// the pixel array is all there is.
        /// </summary>
        public void Apply()
        {
        }

        // Reads from RenderTexture.active, or the screen when none is active, into this texture at (x, y).
        public void ReadPixels(Rect source, int x, int y)
        {
            RenderTexture rt = RenderTexture.active ?? RenderTexture.Screen();
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    pixels[(y + j) * width + x + i] = rt.pixels[((int)source.y + j) * rt.width + (int)source.x + i];
                }
            }
        }

        // Unity's rows run bottom to top, a PNG's top to bottom.
        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - y) * width + x];
                    builder.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, y);
                }
            }
            using (var stream = new MemoryStream())
            {
                builder.Save(stream);
                return stream.ToArray();
            }
        }

        internal static Texture2D Decode(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                Png png = Png.Open(stream);
                var texture = new Texture2D(png.Width, png.Height);
                for (int y = 0; y < png.Height; y++)
                {
                    for (int x = 0; x < png.Width; x++)
                    {
                        Pixel p = png.GetPixel(x, png.Height - 1 - y);
                        texture.pixels[y * png.Width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                }
                return texture;
            }
        }

        private static byte Byte(float v)
        {
            return (byte)Math.Round(Mathf.Clamp01(v) * 255);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture { width = width, height = height, pixels = new Color[width * height] };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            temp.destroyed = true;
        }

        // Nothing is rendered here, so the screen reads as cleared to opaque black.
        internal static RenderTexture Screen()
        {
            RenderTexture screen = GetTemporary(UnityEngine.Screen.width, UnityEngine.Screen.height);
            for (int i = 0; i < screen.pixels.Length; i++) screen.pixels[i] = new Color(0, 0, 0);
            return screen;
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Copies the source pixel array as is, whatever the sizes; Unity's Blit draws the
            // source scaled to fill dest.
            dest.pixels = (Color[])source.pixels.Clone();
        }
    }

    public static class Resources
    {
        // Loaded as Unity imports a texture by default: not readable.
        public static Object Load(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            Texture2D texture = Texture2D.Decode(file);
            texture.name = path;
            texture.readable = false;
            return texture;
        }
    }
}
