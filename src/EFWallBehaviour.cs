/*
 * Aims this object's first child at NextPoint, and shows that child's first child only while
 * NextPoint is set. Aiming happens only when UpdateLookAtPoint runs, never per frame.
 */
using UnityEngine;

public class EFWallBehaviour : MonoBehaviour
{
    Transform EFWallObj;

    public Transform NextPoint;

    // Start is called before the first frame update
    void Start()
    {
        EFWallObj = transform.GetChild(0);
        UpdateLookAtPoint();
    }

    public void UpdateLookAtPoint()
    {
        if (NextPoint != null)
        {
            EFWallObj.GetChild(0).gameObject.SetActive(true);
            EFWallObj.LookAt(NextPoint);
        }
        else
        {
            EFWallObj.GetChild(0).gameObject.SetActive(false);
        }
    }
}
