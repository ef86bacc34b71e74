// Stand-in for the Unity engine: blank sprites of a given size and sprite renderers. Nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        /// <summary>A blank sprite of the given size in world units, centred on its origin.</summary>
        public static Sprite Create(float width, float height) => new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f)) };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var scale = transform.lossyScale;
                var size = Vector3.Scale(sprite.bounds.size, scale);
                return new Bounds(transform.position + Vector3.Scale(sprite.bounds.center, scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0f));
            }
        }
    }
}
