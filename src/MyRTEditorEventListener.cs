/*
 * Receives runtime editor selection callbacks for its object, allows every selection request, and
 * records in Selected whether the object is currently selected; Start caches the Text found on the
 * first child's first child.
 */
using UnityEngine;
using RTEditor;
using UnityEngine.UI;


public class MyRTEditorEventListener : MonoBehaviour, IRTEditorEventListener
{
    private Text txt;
    private Vector3 pos;
    private bool Selected;
    void Start()
    {
        txt = transform.GetChild(0).GetChild(0).GetComponent<Text>();
    }
    void Update()
    {
    }
    public void OnAlteredByTransformGizmo(Gizmo gizmo)
    {
    }

    public bool OnCanBeSelected(ObjectSelectEventArgs selectEventArgs)
    {
        return true;
    }

    public void OnDeselected(ObjectDeselectEventArgs deselectEventArgs)
    {
        Selected = false;
    }

    public void OnSelected(ObjectSelectEventArgs selectEventArgs)
    {
        Selected = true;
    }


}
