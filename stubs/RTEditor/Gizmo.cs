// Replacement for the Runtime Transform Gizmos (RTEditor) asset: Gizmo and TranslationGizmo. A drag
// (BeginDrag/DragBy/EndDrag, the user's mouse) moves the selected objects and raises the drag events.
using System.Collections.Generic;
using UnityEngine;

namespace RTEditor
{
    public class Gizmo : MonoBehaviour
    {
        public delegate void GizmoDragStartHandler(Gizmo gizmo);
        public delegate void GizmoDragUpdateHandler(Gizmo gizmo);
        public delegate void GizmoDragEndHandler(Gizmo gizmo);

        public event GizmoDragStartHandler GizmoDragStart;
        public event GizmoDragUpdateHandler GizmoDragUpdate;
        public event GizmoDragEndHandler GizmoDragEnd;

        public bool IsDragging { get; private set; }

        protected void RaiseDragStart() { GizmoDragStart?.Invoke(this); }
        protected void RaiseDragUpdate() { GizmoDragUpdate?.Invoke(this); }
        protected void RaiseDragEnd() { GizmoDragEnd?.Invoke(this); }

        /// <summary>Stand-in input: the user grabs the gizmo. Nothing happens with an empty selection.</summary>
        public bool BeginDrag()
        {
            if (IsDragging || !RuntimeEditorApplication.EditingAllowed) return false;
            var selection = Selection();
            if (selection.Count == 0) return false;
            transform.position = Center(selection);
            IsDragging = true;
            RaiseDragStart();
            return true;
        }

        /// <summary>Stand-in input: the user releases the gizmo.</summary>
        public void EndDrag()
        {
            if (!IsDragging) return;
            IsDragging = false;
            RaiseDragEnd();
        }

        protected static List<GameObject> Selection()
        {
            var eos = EditorObjectSelection.Instance;
            var list = eos != null ? eos.SelectedGameObjects : new List<GameObject>();
            list.RemoveAll(go => go == null);
            return list;
        }

        protected static Vector3 Center(List<GameObject> objects)
        {
            Vector3 sum = Vector3.zero;
            foreach (var go in objects) sum += go.transform.position;
            return objects.Count > 0 ? sum / objects.Count : Vector3.zero;
        }
    }

    public class TranslationGizmo : Gizmo
    {
        /// <summary>Stand-in input: the user drags by a world offset; every selected object moves by it.</summary>
        public void DragBy(Vector3 worldOffset)
        {
            if (!IsDragging) return;
            var selection = Selection();
            foreach (var go in selection)
            {
                go.transform.position += worldOffset;
            }
            transform.position = Center(selection);
            foreach (var go in selection)
            {
                foreach (var l in EditorObjectSelection.Listeners(go)) l.OnAlteredByTransformGizmo(this);
            }
            RaiseDragUpdate();
        }

        /// <summary>Stand-in input: a whole drag, start, one move and release.</summary>
        public void Drag(Vector3 worldOffset)
        {
            if (!BeginDrag()) return;
            DragBy(worldOffset);
            EndDrag();
        }
    }
}
