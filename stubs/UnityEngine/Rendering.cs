// Stand-in for Unity rendering assets and renderers (Texture2D, Sprite, Shader, Material, Renderer, SpriteRenderer, MeshRenderer): they hold values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite
            {
                name = texture != null ? texture.name : "",
                rect = rect
            };
    }

    public sealed class Shader : Object
    {
    }

    // Named colours as the shader would hold them; color is "_Color", mainTextureScale the scale of "_MainTex".
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        internal Renderer owner;

        private Material() { }

        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            mainTextureScale = source.mainTextureScale;
        }

        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.TryGetValue(name, out var c) ? c : Color.white;
    }

    // Renderer.material hands out this renderer's own copy of the shared material (made on first
    // use); a clone of the renderer shares that copy until it asks for its own.
    public class Renderer : Component
    {
        private Material _shared;

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => _shared;
            set => _shared = value;
        }

        public Material material
        {
            get
            {
                if (_shared == null || _shared.owner != this)
                {
                    _shared = _shared != null ? new Material(_shared) { name = _shared.name + " (Instance)" } : new Material((Shader)null);
                    _shared.owner = this;
                }
                return _shared;
            }
            set => _shared = value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Renderer
    {
    }
}
