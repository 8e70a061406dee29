// Replacement for the Volumetric Lines asset's VolumetricLineBehavior (VolumetricLines): a glowing line
// from StartPos to EndPos in the object's local space; here the end points are kept (nothing is drawn).
using UnityEngine;

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
        [SerializeField] private Vector3 m_startPos;
        [SerializeField] private Vector3 m_endPos;

        public Vector3 StartPos
        {
            get => m_startPos;
            set => m_startPos = value;
        }

        public Vector3 EndPos
        {
            get => m_endPos;
            set => m_endPos = value;
        }
    }
}
