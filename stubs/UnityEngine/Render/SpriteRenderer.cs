// Stand-in for Unity's UnityEngine.SpriteRenderer (sprite and tint state).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
