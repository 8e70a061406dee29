/*
 * When its flag is on, each left mouse press raycasts the UI under the cursor through the current
 * EventSystem and logs the path of the frontmost hit object. The path runs from the root transform
 * down to that object, joined by slashes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

public class AdminTools : MonoBehaviour
{
    public static AdminTools Instance;

    public bool EnableGetUIHierarchy;

    private void Awake()
    {
        // Only the first AdminTools to wake is kept; later instances leave Instance unchanged.
        if (Instance == null) Instance = this;
    }

    void Update()
    {
        if (EnableGetUIHierarchy)
        {
            if (Input.GetMouseButtonDown(0))
            {
                LogClickedUIHierarchy();
            }
        }
    }

    void LogClickedUIHierarchy()
    {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, results);

        if (results.Count > 0)
        {
            // RaycastAll sorts its results front to back, so index 0 is the element drawn on top.
            RaycastResult firstResult = results[0];
            GameObject clickedUIObject = firstResult.gameObject;
            Debug.Log(GetUIHierarchy(clickedUIObject));
        }
    }

    string GetUIHierarchy(GameObject uiObject)
    {
        StringBuilder sb = new StringBuilder();
        Transform currentTransform = uiObject.transform;

        while (currentTransform != null)
        {
            if (sb.Length > 0)
            {
                // Walking upward and inserting each parent at the front builds the path root
                // first, e.g. Button under Panel under Canvas gives "Canvas/Panel/Button".
                sb.Insert(0, currentTransform.name + "/");
            }
            else
            {
                sb.Append(currentTransform.name);
            }

            currentTransform = currentTransform.parent;
        }

        return sb.ToString();
    }
}
