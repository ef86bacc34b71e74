// Stand-in for the Unity engine: sprites and sprite renderers. Nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds => default;
    }
}
