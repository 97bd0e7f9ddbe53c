/*
 * Evaluates Bezier curves over a LinearPath's points by repeated linear interpolation. PlotLine
 * samples PlotPoint at evenly spaced positions. PlotPoint shrinks the point list by one per pass.
 * With a positive smoothness it stops early and recurses on a three-point curve taken around the
 * position.
 */
using UnityEngine;

public static class CurveBezier {

    #region "3-point curve"

    /*
    Arguments:
        0: corners array: starting point, controlPoint(s) and endpoint of the curve.
        1: pointAmount: how many points to create along the curve
    */
        
    public static Vector3[] PlotLine( LinearPath corners, int pointAmount = 20, int smoothness = -1, bool debug = false ) {
        
        Vector3[] points = new Vector3[ pointAmount ];
        
        // Positions are i/pointAmount, so 20 points give 0, 0.05 … 0.95, and position 1 is not
        // sampled.
        float step = 1f / pointAmount;
        for (int i = 0; i < pointAmount; i++) {
            points[ i ] = PlotPoint( corners, step*i, smoothness, debug );
        }
        return points;
    }

    public static Vector3 PlotPoint( LinearPath corners, float curvePosition = 0.5f, int smoothness = -1, bool debug = false ) {
        
        curvePosition = Mathf.Clamp01( curvePosition );
        Vector3[] points = corners.points;
        
        // Fewer than two points cannot be interpolated, so the origin is returned.
        if (points.Length < 2) {
            return Vector3.zero;
        }
        
        int cornersAmount = points.Length-1;
        
        if (smoothness > 0) {
            cornersAmount = System.Math.Min( cornersAmount, smoothness );
        }
        
        // Each pass lerps neighbours, so four points with no smoothness go 4→3→2→1 over three
        // passes.
        while( --cornersAmount > -1 ) {
            int j = points.Length-1;

            Vector3[] tempPoints = new Vector3[ j ];
            
            while( --j > -1 ) {
                    
                if (debug) {
                    float d = cornersAmount / (float)(points.Length-1);
                    Debug.DrawLine( points[j], points[j+1], smoothness > 0 ? new Color(d,1,1) : new Color(1,d,1), 5 );
                }
                
                tempPoints[ j ] = Vector3.Lerp( points[ j ], points[ j+1 ], curvePosition );
            }
            
            points = tempPoints;
        
        }

        // With a positive smoothness, several points remain. Three samples spaced 1/points.Length
        // around the position are taken from that polyline, and the middle of their curve is
        // returned.
        if (smoothness > 0 && points.Length > 1) {
            // advanced bezier
            float bump = 1f / points.Length;
            Vector3[] advanced = new LinearPath( points ).GetPointsOnPath( new float[3]{ curvePosition-bump, curvePosition, curvePosition+bump }, false, false );

            return PlotPoint( (LinearPath)advanced, 0.5f, -1, false);
            
        } else {
            
            // static 2-point bezier
            return points[0];
        }
    }



    #endregion
}
