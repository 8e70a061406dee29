// Replacement for the Runtime Transform Gizmos (RTEditor) asset: EditorObjectSelection keeps the objects
// the user selected and raises SelectionChanged. SetSelectedObjects is the user's click.
using System.Collections.Generic;
using UnityEngine;

namespace RTEditor
{
    public class EditorObjectSelection : MonoBehaviour
    {
        public delegate void ObjectSelectionChangedHandler(ObjectSelectionChangedEventArgs args);

        private static EditorObjectSelection instance;
        private readonly List<GameObject> selected = new List<GameObject>();

        public static EditorObjectSelection Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<EditorObjectSelection>();
                return instance;
            }
        }

        public event ObjectSelectionChangedHandler SelectionChanged;

        public List<GameObject> SelectedGameObjects => new List<GameObject>(selected);

        private void Awake()
        {
            if (instance == null) instance = this;
        }

        /// <summary>Replaces the selection. Each listener component may refuse (OnCanBeSelected).</summary>
        public void SetSelectedObjects(IEnumerable<GameObject> objects)
        {
            if (!RuntimeEditorApplication.EditingAllowed) return;
            var wanted = new List<GameObject>();
            foreach (var go in objects)
            {
                if (go != null && !wanted.Contains(go) && CanBeSelected(go)) wanted.Add(go);
            }
            var deselected = new List<GameObject>();
            foreach (var go in selected)
            {
                if (!wanted.Contains(go)) deselected.Add(go);
            }
            var added = new List<GameObject>();
            foreach (var go in wanted)
            {
                if (!selected.Contains(go)) added.Add(go);
            }
            if (deselected.Count == 0 && added.Count == 0) return;

            selected.Clear();
            selected.AddRange(wanted);
            foreach (var go in deselected) NotifyDeselected(go);
            foreach (var go in added)
            {
                foreach (var l in Listeners(go)) l.OnSelected(new ObjectSelectEventArgs(go));
            }
            SelectionChanged?.Invoke(new ObjectSelectionChangedEventArgs(new List<GameObject>(selected)));
        }

        /// <summary>The selected objects are being deleted: the selection forgets them and SelectionChanged is raised.</summary>
        public void OnDeleted()
        {
            if (selected.Count == 0) return;
            var deselected = new List<GameObject>(selected);
            selected.Clear();
            foreach (var go in deselected) NotifyDeselected(go);
            SelectionChanged?.Invoke(new ObjectSelectionChangedEventArgs(new List<GameObject>()));
        }

        private static bool CanBeSelected(GameObject go)
        {
            foreach (var l in Listeners(go))
            {
                if (!l.OnCanBeSelected(new ObjectSelectEventArgs(go))) return false;
            }
            return true;
        }

        private static void NotifyDeselected(GameObject go)
        {
            if (go == null) return;
            foreach (var l in Listeners(go)) l.OnDeselected(new ObjectDeselectEventArgs(go));
        }

        internal static IEnumerable<IRTEditorEventListener> Listeners(GameObject go)
        {
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is IRTEditorEventListener l) yield return l;
            }
        }
    }
}
