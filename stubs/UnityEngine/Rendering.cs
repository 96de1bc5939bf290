// Stand-in for the Unity engine's renderer-side objects (Sprite, Texture2D, Material,
// SpriteRenderer, TrailRenderer, Camera, Canvas) and 2D physics bodies: Unity cannot run on these
// machines and nothing is drawn or simulated here. Each object keeps the values the scripts set,
// so that the scripts can read them back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D() { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }

        /// <summary>Nothing is rendered, so there are no pixels to read.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, name = "" };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Material source) { name = source.name; properties = new Dictionary<string, object>(source.properties); }

        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetColor(string name, Color value) => properties[name] = value;
        public bool HasProperty(string name) => properties.ContainsKey(name);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Gradient { }

    public class TrailRenderer : Renderer
    {
        public Gradient colorGradient;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;

        public static void ForceUpdateCanvases() { }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];

        public ContactPoint2D GetContact(int index) => contacts[index];
    }
}
