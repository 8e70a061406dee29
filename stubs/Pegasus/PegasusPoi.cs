// Replacement for the Pegasus asset: PegasusPoi, one point of interest of a flythrough (a child of its
// PegasusManager). The segment values are filled in by PegasusManager.InitialiseFlythrough.
using System;
using UnityEngine;

namespace Pegasus
{
    public class PegasusPoi : MonoBehaviour
    {
        public PegasusManager m_manager;
        public PegasusConstants.LookatType m_lookatType = PegasusConstants.LookatType.Path;
        public Vector3 m_lookatLocation = Vector3.zero;
        public float m_lookAtAngle;
        public float m_lookAtDistance;
        public float m_lookAtHeight;
        public PegasusConstants.SpeedType m_startSpeedType = PegasusConstants.SpeedType.Medium;
        /// <summary>Speed (m/s) when leaving this POI; for a preset type it is set from the preset.</summary>
        public float m_startSpeed = PegasusConstants.SpeedOf(PegasusConstants.SpeedType.Medium, 0f);
        public bool m_autoRollOn;

        /// <summary>Length of the segment that starts here (0 for the last POI of a single-shot path).</summary>
        public float m_segmentDistance;
        public TimeSpan m_segmentStartTime;
        public TimeSpan m_segmentDuration;
    }
}
