// Replacement for the Volumetric Lines asset's VolumetricLineBehavior (VolumetricLines): a glowing line
// to EndPos in the object's local space; here the end point is kept (nothing is drawn).
using UnityEngine;

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
        [SerializeField] private Vector3 m_endPos;

        public Vector3 EndPos
        {
            get => m_endPos;
            set => m_endPos = value;
        }
    }
}
