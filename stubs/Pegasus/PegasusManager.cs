// Replacement for the Pegasus asset: PegasusManager flies its target (the main camera) along its POIs.
// The path is made of straight segments POI i -> POI i+1 (and back to POI 0 when Looped); the speed goes
// linearly from each POI's start speed to the next one's. Movement happens in LateUpdate while Started.
// At the end of a single-shot path the manager stays Started at 100% for one frame, then stops and, with
// PlayNextPegasus, starts m_nextPegasus (QuitApplication quits).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pegasus
{
    public class PegasusManager : MonoBehaviour
    {
        public PegasusConstants.FlythroughType m_flythroughType = PegasusConstants.FlythroughType.SingleShot;
        public PegasusConstants.FlythroughEndAction m_flythroughEndAction = PegasusConstants.FlythroughEndAction.StopFlythrough;
        public PegasusManager m_nextPegasus;
        public bool m_autoStartAtRuntime;
        /// <summary>
        /// None of the damping and auto-roll fields here are read anywhere in this stub. The camera
        /// is placed exactly on the computed point and never banks. Pegasus uses position and
        /// rotation damping to smooth the target's movement, and auto roll to bank it into turns.
        /// </summary>
        public float m_rotationDamping = 0.75f;
        public float m_positionDamping = 0.3f;
        public float m_autoRollMaxSpeed = 25f;
        public float m_autoRollMaxAngle = 15f;

        public List<PegasusPoi> m_poiList = new List<PegasusPoi>();
        public PegasusConstants.FlythroughState m_currentState = PegasusConstants.FlythroughState.Stopped;

        public float m_totalDistance;
        public TimeSpan m_totalDuration;
        /// <summary>Progress 0..1 along the whole path.</summary>
        public float m_totalDistanceTravelledPct;
        public int m_currentSegmentIdx;

        // Snapshot taken by Recompute: the POIs in play order and per segment start distance/time.
        private readonly List<PegasusPoi> pois = new List<PegasusPoi>();
        private readonly List<float> segStartDistance = new List<float>();
        private readonly List<double> segStartTime = new List<double>();
        private readonly List<double> segDuration = new List<double>();
        private double totalSeconds;
        private double flythroughTime;

        private void Start()
        {
            if (m_autoStartAtRuntime)
            {
                StartFlythrough(true);
            }
        }

        /// <summary>Rebuilds m_poiList from the POI children in sibling order and recomputes distances and times.</summary>
        public void InitialiseFlythrough()
        {
            m_poiList.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                var poi = transform.GetChild(i).GetComponent<PegasusPoi>();
                if (poi != null)
                {
                    poi.m_manager = this;
                    m_poiList.Add(poi);
                }
            }
            Recompute();

            if (pois.Count >= 2 && (m_currentState == PegasusConstants.FlythroughState.Started || m_currentState == PegasusConstants.FlythroughState.Paused))
            {
                // A running or paused flight keeps its place along the new path.
                flythroughTime = TimeAtDistance(Mathf.Clamp01(m_totalDistanceTravelledPct) * m_totalDistance);
                ApplyTime(false);
            }
            else
            {
                m_currentState = PegasusConstants.FlythroughState.Initialising;
                flythroughTime = 0;
                m_totalDistanceTravelledPct = 0f;
                m_currentSegmentIdx = 0;
            }
        }

        public void StartFlythrough(bool fullInitialise)
        {
            if (fullInitialise || m_poiList.Count == 0)
            {
                // A manager never initialised takes its POI children.
                InitialiseFlythrough();
            }
            else
            {
                Recompute();
            }
            if (pois.Count < 2)
            {
                Debug.LogWarning("Pegasus: a flythrough needs at least 2 POIs (" + name + ")");
                return;
            }
            flythroughTime = 0;
            m_currentState = PegasusConstants.FlythroughState.Started;
            ApplyTime(true);
        }

        public void PauseFlythrough()
        {
            if (m_currentState == PegasusConstants.FlythroughState.Started)
            {
                m_currentState = PegasusConstants.FlythroughState.Paused;
            }
        }

        public void ResumeFlythrough()
        {
            if (m_currentState == PegasusConstants.FlythroughState.Paused)
            {
                Recompute();
                if (pois.Count < 2) return;
                flythroughTime = TimeAtDistance(Mathf.Clamp01(m_totalDistanceTravelledPct) * m_totalDistance);
                m_currentState = PegasusConstants.FlythroughState.Started;
            }
        }

        public void StopFlythrough()
        {
            m_currentState = PegasusConstants.FlythroughState.Stopped;
            flythroughTime = 0;
            m_totalDistanceTravelledPct = 0f;
            m_currentSegmentIdx = 0;
        }

        /// <summary>Every POI gets the custom start speed (m/s).</summary>
        public void SetSpeed(float speed)
        {
            foreach (var poi in m_poiList)
            {
                if (poi == null) continue;
                poi.m_startSpeedType = PegasusConstants.SpeedType.Custom;
                poi.m_startSpeed = speed;
            }
        }

        /// <summary>Places the target at a fraction (0..1) of the whole path.</summary>
        public void MoveTargetTo(float percent)
        {
            Recompute();
            if (pois.Count == 0) return;
            flythroughTime = TimeAtDistance(Mathf.Clamp01(percent) * m_totalDistance);
            ApplyTime(true);
        }

        /// <summary>Places the target on a POI, looking as it looks when the flight passes there.</summary>
        public void MoveTargetToPoi(PegasusPoi poi)
        {
            Recompute();
            int index = pois.IndexOf(poi);
            if (index < 0) return;
            flythroughTime = index < segStartTime.Count ? segStartTime[index] : totalSeconds;
            ApplyTime(true);
        }

        private void LateUpdate()
        {
            if (m_currentState != PegasusConstants.FlythroughState.Started || pois.Count < 2)
            {
                return;
            }
            if (m_flythroughType == PegasusConstants.FlythroughType.SingleShot && m_totalDistanceTravelledPct >= 1f)
            {
                EndOfPath();
                return;
            }

            flythroughTime += Time.deltaTime;
            if (m_flythroughType == PegasusConstants.FlythroughType.Looped)
            {
                if (totalSeconds > 0) flythroughTime %= totalSeconds;
            }
            else if (flythroughTime > totalSeconds)
            {
                flythroughTime = totalSeconds;
            }
            ApplyTime(true);
        }

        private void EndOfPath()
        {
            StopFlythrough();
            switch (m_flythroughEndAction)
            {
                case PegasusConstants.FlythroughEndAction.QuitApplication:
                    Application.Quit();
                    break;
                case PegasusConstants.FlythroughEndAction.PlayNextPegasus:
                    if (m_nextPegasus != null && m_nextPegasus != this)
                    {
                        m_nextPegasus.StartFlythrough(false);
                    }
                    break;
            }
        }

        // Segment data from the current m_poiList, POI positions and speeds.
        private void Recompute()
        {
            pois.Clear();
            foreach (var poi in m_poiList)
            {
                if (poi != null) pois.Add(poi);
            }
            segStartDistance.Clear();
            segStartTime.Clear();
            segDuration.Clear();

            int n = pois.Count;
            foreach (var poi in pois)
            {
                poi.m_startSpeed = PegasusConstants.SpeedOf(poi.m_startSpeedType, poi.m_startSpeed);
            }
            int segments = n < 2 ? 0 : (m_flythroughType == PegasusConstants.FlythroughType.Looped ? n : n - 1);
            float distance = 0f;
            double time = 0;
            for (int i = 0; i < n; i++)
            {
                var poi = pois[i];
                float d = 0f;
                double duration = 0;
                if (i < segments)
                {
                    var next = pois[(i + 1) % n];
                    d = Vector3.Distance(poi.transform.position, next.transform.position);
                    double meanSpeed = (Speed(poi) + Speed(next)) / 2.0;
                    duration = d / meanSpeed;
                }
                segStartDistance.Add(distance);
                segStartTime.Add(time);
                segDuration.Add(duration);
                poi.m_segmentDistance = d;
                poi.m_segmentStartTime = TimeSpan.FromSeconds(time);
                poi.m_segmentDuration = TimeSpan.FromSeconds(duration);
                distance += d;
                time += duration;
            }
            m_totalDistance = distance;
            totalSeconds = time;
            m_totalDuration = TimeSpan.FromSeconds(time);
        }

        private static double Speed(PegasusPoi poi)
        {
            return Math.Max(0.01, poi.m_startSpeed);
        }

        private int SegmentCount => pois.Count < 2 ? 0 : (m_flythroughType == PegasusConstants.FlythroughType.Looped ? pois.Count : pois.Count - 1);

        // Time at which the flight has covered the given distance (speed linear in time within a segment).
        private double TimeAtDistance(float distance)
        {
            int segments = SegmentCount;
            if (segments == 0) return 0;
            for (int i = 0; i < segments; i++)
            {
                float d = pois[i].m_segmentDistance;
                if (distance <= segStartDistance[i] + d || i == segments - 1)
                {
                    double s = Math.Min(Math.Max(distance - segStartDistance[i], 0), d);
                    double dur = segDuration[i];
                    if (d <= 0 || dur <= 0) return segStartTime[i];
                    double v0 = Speed(pois[i]);
                    double a = (Speed(pois[(i + 1) % pois.Count]) - v0) / dur;
                    double tau = Math.Abs(a) < 1e-9 ? s / v0 : (-v0 + Math.Sqrt(Math.Max(0, v0 * v0 + 2 * a * s))) / a;
                    return segStartTime[i] + Math.Min(Math.Max(tau, 0), dur);
                }
            }
            return totalSeconds;
        }

        // Sets progress and segment from flythroughTime, and optionally moves the target there.
        private void ApplyTime(bool moveTarget)
        {
            int n = pois.Count;
            if (n == 0) return;
            int segments = SegmentCount;
            Vector3 position = pois[0].transform.position;
            Vector3 lookat = LookPoint(0, 0f);
            if (segments == 0)
            {
                m_currentSegmentIdx = 0;
                m_totalDistanceTravelledPct = 0f;
            }
            else if (m_flythroughType == PegasusConstants.FlythroughType.SingleShot && flythroughTime >= totalSeconds)
            {
                // The end of a single-shot path is the last POI.
                m_currentSegmentIdx = n - 1;
                m_totalDistanceTravelledPct = 1f;
                position = pois[n - 1].transform.position;
                lookat = LookPoint(n - 2, 1f);
            }
            else
            {
                int i = 0;
                while (i < segments - 1 && flythroughTime >= segStartTime[i + 1]) i++;
                double tau = Math.Max(0, flythroughTime - segStartTime[i]);
                double dur = segDuration[i];
                float d = pois[i].m_segmentDistance;
                double s = 0;
                if (dur > 0)
                {
                    tau = Math.Min(tau, dur);
                    double v0 = Speed(pois[i]);
                    double a = (Speed(pois[(i + 1) % n]) - v0) / dur;
                    s = Math.Min(d, v0 * tau + 0.5 * a * tau * tau);
                }
                float frac = d > 0 ? (float)(s / d) : 0f;
                // In this stub the target moves on a straight line from one POI to the next, so
                // its heading changes sharply at each POI. Pegasus instead flies the target along
                // a smooth curve through the POIs.
                position = Vector3.Lerp(pois[i].transform.position, pois[(i + 1) % n].transform.position, frac);
                lookat = LookPoint(i, frac);
                m_currentSegmentIdx = i;
                m_totalDistanceTravelledPct = m_totalDistance > 0 ? Mathf.Clamp01((segStartDistance[i] + (float)s) / m_totalDistance) : 1f;
            }

            if (!moveTarget) return;
            var camera = Camera.main;
            if (camera == null) return;
            var target = camera.transform;
            target.position = position;
            Vector3 direction = lookat - position;
            if (direction.sqrMagnitude > 1e-10f)
            {
                target.rotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
            }
        }

        // Where the target looks in segment i at fraction frac: between the POIs' look-at points
        // (LookatType.Target), or ahead along the path (LookatType.Path).
        private Vector3 LookPoint(int i, float frac)
        {
            int n = pois.Count;
            var from = pois[i];
            var to = pois[(i + 1) % n];
            if (from.m_lookatType == PegasusConstants.LookatType.Target)
            {
                Vector3 end = to.m_lookatType == PegasusConstants.LookatType.Target ? to.m_lookatLocation : from.m_lookatLocation;
                return Vector3.Lerp(from.m_lookatLocation, end, frac);
            }
            Vector3 direction = to.transform.position - from.transform.position;
            if (n < 2 || direction.sqrMagnitude < 1e-10f)
            {
                return from.transform.position + Vector3.forward;
            }
            return Vector3.Lerp(from.transform.position, to.transform.position, frac) + direction.normalized;
        }
    }
}
