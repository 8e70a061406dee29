// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster (engine not available here).
// Answers from EventSystem.ObjectsUnderPointer (stand-in state): the objects there that lie
// in this raycaster's own hierarchy (its canvas), front-most first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            int index = 0;
            foreach (GameObject go in EventSystem.HitObjects())
            {
                for (Transform t = go.transform; t != null; t = t.parent)
                {
                    if (t == transform)
                    {
                        resultAppendList.Add(EventSystem.MakeResult(go, eventData, this, index++));
                        break;
                    }
                }
            }
        }
    }
}
