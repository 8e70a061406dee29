// Replacement for the Pegasus asset: PegasusCapture, the component that records a path of camera points.
using UnityEngine;

namespace Pegasus
{
    public class PegasusCapture : MonoBehaviour
    {
        public PegasusPath m_path = new PegasusPath();
    }
}
