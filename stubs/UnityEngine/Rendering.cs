// Stand-in for Unity's rendering components and assets (Camera, Light, renderers, Material, Texture, Sprite, ParticleSystem, CanvasGroup, RenderSettings, QualitySettings): a plain replacement so the game's scripts run outside the engine.
namespace UnityEngine
{
    // Plain top-down view: the screen point (x, y) is the world point (x, z).
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, 0, position.y));
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; } = Color.white;
        public static Color ambientEquatorColor { get; set; } = Color.white;
        public static Color ambientGroundColor { get; set; } = Color.white;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public class Renderer : Component
    {
        Material shared;
        Material instance;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared;
            set
            {
                shared = value;
                instance = null;
            }
        }

        // The renderer's own copy of its shared material, made on first access.
        public Material material
        {
            get
            {
                if (instance == null && shared != null)
                {
                    instance = new Material(shared);
                    instance.name = shared.name + " (Instance)";
                    shared = instance;
                }
                return instance;
            }
        }

        internal override void AfterCopy() => instance = null;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        internal Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Empty here: no pixels are read, unlike Unity, which copies the given rectangle of the
        /// active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite(texture.name) { texture = texture };
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty here: nothing is emitted, unlike Unity, where Play starts the particle system.
        /// </summary>
        public void Play()
        {
        }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }
}
