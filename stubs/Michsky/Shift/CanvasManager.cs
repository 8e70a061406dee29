// Replacement for the Shift UI asset's CanvasManager (Michsky.UI.Shift): the UI canvas scale and the canvas
// size in UI units (screen size divided by the scale).
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class CanvasManager : MonoBehaviour
    {
        private static CanvasManager instance;

        static CanvasManager()
        {
            Engine.Resetting += () => instance = null;
        }

        public static CanvasManager Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<CanvasManager>();
                return instance;
            }
        }

        /// <summary>Screen pixels per UI unit.</summary>
        public float RealUIScale = 1f;

        public float ScaledWidth => Screen.width / RealUIScale;
        public float ScaleHeight => Screen.height / RealUIScale;

        private void Awake()
        {
            instance = this;
        }
    }
}
