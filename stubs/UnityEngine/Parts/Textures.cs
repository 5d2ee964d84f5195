// Stand-in for Unity's Sprite, Texture2D and TextureFormat (not the real engine): textures keep their pixel bytes in memory; nothing is uploaded or drawn.
using System;
using System.Text;

namespace UnityEngine {
    public class Sprite : Object {
        // Assets are made by Resources (a placeholder named after its file).
        internal Sprite() { }
    }

    public enum TextureFormat {
        RGBA32 = 4,
    }

    public class Texture2D : Object {
        byte[] pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        // Copies the first width*height*4 bytes (RGBA32); too little data is an error, as in the engine.
        public void LoadRawTextureData(byte[] data) {
            if (data == null || data.Length < pixels.Length) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            Array.Copy(data, pixels, pixels.Length);
        }

        public void Apply() { }

        // Not a real JPEG: the stand-in's plain encoding is a binary PPM (P6 header, then the RGB bytes of each pixel), deterministic and non-empty.
        public byte[] EncodeToJPG() {
            byte[] header = Encoding.ASCII.GetBytes("P6\n" + width + " " + height + "\n255\n");
            byte[] result = new byte[header.Length + width * height * 3];
            header.CopyTo(result, 0);
            for (int i = 0, o = header.Length; i < width * height; i++, o += 3) Array.Copy(pixels, i * 4, result, o, 3);
            return result;
        }
    }
}
