// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult (engine not available here).
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public int index;
        public Vector2 screenPosition;
    }
}
