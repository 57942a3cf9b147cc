// Stand-in for UnityEngine's rendering types: Renderer, SpriteRenderer, Sprite, Texture/Texture2D/RenderTexture,
// Material, Shader, Mesh, Camera, Canvas, CanvasRenderer, ImageConversion. Nothing is drawn: these hold their
// values. Renderer.isVisible is answered from the main camera's orthographic view (Camera.main: the enabled camera
// tagged "MainCamera"); a renderer's bounds are its transform position +- its size times lossyScale, halved.
// Art loaded from Resources is a blank placeholder: a sprite is 1x1 unit (100x100 pixels at 100 pixels per unit).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] pixels; // RGBA32, bottom row first; allocated when first written or read

        internal Texture2D() : this(100, 100) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Copies pixels of the active render target into this texture; nothing was drawn, so they are clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var data = Pixels();
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int row = destY + y;
                if (row < 0 || row >= height) continue;
                for (int x = 0; x < w; x++)
                {
                    int col = destX + x;
                    if (col < 0 || col >= width) continue;
                    Array.Clear(data, (row * width + col) * 4, 4);
                }
            }
        }

        internal byte[] Pixels()
        {
            return pixels ?? (pixels = new byte[width * height * 4]);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public static class ImageConversion
    {
        /// <summary>The texture as a PNG file (8-bit RGBA, not interlaced).</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            byte[] pixels = tex.Pixels();
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                // PNG rows go top to bottom; texture rows are stored bottom first.
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0); // filter: none
                    z.Write(pixels, y * w * 4, w * 4);
                }
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)w);
            WriteBigEndian(header, 4, (uint)h);
            header[8] = 8;  // bit depth
            header[9] = 6;  // colour type: RGBA
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4];
            WriteBigEndian(buf, 0, (uint)data.Length);
            s.Write(buf, 0, 4);
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            WriteBigEndian(buf, 0, crc);
            s.Write(buf, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }

        private static void WriteBigEndian(byte[] buf, int at, uint v)
        {
            buf[at] = (byte)(v >> 24);
            buf[at + 1] = (byte)(v >> 16);
            buf[at + 2] = (byte)(v >> 8);
            buf[at + 3] = (byte)v;
        }
    }

    public class Sprite : Object
    {
        private Rect spriteRect;
        private float spritePixelsPerUnit;

        /// <summary>A blank placeholder sprite: 100x100 pixels at 100 pixels per unit, i.e. 1x1 unit, pivot at the centre.</summary>
        internal Sprite()
        {
            spriteRect = new Rect(0, 0, 100, 100);
            spritePixelsPerUnit = 100f;
        }

        public Rect rect { get { return spriteRect; } }
        public float pixelsPerUnit { get { return spritePixelsPerUnit; } }

        /// <summary>In local units, centred on the pivot (the middle of the sprite).</summary>
        public Bounds bounds
        {
            get
            {
                return new Bounds(Vector3.zero,
                    new Vector3(spriteRect.width / spritePixelsPerUnit, spriteRect.height / spritePixelsPerUnit, 0f));
            }
        }
    }

    public partial class Shader : Object
    {
    }

    public partial class Material : Object
    {
        /// <summary>A blank placeholder material (what Resources.Load gives for art).</summary>
        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Vector2 mainTextureOffset { get; set; }
    }

    /// <summary>A placeholder mesh: one quad, 4 vertices and 6 indices in a single submesh.</summary>
    public class Mesh : Object
    {
        public uint GetIndexCount(int submesh)
        {
            CheckSubmesh(submesh);
            return 6;
        }

        public uint GetIndexStart(int submesh)
        {
            CheckSubmesh(submesh);
            return 0;
        }

        public uint GetBaseVertex(int submesh)
        {
            CheckSubmesh(submesh);
            return 0;
        }

        private static void CheckSubmesh(int submesh)
        {
            if (submesh != 0)
            {
                throw new IndexOutOfRangeException("Specified sub mesh is out of range. Must be less than subMeshCount.");
            }
        }
    }

    /// <summary>A Component, not a Behaviour: it has its own enabled flag.</summary>
    public class Renderer : Component
    {
        private bool rendererEnabled = true;
        private Material sharedMat;
        [NonSerialized] private bool ownsMaterial; // this renderer made or was given its own material (not copied by Instantiate)

        public bool enabled
        {
            get { return rendererEnabled; }
            set { rendererEnabled = value; }
        }

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return sharedMat; }
            set { sharedMat = value; ownsMaterial = false; }
        }

        /// <summary>This renderer's own material: on first read, a copy of the shared one, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMat != null)
                {
                    sharedMat = new Material(sharedMat) { name = sharedMat.name + " (Instance)" };
                }
                ownsMaterial = true;
                return sharedMat;
            }
            set
            {
                sharedMat = value;
                ownsMaterial = true;
            }
        }

        /// <summary>World-space box: transform position +- (LocalSize() * lossyScale) / 2.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 local = LocalSize();
                Vector3 scale = transform.lossyScale;
                var size = new Vector3(Mathf.Abs(local.x * scale.x), Mathf.Abs(local.y * scale.y), 0f);
                return new Bounds(transform.position, size);
            }
        }

        internal virtual Vector2 LocalSize()
        {
            return Vector2.zero;
        }

        /// <summary>Whether the main camera sees it: enabled, on an active object, and its bounds overlap the view.</summary>
        public bool isVisible
        {
            get
            {
                if (!rendererEnabled || !gameObject.activeInHierarchy) return false;
                Camera cam = Camera.main;
                if (cam == null) return false;
                Rect view = cam.ViewRect();
                Bounds b = bounds;
                return b.max.x >= view.xMin && b.min.x <= view.xMax && b.max.y >= view.yMin && b.min.y <= view.yMax;
            }
        }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public class SpriteRenderer : Renderer
    {
        private static Material spritesDefault;

        private Sprite currentSprite;
        private Vector2 drawSize = Vector2.one;

        /// <summary>Starts with the shared default sprite material, as in Unity.</summary>
        public SpriteRenderer()
        {
            if (spritesDefault == null) spritesDefault = new Material { name = "Sprites-Default" };
            sharedMaterial = spritesDefault;
        }

        public Sprite sprite
        {
            get { return currentSprite; }
            set
            {
                currentSprite = value;
                if (drawMode == SpriteDrawMode.Simple && value != null)
                {
                    drawSize = value.bounds.size;
                }
            }
        }

        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public SpriteDrawMode drawMode { get; set; }

        /// <summary>The drawn size in local units; it is what the sprite covers in Sliced and Tiled modes.</summary>
        public Vector2 size
        {
            get { return drawSize; }
            set { drawSize = value; }
        }

        internal override Vector2 LocalSize()
        {
            if (drawMode != SpriteDrawMode.Simple) return drawSize;
            return currentSprite != null ? (Vector2)currentSprite.bounds.size : Vector2.zero;
        }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> enabledCameras = new List<Camera>();

        private float? fixedAspect;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                enabledCameras.RemoveAll(cam => cam == null);
                foreach (Camera cam in enabledCameras)
                {
                    if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        private void OnEnable()
        {
            if (!enabledCameras.Contains(this)) enabledCameras.Add(this);
        }

        private void OnDisable()
        {
            enabledCameras.Remove(this);
        }

        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height of the target (the screen unless a render texture is set), unless set.</summary>
        public float aspect
        {
            get { return fixedAspect ?? (float)pixelWidth / pixelHeight; }
            set { fixedAspect = value; }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>Draws nothing: there is no screen.</summary>
        public void Render() { }

        /// <summary>The world rectangle the camera sees: position +- (orthographicSize * aspect, orthographicSize).</summary>
        internal Rect ViewRect()
        {
            Vector3 p = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Rect(p.x - halfWidth, p.y - halfHeight, halfWidth * 2f, halfHeight * 2f);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect view = ViewRect();
            return new Vector3(
                (position.x - view.xMin) / view.width * pixelWidth,
                (position.y - view.yMin) / view.height * pixelHeight,
                position.z - transform.position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect view = ViewRect();
            return new Vector3(
                view.xMin + position.x / pixelWidth * view.width,
                view.yMin + position.y / pixelHeight * view.height,
                transform.position.z + position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    /// <summary>Holds what a UI element draws; here only its presence matters.</summary>
    public class CanvasRenderer : Component
    {
    }
}
