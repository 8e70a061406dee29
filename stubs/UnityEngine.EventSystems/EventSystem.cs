// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (engine not available here).
// Nothing is drawn, so there is nothing to hit-test: what lies under the pointer is the
// stand-in-only static list ObjectsUnderPointer (front-most first), which the host and tests
// set (the user's mouse over UI). Raycasts answer from it, skipping inactive or destroyed objects.
// Engine.Reset clears it and current.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        /// <summary>The enabled EventSystem (set in OnEnable, as in Unity); null when there is none.</summary>
        public static EventSystem current { get; set; }

        /// <summary>Stand-in only: the UI objects under the pointer, front-most first.</summary>
        public static readonly List<GameObject> ObjectsUnderPointer = new List<GameObject>();

        static EventSystem()
        {
            Engine.Resetting += () =>
            {
                current = null;
                ObjectsUnderPointer.Clear();
            };
        }

        /// <summary>Stand-in only: replaces the objects under the pointer (none clears it).</summary>
        public static void SetObjectsUnderPointer(params GameObject[] objects)
        {
            ObjectsUnderPointer.Clear();
            ObjectsUnderPointer.AddRange(objects);
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
                current = null;
        }

        public bool IsPointerOverGameObject()
        {
            return HitObjects().Count > 0;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in HitObjects())
                raycastResults.Add(MakeResult(go, eventData, null, raycastResults.Count));
        }

        internal static List<GameObject> HitObjects()
        {
            var hits = new List<GameObject>();
            foreach (GameObject go in ObjectsUnderPointer)
                if (go != null && go.activeInHierarchy)
                    hits.Add(go);
            return hits;
        }

        internal static RaycastResult MakeResult(GameObject go, PointerEventData eventData, BaseRaycaster module, int index)
        {
            return new RaycastResult
            {
                gameObject = go,
                module = module,
                distance = 0f,
                index = index,
                screenPosition = eventData != null ? eventData.position : Vector2.zero,
            };
        }
    }
}
