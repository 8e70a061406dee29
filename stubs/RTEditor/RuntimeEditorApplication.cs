// Replacement for the Runtime Transform Gizmos (RTEditor) asset: RuntimeEditorApplication, the switch of
// the runtime editor. While it is disabled, selection and gizmo drags are ignored.
using UnityEngine;

namespace RTEditor
{
    public class RuntimeEditorApplication : MonoBehaviour
    {
        private static RuntimeEditorApplication instance;

        public static RuntimeEditorApplication Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<RuntimeEditorApplication>();
                return instance;
            }
        }

        private void Awake()
        {
            if (instance == null) instance = this;
        }

        /// <summary>True unless a RuntimeEditorApplication exists and is switched off.</summary>
        internal static bool EditingAllowed
        {
            get
            {
                var app = Instance;
                return app == null || app.enabled;
            }
        }
    }
}
