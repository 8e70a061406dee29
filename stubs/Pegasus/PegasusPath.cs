// Replacement for the Pegasus asset: PegasusPath, a recorded list of camera points from which a
// PegasusManager with one POI per point can be made.
using System.Collections.Generic;
using UnityEngine;

namespace Pegasus
{
    public class PegasusPath
    {
        public class PegasusPoint
        {
            public Vector3 m_location;
            public Vector3 m_rotationEuler;

            public PegasusPoint(Vector3 location, Vector3 rotationEuler)
            {
                m_location = location;
                m_rotationEuler = rotationEuler;
            }
        }

        public List<PegasusPoint> m_points = new List<PegasusPoint>();

        public void ClearPath()
        {
            m_points.Clear();
        }

        /// <summary>A new GameObject with a PegasusManager and one POI per point, each looking 2 m along its view.</summary>
        public PegasusManager CreatePegasusFromPath()
        {
            var managerGo = new GameObject("Pegasus Manager");
            var manager = managerGo.AddComponent<PegasusManager>();
            for (int i = 0; i < m_points.Count; i++)
            {
                var poiGo = new GameObject("POI" + i);
                poiGo.transform.parent = managerGo.transform;
                poiGo.transform.position = m_points[i].m_location;
                var poi = poiGo.AddComponent<PegasusPoi>();
                poi.m_manager = manager;
                poi.m_lookatType = PegasusConstants.LookatType.Target;
                poi.m_lookatLocation = m_points[i].m_location + Quaternion.Euler(m_points[i].m_rotationEuler) * (Vector3.forward * 2f);
            }
            manager.InitialiseFlythrough();
            return manager;
        }
    }
}
