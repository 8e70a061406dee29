// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour, the base of the UI components (engine not available here).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
