/*
 * Checks YMath's static helpers against answers worked out by hand, one group of helpers per fact,
 * and then their edge rules. The Near helpers compare floats, and vectors component by component,
 * within 1e-4. Facts share no state: each builds its own points, and the lists are changed only by
 * the Reverse call and by passing a list by ref to SortPointInPolygon.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Job 17: YMath's public calls against hand-computed results, then its rules.</summary>
public class MathTests
{
    const float Pi = Mathf.PI;

    static void Near(float expected, float actual) => Assert.InRange(actual, expected - 1e-4f, expected + 1e-4f);
    /// <summary>
    /// Vector2 results reach this overload through Unity's implicit conversion, with z set to 0.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Near(expected.x, actual.x); Near(expected.y, actual.y); Near(expected.z, actual.z); }
    static List<Vector3> Poly(params Vector3[] points) => new List<Vector3>(points);
    static Vector3 V(float x, float y, float z = 0f) => new Vector3(x, y, z);

    [Fact]
    public void PublicCallsGiveHandComputedResults()
    {
        Near(7f, YMath.Repeat(-3f, 0f, 10f));
        Assert.Equal(4, YMath.Repeat(1, 2, 5));
        Assert.Equal(3, YMath.Repeat(-1, 4));
        // The expected (1,2) is (2,1) turned a quarter turn counterclockwise about (1,1).
        Near(V(1, 2), YMath.RotatePoint2D(new Vector2(1, 1), Pi / 2f, new Vector2(2, 1)));
        Assert.True(YMath.SegmentIntersection(Vector2.zero, new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), out Vector2 hit));
        Near(V(1, 1), hit);
        // Quadratic Bezier at t=0.5 weights the middle value by 2·0.5·0.5 = 0.5, so 0.5·10 = 5.
        Near(5f, YMath.BezierCurve(0f, 10f, 0f, 0.5f));
        // Hermite weights at t=0.5 are 0.5 for the end point (1,0) and 0.125 for the start tangent
        // (0,1), giving (0.5, 0.125).
        Near(V(0.5f, 0.125f), YMath.HermiteCurve(Vector3.zero, V(1, 0), V(0, 1), V(0, 0), 0.5f));
        Near(1f, YMath.AreaBetweenPoints(Poly(V(0, 0), V(1, 0), V(1, 1), V(0, 1))));
        // The input is not clamped: 15 is 1.5 of the 0–10 span, which maps to 150.
        Near(150f, YMath.ChangeRange(15f, 0f, 10f, 0f, 100f));
    }

    [Fact]
    public void AnglesWrapToTheShortWay()
    {
        // The result is the first angle minus the second, wrapped: 3π/2 − 0 becomes −π/2, and 350
        // − 10 becomes −20.
        Near(-Pi / 2f, YMath.AngularDistance(3f * Pi / 2f, 0f));
        Near(-20f, YMath.AngularDistanceDeg(350f, 10f));
        Near(330f, YMath.NormaliseWrappingRange(-30f, 0f, 360f));
        // The angle is signed and turns from the second point to the third around the first, so
        // right to up gives +π/2 and up to right gives −π/2.
        Near(Pi / 2f, YMath.AngularDistance(Vector2.zero, Vector2.right, new Vector2(0, 3)));
        Near(-Pi / 2f, YMath.Angle(Vector2.up, Vector2.right));
        // A horizontal flip maps θ to π − θ, and a vertical flip maps it to −θ.
        Near(3f * Pi / 4f, YMath.FlipAngleHorizontally(Pi / 4f));
        Near(-Pi / 4f, YMath.FlipAngleVertically(Pi / 4f));
    }

    [Fact]
    public void SnapsRoundFloorAndCeilAndPickTheMainAxis()
    {
        // 763/300 ≈ 2.54 rounds to 3, so the result is 900. SnapToFloor takes −0.5 down to −1
        // (−100), and SnapToCeil takes 7.63 up to 8 (800).
        Near(900f, YMath.Snap(763f, 300f));
        Near(-100f, YMath.SnapToFloor(-50f, 100f));
        Near(800f, YMath.SnapToCeil(763f, 100f));
        // The component with the largest magnitude wins and keeps its sign: y = −2 gives down, z =
        // −3 gives back, x = 3 gives right.
        Assert.Equal(Vector3.down, YMath.VersorAlignedToNearestAxis(V(1, -2, 0.5f)));
        Assert.Equal(Vector3.back, YMath.VersorAlignedToNearestAxis(V(2, 1, -3)));
        Assert.Equal(Vector3.right, YMath.VersorAlignedToNearestAxis(V(3, 1, -2)));
    }

    [Fact]
    public void DistancesUseTheFootOnTheSegmentOrTheNearestEnd()
    {
        Near(2f, YMath.DistanceToSegment(Vector3.zero, V(4, 0), V(1, 2)));
        // (−3,4) projects before the start, so the distance is measured to (0,0): 5. (7,4)
        // projects past the end, so the distance is measured to (4,0): √(9+16) = 5.
        Near(5f, YMath.DistanceToSegment(Vector3.zero, V(4, 0), V(-3, 4)));
        Near(5f, YMath.DistanceToSegment(Vector3.zero, V(4, 0), V(7, 4)));
        Vector2 a = Vector2.zero, b = new Vector2(2, 0);
        Near(3f, YMath.PointSegmentDistance2D(a, b, new Vector2(1, -3)));
        Near(5f, YMath.PointSegmentDistance2D(a, b, new Vector2(6, 3)));
        // The interior variant gives Infinity when the foot of the perpendicular falls outside the
        // segment, and the projection is clamped to the nearer end.
        Assert.Equal(Mathf.Infinity, YMath.PointSegmentInteriorDistance2D(a, b, new Vector2(6, 3)));
        Assert.Equal(b, YMath.PointSegmentProjection(a, b, new Vector2(6, 3)));
        Assert.Equal(new Vector2(1.5f, 0), YMath.PointSegmentProjection(a, b, new Vector2(1.5f, 9)));
        // Unity's Ray normalises its direction, so the line is the z axis shifted to z=1, and the
        // point lies 2 from it.
        Near(2f, YMath.DistanceToLine(new Ray(V(0, 0, 1), V(0, 0, 5)), V(2, 0, 7)));
    }

    [Fact]
    public void SegmentsCrossWithinTheToleranceAndNeverWhenParallel()
    {
        Vector2 a1 = Vector2.zero, a2 = new Vector2(2, 0);
        Assert.False(YMath.SegmentIntersection(a1, a2, new Vector2(0, 1), new Vector2(2, 1)));
        // An end 0.0005 off the segment counts as touching but 0.002 does not, so the default
        // tolerance lies between these values.
        Assert.True(YMath.SegmentIntersection(a1, a2, new Vector2(1, 0.0005f), new Vector2(1, 1)));
        Assert.False(YMath.SegmentIntersection(a1, a2, new Vector2(1, 0.002f), new Vector2(1, 1)));
        Assert.True(YMath.SegmentIntersection(a1, a2, a2, new Vector2(3, 1)));
        // A negative tolerance of −0.002 stops a shared end point from counting as a crossing.
        Assert.False(YMath.SegmentIntersection(a1, a2, a2, new Vector2(3, 1), -0.002f));
        // A shared end point alone is not a crossing for LinesIntersect, but the overlapping
        // collinear pair on the last line is.
        Assert.False(YMath.LinesIntersect(null, V(0, 0), V(2, 2), V(2, 2), V(3, 0)));
        Assert.True(YMath.LinesIntersect(null, V(0, 0), V(2, 2), V(0, 2), V(2, 0)));
        Assert.False(YMath.LinesIntersect(null, V(0, 0), V(2, 2), V(3, 0), V(4, 3)));
        Assert.True(YMath.LinesIntersect(null, V(0, 0), V(2, 2), V(1, 1), V(3, 3)));
    }

    [Fact]
    public void SegmentEntersARectThroughAnySide()
    {
        Rect area = new Rect(0, 0, 1, 1);
        Assert.True(YMath.SegmentRectIntersection(area, new Vector2(0.5f, 0.5f), new Vector2(5, 5)));
        // Both segments stop 0.0005 outside an edge and still count, because the tolerance applies
        // here too.
        Assert.True(YMath.SegmentRectIntersection(area, new Vector2(2, 0.5f), new Vector2(1.0005f, 0.5f)));
        Assert.True(YMath.SegmentRectIntersection(area, new Vector2(0.5f, 2), new Vector2(0.5f, 1.0005f)));
        // This segment lies on x+y = 2.5 and never reaches the corner (1,1).
        Assert.False(YMath.SegmentRectIntersection(area, new Vector2(0.5f, 2), new Vector2(2, 0.5f)));
    }

    [Fact]
    public void BoundingBoxAndCentreSpanTheMinimumToTheMaximum()
    {
        Rect box = YMath.BoundingBox(new Vector2(2, -1), new Vector2(-3, 4), new Vector2(1, 1));
        Assert.Equal(new Rect(-3, -1, 5, 5), box);
        Assert.True(box.Contains(new Vector2(0, 0)));
        // The expected (1, 1.5, 1) is the middle of the points' bounding box, not their mean (1,
        // 1.33, 0.67).
        Near(V(1, 1.5f, 1), YMath.CenterPointOfPoints(Poly(V(0, 0, 0), V(2, 3, 0), V(1, 1, 2))));
    }

    [Fact]
    public void CollinearSegmentsOverlapByTheSharedLength()
    {
        float overlap;
        // Both segments lie along (2,1), and the second is given in reverse order. They share
        // (2,1)–(4,2), whose length is √5.
        Assert.True(YMath.SegmentOvelapOnSameLine(new Vector2(0, 0), new Vector2(4, 2), new Vector2(6, 3), new Vector2(2, 1), out overlap));
        Near(Mathf.Sqrt(5f), overlap);
        Assert.True(YMath.SegmentOvelapOnSameLine(new Vector2(1, 5), new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 2), out overlap));
        Near(1f, overlap);
        Assert.False(YMath.SegmentOvelapOnSameLine(new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 0)));
        // Parallel segments that are not collinear give false, as do collinear segments with a gap
        // between them.
        Assert.False(YMath.SegmentOvelapOnSameLine(new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1)));
        // (1,1.1) lies about 0.07 off the diagonal, which is enough to count as off the segment.
        Assert.False(YMath.PointLiesOnSegment(new Vector2(0, 0), new Vector2(2, 2), new Vector2(1, 1.1f)));
    }

    [Fact]
    public void TriangulationClipsEarsOfEitherWinding()
    {
        List<Vector3> ccw = Poly(V(0, 0), V(2, 0), V(2, 2), V(1, 1), V(0, 2));
        // The pentagon is counterclockwise (shoelace sum 6) and notched at (1,1).
        Assert.Equal(new[] { 3, 1, 0, 0, 4, 3, 3, 2, 1 }, YMath.TrianglesIndicesFromPoints(ccw));
        ccw.Reverse();
        // After the reverse, each index i becomes 4−i, so these are the same three triangles in
        // the same order.
        Assert.Equal(new[] { 1, 3, 4, 4, 0, 1, 1, 2, 3 }, YMath.TrianglesIndicesFromPoints(ccw));
        // A point on an edge counts as inside. (1.1,1) lies past the edge x+y = 2.
        Assert.True(YMath.PointInsideTriangle(new Vector2(1, 0), Vector2.zero, new Vector2(2, 0), new Vector2(0, 2)));
        Assert.False(YMath.PointInsideTriangle(new Vector2(1.1f, 1), Vector2.zero, new Vector2(2, 0), new Vector2(0, 2)));
    }

    [Fact]
    public void SortPointMovesAPointWhoseEdgeCrossesAnotherOnATiltedPlane()
    {
        // In-plane axes u (0,1,0), v (0.8,0,-0.6): edge 0-1 crosses edge 2-3 0.0025 from its end.
        System.Func<float, float, Vector3> p = (u, v) => V(0.8f * v, u, -0.6f * v);
        List<Vector3> points = Poly(p(0, 0), p(2, 0), p(1, 2), p(1, -0.0025f));
        Vector3 first = points[0];
        // The normal (0.6,0,0.8) is perpendicular to both in-plane axes, so the crossing is tested
        // in that tilted plane.
        YMath.SortPointInPolygon(ref points, 0, Vector3.zero, V(0.6f, 0, 0.8f));
        Assert.Equal(first, points[2]);
        // In (y,z) these points make edges 0–1 and 2–3 the two diagonals of a square, crossing at
        // (0,1,1).
        points = Poly(V(0, 0, 0), V(0, 2, 2), V(0, 2, 0), V(0, 0, 2));
        YMath.SortPointInPolygon(ref points, 0, Vector3.zero, Vector3.right);
        Assert.Equal(Vector3.zero, points[2]);
    }

    [Fact]
    public void WeightsLinesPlanesAndCirclesFollowTheirRules()
    {
        // Only positive weights can be picked, so a single positive weight makes the result fixed,
        // and having none gives −1.
        Assert.Equal(1, YMath.GetRandomElementIndexFromProbabilities(new[] { 0, 5, -3 }));
        Assert.Equal(-1, YMath.GetRandomElementIndexFromProbabilities(new[] { 0, -2 }));
        Assert.Equal(2, YMath.GetRandomElementIndexFromProbabilities(new[] { -1f, 0f, 0.5f }));
        Assert.True(YMath.LinePlaneIntersection(V(0, 5, 0), V(0, 1, 0), V(0, 2, 0), Vector3.up, out Vector3 hit));
        Near(V(0, 2, 0), hit);
        // A direction parallel to the plane has no hit.
        Assert.False(YMath.LinePlaneIntersection(V(0, 5, 0), V(1, 0, 0), V(0, 2, 0), Vector3.up, out hit));
        Vector3[] circle = YMath.GetRadialPoints(V(1, 1, 0), 2f, 4, Quaternion.identity);
        // With the identity rotation, point 0 is straight above the centre and the points go
        // clockwise.
        Near(V(1, 3), circle[0]);
        Near(V(3, 1), circle[1]);
        Near(V(-1, 1), circle[3]);
        // forward × (2,0,1) = (0,2,0) points along up, and the result is exactly 1.
        Assert.Equal(1f, YMath.VectorOrientation(Vector3.forward, V(2, 0, 1), Vector3.up));
        Assert.True(YMath.VectorOrientation(Vector2.right, Vector2.up) > 0f);
    }
}
