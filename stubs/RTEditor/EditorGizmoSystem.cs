// Replacement for the Runtime Transform Gizmos (RTEditor) asset: EditorGizmoSystem owns the translation gizmo.
using UnityEngine;

namespace RTEditor
{
    public class EditorGizmoSystem : MonoBehaviour
    {
        private static EditorGizmoSystem instance;
        [SerializeField] private TranslationGizmo translationGizmo;

        public static EditorGizmoSystem Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<EditorGizmoSystem>();
                return instance;
            }
        }

        /// <summary>The scene's translation gizmo; created under this object when none was wired.</summary>
        public TranslationGizmo TranslationGizmo
        {
            get
            {
                if (translationGizmo == null)
                {
                    var go = new GameObject("TranslationGizmo");
                    go.transform.parent = transform;
                    translationGizmo = go.AddComponent<TranslationGizmo>();
                }
                return translationGizmo;
            }
            set { translationGizmo = value; }
        }

        private void Awake()
        {
            if (instance == null) instance = this;
        }
    }
}
