// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (engine not available here).
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }
    }
}
