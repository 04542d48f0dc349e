// Stand-in for Unity's UnityEngine.Renderer (base of drawn components; state only, nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }
}
