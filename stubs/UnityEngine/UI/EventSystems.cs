// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, PointerEventData and the pointer/drag handler interfaces.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's pointer handler interfaces; PointerEventData here needs no EventSystem and holds
    /// only position.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
