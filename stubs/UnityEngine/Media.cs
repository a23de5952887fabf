// Stand-in for the Unity engine's media types: audio clips and sources that play silently for their
// length, blank textures and sprites, and a camera and renderers that draw nothing.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24, ARGB32 }

    /// <summary>A blank placeholder with a length in seconds.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The channels and stream arguments are ignored and no sample data is kept: only the
            // name and the length survive, e.g. 44100 samples at 22050 Hz gives a length of 2
            // seconds.
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;
        float mStartedAt = -1f;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp(value, 0f, 1f); } }
        public void Play() { mStartedAt = Time.time; }
        public void Stop() { mStartedAt = -1f; }
        public bool isPlaying
        {
            get { return m_Clip != null && mStartedAt >= 0 && (m_Loop || Time.time - mStartedAt < m_Clip.length); }
        }
    }

    public sealed class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipChain arguments are dropped, while Unity uses them to lay out the
        /// pixel data.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>Nothing is rendered, so the screen reads back blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A valid PNG of the texture's size, every pixel black.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 3], 0, 1 + width * 3);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            byte[] word = new byte[4];
            WriteInt(word, 0, data.Length); s.Write(word, 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xffffffff;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(word, 0, (int)~crc); s.Write(word, 0, 4);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored, where Unity uses them to cut and place the sprite
            // within the texture.
            return new Sprite { texture = texture, name = texture == null ? string.Empty : texture.name };
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first live camera of the scene.</summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        /// <summary>Nothing is projected: world and screen coordinates are the same.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public sealed class SpriteRenderer : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
