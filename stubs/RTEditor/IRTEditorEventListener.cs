// Replacement for the Runtime Transform Gizmos (RTEditor) asset: the listener interface that selectable
// objects implement, and the event-argument classes of selection and gizmo events.
using System.Collections.Generic;
using UnityEngine;

namespace RTEditor
{
    public interface IRTEditorEventListener
    {
        bool OnCanBeSelected(ObjectSelectEventArgs selectEventArgs);
        void OnSelected(ObjectSelectEventArgs selectEventArgs);
        void OnDeselected(ObjectDeselectEventArgs deselectEventArgs);
        void OnAlteredByTransformGizmo(Gizmo gizmo);
    }

    public class ObjectSelectEventArgs
    {
        public GameObject SelectedObject { get; }

        public ObjectSelectEventArgs(GameObject selectedObject)
        {
            SelectedObject = selectedObject;
        }
    }

    public class ObjectDeselectEventArgs
    {
        public GameObject DeselectedObject { get; }

        public ObjectDeselectEventArgs(GameObject deselectedObject)
        {
            DeselectedObject = deselectedObject;
        }
    }

    public class ObjectSelectionChangedEventArgs
    {
        /// <summary>The whole selection after the change.</summary>
        public List<GameObject> SelectedObjects { get; }

        public ObjectSelectionChangedEventArgs(List<GameObject> selectedObjects)
        {
            SelectedObjects = selectedObjects;
        }
    }
}
