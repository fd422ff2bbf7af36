// Stand-in for the Unity engine: meshes, materials, renderers, sprites, textures, Graphics, GL and Light, kept plain.
using System;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];

        /// <summary>
        /// Both recalculate methods do nothing here, while Unity rebuilds the normals from the
        /// triangles and the bounds from the vertices.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Every name gives a new shader here, while Unity's Shader.Find returns null for a
            // shader it cannot find.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// Only the name, shader and colour are copied here, while Unity's copy constructor copies
        /// every property of the source material.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        private Material _material;
        private bool _ownsMaterial;

        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return _material; }
            set { _material = value; _ownsMaterial = false; }
        }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!_ownsMaterial && _material != null)
                {
                    // The copy keeps the shared material's name here, while Unity adds "
                    // (Instance)" to the name of the renderer's own copy.
                    _material = new Material(_material);
                    _ownsMaterial = true;
                }
                return _material;
            }
            set { _material = value; _ownsMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (_pixels == null) _pixels = new Color[width * height];
            _pixels[y * width + x] = color;
        }


        /// <summary>
        /// Apply does nothing here, while Unity uploads the pixels set so far to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// The depth argument is ignored here, while Unity uses it as the depth buffer's bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Graphics
    {
        // Fills dest with source, printed as a draw over the whole of dest (so a clear shows).
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null) return;
            Host.Print("draw " + Label(source) + " on " + Label(dest) + " at (0, 0, " + dest.width + ", " + dest.height + ")");
        }

        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            if (texture == null) return;
            var target = RenderTexture.active != null ? Label(RenderTexture.active) : "screen";
            Host.Print("draw " + Label(texture) + " on " + target + " at (" + Whole(screenRect.x) + ", " + Whole(screenRect.y)
                + ", " + Whole(screenRect.width) + ", " + Whole(screenRect.height) + ")");
        }

        private static int Whole(float value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        // Unnamed textures (e.g. a clear colour made on the fly) read as "<w>x<h> texture".
        private static string Label(Texture texture)
        {
            return string.IsNullOrEmpty(texture.name) ? texture.width + "x" + texture.height + " texture" : texture.name;
        }
    }

    public static class GL
    {
        /// <summary>
        /// The body is empty here, while Unity sets the projection so that drawing works in pixel
        /// coordinates.
        /// </summary>
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
    }

    public class Light : Behaviour
    {
    }
}
