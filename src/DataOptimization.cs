/*
 * Finds ground points in a scanned point cloud and smooths suspect ones in place. Optimization
 * unpacks the flat arrays into cloud, scanLines and scanIndices. IdentifyGroundPlane files every
 * point into the point_idxs grid by (scanline, scan index) and gathers candidates, and
 * FitPlaneToPoints fits a plane to them. FilterGroundPoints then keeps grid points near that plane
 * in ground_point_idxs, and RepairGroundPoints rewrites x and z of inconsistent ground points in
 * the caller's array. The stages pass data only through fields, so they must run in this order
 * inside one Optimization call, which is also where the lists are created.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class DataOptimization : MonoBehaviour
{
    /// <summary>
    /// Set by Start from the first instance; later instances leave it unchanged.
    /// </summary>
    public static DataOptimization Instance;

    public bool EnableOptimization = false;
    public GameObject ShowPlane;

    private List<Vector3> cloud;
    private List<Vector3> groundCloud;
    /// <summary>
    /// Grid from (scanline, scan index) to a position in cloud; 0 marks an empty cell, which is why
    /// cloud index 0 is never stored.
    /// </summary>
    private int[,] point_idxs = new int[96, 1200];
    /// <summary>
    /// Cloud positions of points accepted as ground; FilterGroundPoints replaces it with a 60-row
    /// grid, so only rows below 60 are read afterwards.
    /// </summary>
    private int[,] ground_point_idxs = new int[96, 1200];

    private List<int> scanLines;
    private List<int> scanIndices;

    /// <summary>
    /// Scratch values shared by all stages; each use overwrites them before reading.
    /// </summary>
    int idx;
    float x, y, z;
    int scanline, scanindex, stride, idx0, idx1;
    Vector3 pt, pt0, pt1;
    double z_diff0, z_diff1, z_diff01, z_max_diff;
    Vector3 centroid;
    double xx, xy, xz, yy, yz, zz;
    double det_x, det_z, det_y, det_max;
    Vector3 normal;
    float d;

    int window_radius = 15;
    double threshold_x = 0.05f;
    double threshold_y = 0.5f;
    double y_diff0, y_diff1, threshold;

    List<Vector3> window = new List<Vector3>();
    double avg_x, avg_z, threshold_z;

    double curr_z_radius, z_radius0, z_radius1, ref_z_radius;

    int pointIndex, refIndex, counter;
    Vector3 currPoint, refPt;

    int degreeDiv;
    double degree;

    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Filter points from the ground
    public void Optimization(float[] points, int[] extra, int pointCount)
    {
        cloud = new List<Vector3>(pointCount);
        groundCloud = new List<Vector3>(pointCount);
        scanLines = new List<int>(pointCount);
        scanIndices = new List<int>(pointCount);

        for (int i = 0; i < pointCount; i++)
        {
            // Each point takes 4 floats in points and 4 ints in extra; point i starts at i*4, so
            // pointCount must not exceed a quarter of either array's length.
            idx = i * 4;
            x = points[idx + 0];
            // y is negated on the way in; RepairGroundPoints writes back only x and z, so the
            // flipped y never reaches points.
            y = -points[idx + 1];
            z = points[idx + 2];
            cloud.Add(new Vector3(x, y, z));

            // Only the second and third ints of each record are read, as scanline and scan index.
            scanline = extra[idx + 1];
            scanindex = extra[idx + 2];
            scanLines.Add(scanline);
            scanIndices.Add(scanindex);
        }

        // Stage 1: Identify Ground Plane
        Plane groundPlane = IdentifyGroundPlane();

        // Stage 2: Filter out Points from the Ground
        FilterGroundPoints(cloud, groundPlane);

        // Repair broken points
        RepairGroundPoints(points);
    }

    private Plane IdentifyGroundPlane()
    {
        // Both grids are zeroed on every call so cells from the previous cloud do not read as
        // points.
        Array.Clear(point_idxs, 0, point_idxs.Length);
        Array.Clear(ground_point_idxs, 0, ground_point_idxs.Length);

        for (int i = 1; i < cloud.Count; i++)   // skip 0
        {
            scanline = scanLines[i];
            scanindex = scanIndices[i];
            if (scanline >= 96 || scanindex >= 1200) { continue; }
            // A later point with the same cell overwrites an earlier one.
            point_idxs[scanline, scanindex] = i;
        }
        
        // Only odd rows 1 to 59 are sampled, so rows i-1 and i+1 always exist; the column range
        // narrows by 6 at each end per row.
        for (int i = 1; i < 60; i += 2)
        {
            for (int j = i * 6; j < 1200 - i * 6; j++)
            {
                // stride falls from 11 at row 1 to 6 at row 59 (10 - 5 + 1), so higher rows are
                // sampled more densely.
                stride = ((10 - (i / 10)) + 1);
                if (j % stride != 0 || point_idxs[i, j] == 0) { continue; }

                idx0 = point_idxs[i - 1, j];
                idx1 = point_idxs[i + 1, j];
                // An empty neighbour gives no vertical reference, so both must be present.
                if (idx0 == 0 || idx1 == 0) { continue; }

                pt = cloud[point_idxs[i, j]];
                // Only points with y at or below zero are candidates; since y was negated on
                // input, this tests the sign of the raw value.
                if (pt.y > 0.0f) { continue; }

                pt0 = cloud[idx0];
                pt1 = cloud[idx1];

                z_diff0 = Mathf.Abs(pt.z - pt0.z);
                z_diff1 = Mathf.Abs(pt.z - pt1.z);
                z_diff01 = Mathf.Abs(pt0.z - pt1.z);
                // The allowed z jump grows with the row: row 21 gives 0.105.
                z_max_diff = i * 0.005;

                // Points whose z agrees with both vertical neighbours, or whose neighbours agree
                // within twice the limit, are left out; what is kept are points where z changes
                // across adjacent rows.
                if ((z_diff0 < z_max_diff && z_diff1 < z_max_diff) || z_diff01 < z_max_diff * 2.0) { continue; }
                groundCloud.Add(pt);
            }
        }

        return FitPlaneToPoints(groundCloud);
    }

    private Plane FitPlaneToPoints(List<Vector3> points)
    {
        // Fewer than 800 candidates returns the default plane (up normal, distance 0), which
        // VisualizePlane treats as no fit.
        if (points.Count < 800)
        {
            UnityEngine.Debug.LogWarning("Point size is too small for reliable fitting. " + points.Count);
            return new Plane(Vector3.up, Vector3.zero);
        }
        // compute the centroid of the point cloud
        centroid = Vector3.zero;
        foreach (var point in points)
        {
            centroid += point;
        }
        centroid /= points.Count;

        // next, we need to compute the covariance matrix of the point cloud
        xx = xy = xz = 0.0f;
        yy = yz = 0.0f;
        zz = 0.0f;
        foreach (var point in points)
        {
            Vector3 centeredPoint = point - centroid;
            xx += centeredPoint.x * centeredPoint.x;
            xy += centeredPoint.x * centeredPoint.y;
            xz += centeredPoint.x * centeredPoint.z;
            yy += centeredPoint.y * centeredPoint.y;
            yz += centeredPoint.y * centeredPoint.z;
            zz += centeredPoint.z * centeredPoint.z;
        }

        // Each det is a 2x2 minor of the covariance matrix; the largest decides which normal
        // component is fixed at 1 and serves as the divisor for the other two.
        det_x = yy * zz - yz * yz;
        det_y = xx * zz - xz * xz;
        det_z = xx * yy - xy * xy;
        det_max = Math.Max(det_x, Math.Max(det_y, det_z));
        if (det_max < 0.0f)
        {
            UnityEngine.Debug.LogWarning("Determinant is negative, fitting failed.");
            return new Plane(Vector3.up, Vector3.zero);
        }

        normal = Vector3.zero;
        // The 1e-8 tolerance matches det_max back to the minor it came from; ties go to x, then y.
        if (Math.Abs(det_max - det_x) < 1e-8)
        {
            normal = new Vector3(1.0f, (float)((yz * xz - xy * zz) / det_x), (float)((xy * yz - xz * yy) / det_x));
        }
        else if (Math.Abs(det_max - det_y) < 1e-8)
        {
            normal = new Vector3((float)((yz * xz - xy * zz) / det_y), 1.0f, (float)((xy * xz - yz * xx) / det_y));
        }
        else
        {
            normal = new Vector3((float)((yz * xy - xz * yy) / det_z), (float)((xz * xy - yz * xx) / det_z), 1.0f);
        }
        // normalize the normal vector
        normal.Normalize();

        // compute the distance from the origin to the plane
        d = -(normal.x * centroid.x + normal.y * centroid.y + normal.z * centroid.z);
        return new Plane(normal, d);
    }

    private void VisualizePlane(Plane groundPlane)
    {
        // The default plane from a failed fit hides ShowPlane instead of drawing it.
        if (groundPlane.normal == Vector3.up && Mathf.Approximately(groundPlane.distance, 0))
        {
            ShowPlane.SetActive(false);
            return;
        }
        if (ShowPlane == null)
        {
            UnityEngine.Debug.LogWarning("ShowPlane is not assigned.");
            return;
        }
        ShowPlane.SetActive(true);
        // set the center of the plane
        Vector3 center = -groundPlane.normal * groundPlane.distance;
        ShowPlane.transform.position = center;
        // set the direction of the plane
        Quaternion rotation = Quaternion.FromToRotation(Vector3.up, groundPlane.normal);
        // LookAt turns the forward axis toward the world position equal to the normal vector.
        ShowPlane.transform.LookAt(groundPlane.normal);
        ShowPlane.transform.localScale = new Vector3(2, 1, 2);
    }

    private void FilterGroundPoints(List<Vector3> cloud, Plane groundPlane)
    {
        // ground_point_idxs = grid of detected ground points
        ground_point_idxs = new int[60, 1200];

        // Rows 1 to 59 are checked over every column; row 0 and rows 60 to 95 of point_idxs are
        // not examined.
        for (int i = 1; i < 60; i++)
        {
            for (int j = 0; j < 1200; j++)
            {
                if (point_idxs[i, j] == 0 || point_idxs[i, j] >= cloud.Count) { continue; }
                Vector3 pt = cloud[point_idxs[i, j]];

                // ignore point whose 'z' component > 60
                if (pt.z > 60f) { continue; }

                // retrieve points in adjacent scanline, too
                idx0 = i > 0 ? point_idxs[i - 1, j] : 0;
                // At row 59 idx1 stays 0, so the continuity test below is skipped and only the
                // plane distance decides.
                idx1 = i < 59 ? point_idxs[i + 1, j] : 0;

                // safe predicate conditions to avoid crash
                if (idx0 != 0 && idx1 != 0 && idx0 < cloud.Count && idx1 < cloud.Count)
                {
                    pt0 = cloud[idx0];
                    pt1 = cloud[idx1];

                    z_diff0 = Math.Abs(pt.z - pt0.z);
                    z_diff1 = Math.Abs(pt.z - pt1.z);
                    z_diff01 = Math.Abs(pt0.z - pt1.z);
                    // A grid cell's scanline equals its row i, so this is the same limit as in
                    // stage one.
                    z_max_diff = scanLines[point_idxs[i, j]] * 0.005;

                    // additional predication: compare the y coordinate as well, y_diff < 0.50
                    y_diff0 = Math.Abs(pt.y - pt0.y);
                    y_diff1 = Math.Abs(pt.y - pt1.y);

                    // && binds tighter than ||, so this is the stage-one continuity test plus both
                    // y gaps under 0.5; a point that passes is excluded from ground.
                    if ((z_diff0 < z_max_diff && z_diff1 < z_max_diff || z_diff01 < z_max_diff * 2.0) &&
                        (y_diff0 < 0.5f && y_diff1 < 0.5f))
                        continue;
                }

                d = groundPlane.GetDistanceToPoint(pt);
                // The tolerance widens with the scanline: scanline 25 gives 0.2 + 0.1 = 0.3 on
                // either side, since the signed distance is compared by absolute value.
                threshold = 0.200f + scanLines[point_idxs[i, j]] / 250.0;

                if (Math.Abs(d) >= threshold) { continue; }
                ground_point_idxs[i, j] = point_idxs[i, j];
            }
        }
    }

    private void RepairGroundPoints(float[] points)
    {
        // Reset on each call because the window loop below overwrites threshold_y.
        window_radius = 15;
        threshold_x = 0.05;
        threshold_y = 0.5;

        counter = 0;
        for (int i = 1; i < 60; i += 1)
        {
            // threshold_z is 0.2*i/6 with a floor of 0.5: rows up to 15 get 0.5, row 30 gets 1.0.
            threshold_z = 0.2 * i / 6.0;
            threshold_z = threshold_z < 0.5 ? 0.5 : threshold_z;

            for (int j = 0; j < 1200; j += 1) 
            {
                if (ground_point_idxs[i, j] == 0) { continue; }
                pointIndex = ground_point_idxs[i, j];
                currPoint = cloud[pointIndex];

                // Points within 15 columns of either edge are skipped so the window below stays
                // inside the grid, as are points with positive x or a scanline above 60.
                if (!(j >= window_radius && j < 1200 - window_radius) || 
                    currPoint.x > 0.00f || scanLines[pointIndex] > 60) { continue; }

                // choose a vector in the vertical direction
                idx0 = i > 0 ? ground_point_idxs[i - 1, j] : 0;
                // ground_point_idxs has 60 rows, so at row 59 idx1 is 0 and the point is always
                // skipped below.
                idx1 = i < 59 ? ground_point_idxs[i + 1, j] : 0;

                // Both neighbours must be present to judge the point.
                if (idx0 == 0 || idx1 == 0) { continue; }
                // (x,y,z)
                pt0 = cloud[idx0];
                pt1 = cloud[idx1];

                // Continuity here is judged on z scaled by get_pt_z_radius, not on raw z as in the
                // earlier stages.
                curr_z_radius = get_pt_z_radius(currPoint, scanIndices[pointIndex]);
                z_radius0 = get_pt_z_radius(pt0, scanIndices[idx0]);
                z_radius1 = get_pt_z_radius(pt1, scanIndices[idx1]);
                z_diff0 = Math.Abs(curr_z_radius - z_radius0);
                z_diff1 = Math.Abs(curr_z_radius - z_radius1);
                z_diff01 = Math.Abs(z_radius0 - z_radius1);
                z_max_diff = scanLines[pointIndex] * 0.005;

                // judge whether the point is damaged or not
                if ((z_diff0 < z_max_diff && z_diff1 < z_max_diff) || z_diff01 < z_max_diff * 2.0) { continue; }

                // choose the reference point in the horizontal direction (x axis)
                window.Clear();
                // The window includes the point itself, which passes every test with zero
                // differences and counts toward the total.
                for (int k = j - window_radius; k <= j + window_radius; k++) 
                {
                    if (ground_point_idxs[i, k] == 0) { continue; }
                    refIndex = ground_point_idxs[i, k];
                    refPt = cloud[refIndex];

                    // set the threshold based on the scan index different
                    threshold_y = threshold_x * Math.Abs(scanIndices[pointIndex] - scanIndices[refIndex]);
                    // 0.05 per step of scan-index gap with a floor of 0.1: a gap of 4 gives 0.2, a
                    // gap of 1 gives 0.1.
                    threshold_y = threshold_y < 0.1 ? 0.1 : threshold_y;
                    ref_z_radius = get_pt_z_radius(refPt, scanIndices[refIndex]);
                    if (Math.Abs(ref_z_radius - curr_z_radius) > threshold_z) { continue; }
                    if (Math.Abs(refPt.x - currPoint.x) > threshold_x) { continue; }
                    if (Math.Abs(refPt.y - currPoint.y) > threshold_y) { continue; }
                    window.Add(refPt);
                }

                avg_x = 0f;
                avg_z = 0f;
                // Fewer than six matches, the point itself included, leaves the point unchanged.
                if (window.Count <= 5) { continue; }
                foreach (var wp in window)
                {
                    avg_x += wp.x;
                    avg_z += wp.z; 
                }
                avg_x = avg_x / window.Count;
                avg_z = avg_z / window.Count;

                // Averages go into the caller's points array at x and z only; cloud keeps the old
                // values, so later points in this pass still compare against unrepaired
                // coordinates.
                idx = pointIndex * 4;
                points[idx + 0] = (float)avg_x;
                points[idx + 2] = (float)avg_z;
                counter++;
            }
        }
        // counter is the number of points rewritten in this call.
        UnityEngine.Debug.Log("counter: " + counter);
    }
    private double get_pt_z_radius(Vector3 point, int scanIdx) 
    {
        // The scan index is folded about 600, so 300 and 900 both give 300.
        degreeDiv = scanIdx > 600 ? 1200 - scanIdx : scanIdx;
        // The folded index maps linearly onto 30 to 90 degrees and z is divided by its sine: index
        // 0 gives 2z, index 300 (60 degrees) about 1.155z, index 600 gives z.
        degree = (degreeDiv / 600.0) * 60.0 + 30.0;
        return point.z / Math.Sin(degree * Math.PI / 180.0);
    }
}
