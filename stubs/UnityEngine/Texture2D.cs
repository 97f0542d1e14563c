// A plain stand-in for the Unity engine, not Unity: a texture held as an RGBA32 byte store on the
// CPU, row 0 at the bottom. Apply has no GPU to upload to.
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        private readonly byte[] m_Data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Data = new byte[width * height * 4];
        }

        public int width { get; }
        public int height { get; }

        // Coordinates outside the texture wrap around (repeat).
        public Color GetPixel(int x, int y)
        {
            int i = (((y % height + height) % height) * width + (x % width + width) % width) * 4;
            return new Color32(m_Data[i], m_Data[i + 1], m_Data[i + 2], m_Data[i + 3]);
        }

        public Color32[] GetPixels32()
        {
            Color32[] colors = new Color32[width * height];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new Color32(m_Data[i * 4], m_Data[i * 4 + 1], m_Data[i * 4 + 2], m_Data[i * 4 + 3]);
            return colors;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != width * height)
                throw new ArgumentException("SetPixels32 needs one colour for each pixel of the texture.");
            for (int i = 0; i < colors.Length; i++)
            {
                m_Data[i * 4] = colors[i].r;
                m_Data[i * 4 + 1] = colors[i].g;
                m_Data[i * 4 + 2] = colors[i].b;
                m_Data[i * 4 + 3] = colors[i].a;
            }
        }

        public void LoadRawTextureData(byte[] data)
        {
            Array.Copy(data, m_Data, m_Data.Length);
        }

        public void Apply(bool updateMipmaps)
        {
        }
    }
}
