// Stand-in for Unity's UnityEngine.UI.Selectable, the base of the interactive widgets (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
    }
}
