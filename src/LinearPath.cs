using UnityEngine;

/// <summary>
/// A path of straight segments through a row of points, walked by its relative position (0 = first point, 1 = last point).
/// CurveBezier and CurveCardinal plot their curves over it.
/// </summary>
public class LinearPath {

    public Vector3[] points;

    // distance from the first point to each point, rebuilt after SetDirty
    private float[] distances;
    private bool dirty = true;

    public LinearPath( Vector3[] points ) {
        this.points = points ?? new Vector3[0];
    }

    public static explicit operator LinearPath( Vector3[] points ) {
        return new LinearPath( points );
    }

    public int Length {
        get { return points.Length; }
    }

    public Vector3 this[ int index ] {
        get { return points[ index ]; }
        set {
            points[ index ] = value;
            dirty = true;
        }
    }

    /// <summary>
    /// Call after the points were changed through the points array, so the distances are measured again.
    /// </summary>
    public void SetDirty() {
        dirty = true;
    }

    public float GetTotalDistance() {
        UpdateDistances();
        return distances.Length > 0 ? distances[ distances.Length-1 ] : 0f;
    }

    /// <summary>
    /// Point at the relative position on the path, clamped to the path.
    /// </summary>
    public Vector3 GetPointOnPath( float pathPosition ) {
        return EvaluatePoint( pathPosition, true, false );
    }

    /// <summary>
    /// Points at the relative positions on the path.
    /// clamp: keep positions on the path; without it, positions below 0 or above 1 go on along the first or last segment.
    /// closed: the path runs from the last point back to the first, positions wrap around.
    /// </summary>
    public Vector3[] GetPointsOnPath( float[] pathPositions, bool clamp, bool closed ) {
        Vector3[] result = new Vector3[ pathPositions.Length ];
        for (int i = 0; i < pathPositions.Length; i++) {
            result[ i ] = EvaluatePoint( pathPositions[ i ], clamp, closed );
        }
        return result;
    }

    /// <summary>
    /// Moves the points of the path so they lie at equal distances along it; the first and last point stay.
    /// </summary>
    public static void RedistrubutePointsOnPath( LinearPath path ) {
        if (path == null || path.Length < 3) {
            return;
        }

        int count = path.Length;
        float[] positions = new float[ count ];
        for (int i = 0; i < count; i++) {
            positions[ i ] = i / (float)(count-1);
        }

        Vector3[] redistributed = path.GetPointsOnPath( positions, true, false );
        System.Array.Copy( redistributed, path.points, count );
        path.SetDirty();
    }

    private void UpdateDistances() {
        if (!dirty && distances != null && distances.Length == points.Length) {
            return;
        }

        distances = new float[ points.Length ];
        for (int i = 1; i < points.Length; i++) {
            distances[ i ] = distances[ i-1 ] + Vector3.Distance( points[ i-1 ], points[ i ] );
        }
        dirty = false;
    }

    private Vector3 EvaluatePoint( float pathPosition, bool clamp, bool closed ) {
        int count = points.Length;
        if (count == 0) {
            return Vector3.zero;
        }
        if (count == 1) {
            return points[ 0 ];
        }

        UpdateDistances();
        float openLength = distances[ count-1 ];
        float closingLength = closed ? Vector3.Distance( points[ count-1 ], points[ 0 ] ) : 0f;
        float totalLength = openLength + closingLength;
        if (totalLength <= 0f) {
            return points[ 0 ];
        }

        if (closed) {
            pathPosition -= Mathf.Floor( pathPosition );
        } else if (clamp) {
            pathPosition = Mathf.Clamp01( pathPosition );
        }

        float distance = pathPosition * totalLength;

        if (!closed && distance <= 0f) {
            return points[ 0 ] + (points[ 1 ] - points[ 0 ]).normalized * distance;
        }
        if (!closed && distance >= openLength) {
            return points[ count-1 ] + (points[ count-1 ] - points[ count-2 ]).normalized * (distance - openLength);
        }
        if (distance > openLength) {
            return Vector3.Lerp( points[ count-1 ], points[ 0 ], (distance - openLength) / closingLength );
        }

        for (int i = 1; i < count; i++) {
            if (distance <= distances[ i ]) {
                float segmentLength = distances[ i ] - distances[ i-1 ];
                float t = segmentLength > 0f ? (distance - distances[ i-1 ]) / segmentLength : 0f;
                return Vector3.Lerp( points[ i-1 ], points[ i ], t );
            }
        }
        return points[ count-1 ];
    }
}
