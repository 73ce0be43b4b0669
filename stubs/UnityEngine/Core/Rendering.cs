// Stand-in for Unity's UnityEngine.Camera, Screen, Input, Renderer, SpriteRenderer, Sprite,
// Texture2D and Gizmos. Nothing is drawn: sprites are blank placeholders with bounds, a renderer is
// visible while its bounds overlap the main camera's view, the screen is 1920x1080, and the mouse
// position is set by the host. Camera.main is the first enabled camera tagged "MainCamera", else a
// built-in orthographic camera of size 5 at the origin, kept outside the scenes.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static Camera builtIn;
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                // Unity returns null when no enabled camera is tagged MainCamera.
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                if (builtIn == null) builtIn = GameObject.CreatePrefab("Main Camera").AddComponent<Camera>();
                return builtIn;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        internal Rect View
        {
            get
            {
                Vector3 c = transform.position;
                return new Rect(c.x - orthographicSize * aspect, c.y - orthographicSize, 2 * orthographicSize * aspect, 2 * orthographicSize);
            }
        }

        /// <summary>
        /// The mapping is always orthographic and ignores the camera's rotation, unlike Unity,
        /// which also handles perspective cameras and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect v = View;
            return new Vector3(v.x + p.x / Screen.width * v.width, v.y + p.y / Screen.height * v.height, transform.position.z + p.z);
        }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool isEnabled = true;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>
        /// Unity sets isVisible from real rendering by any camera, scene-view ones included; here
        /// it is an x-y overlap test against Camera.main at call time.
        /// </summary>
        public bool isVisible
        {
            get
            {
                Bounds b = bounds;
                Rect v = Camera.main.View;
                return enabled && gameObject.activeInHierarchy && b.max.x >= v.xMin && b.min.x <= v.xMax && b.max.y >= v.yMin && b.min.y <= v.yMax;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 a = transform.TransformPoint(local.min), b = transform.TransformPoint(local.max);
                Vector3 c = transform.TransformPoint(new Vector3(local.min.x, local.max.y)), d = transform.TransformPoint(new Vector3(local.max.x, local.min.y));
                Vector3 min = Vector3.Min(Vector3.Min(a, b), Vector3.Min(c, d)), max = Vector3.Max(Vector3.Max(a, b), Vector3.Max(c, d));
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public sealed class Sprite : Object
    {
        private Vector2 normalizedPivot;
        private float pixelsPerUnit;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        // Local bounds in world units: the rect's size over pixelsPerUnit, around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
                return new Bounds(new Vector3((0.5f - normalizedPivot.x) * size.x, (0.5f - normalizedPivot.y) * size.y), size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, normalizedPivot = pivot, pixelsPerUnit = pixelsPerUnit, name = "" };
        }
    }

    // Scene-view drawing: nothing to draw headless.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
