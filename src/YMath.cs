using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Math class to centralize and automate several math functions.
/// </summary>
public static partial class YMath
{
    public const float FloatTolerance = 0.001f;

    #region Clamp & Range

    /// <summary>
    /// Clamps an integer between a minimum and maximum value.
    /// </summary>
    public static int Clamp(int value, int min, int max)
    {
        // Min is applied before max, so when min exceeds max the result is max.
        if (value < min)
        {
            value = min;
        }
        if (value > max)
        {
            value = max;
        }
        return value;
    }

    /// <summary>
    /// Clamps a float between a minimum and maximum value.
    /// </summary>
    public static float Clamp(float value, float min, float max)
    {
        return Mathf.Clamp(value, min, max);
    }

    /// <summary>
    /// Makes a float loop or wrap around like a ring between a minimum and a maximum value.
    /// </summary>
    public static float Repeat(float value, float min, float max)
    {
        float range = max - min;
        // C# % keeps the sign of the dividend, so a value below min gives a negative remainder
        // that the next branch folds back into range. Example min 0, max 10, value -3: -3 % 10 =
        // -3, then 10 + -3 = 7.
        float newValue = (value - min) % range;
        if (newValue < 0f)
        {
            newValue = range + newValue;
        }
        newValue += min;
        return newValue;
    }

    /// <summary>
    /// Makes an int loop or wrap around like a ring between a minimum inclusive and a maximum exclusive value.
    /// </summary>
    public static int Repeat(int value, int min, int maxExclusive)
    {
        int range = maxExclusive - min;
        // Integer % throws DivideByZeroException when maxExclusive equals min. Example min 2, max
        // 5, value 1: (1-2) % 3 = -1, folded to 2, plus min gives 4.
        int newValue = (value - min) % range;
        if (newValue < 0)
        {
            newValue = range + newValue;
        }
        newValue += min;
        return newValue;
    }

    /// <summary>
    /// Makes an int loop or wrap around like a ring between a minimum inclusive and a maximum exclusive value.
    /// </summary>
    public static int Repeat(int value, int maxExclusive)
    {
        // Example maxExclusive 4: -1 % 4 = -1, folded to 3, so indices walk backwards round a
        // ring. Zero throws DivideByZeroException.
        int newValue = value % maxExclusive;
        if (newValue < 0)
        {
            newValue = maxExclusive + newValue;
        }
        return newValue;
    }

    /// <summary>
    /// Resizes a value to a new range of values.
    /// </summary>
    public static float ChangeRange(float number, float originalMin, float originalMax, float newMin, float newMax)
    {
        // originalMin equal to originalMax divides by zero. Values outside the original range are
        // extrapolated, not clamped: 15 from [0,10] to [0,100] gives 150.
        return (number - originalMin) / (originalMax - originalMin) * (newMax - newMin) + newMin;
    }

    /// <summary>
    /// Normalise a value in a wrapping range.
    /// This function calculates the normalized value for a value within a wrapping range defined by min and max (which 
    /// is the same as max - min), taking into account the wrapping behavior.
    /// </summary>
    public static float NormaliseWrappingRange(float value, float min, float max)
    {
        float range = max - min;
        float shiftedValue = value - min;
        // Same as Repeat but via Floor, so negative offsets need no special case. For min 0, max
        // 360, value -30: -30 - floor(-30/360)*360 = -30 + 360 = 330. A zero range divides by zero
        // and yields NaN.
        return shiftedValue - (Mathf.Floor(shiftedValue / range) * range) + min;
    }

    #endregion

    #region Float & Vector floor, ceil and snap functions

    /// <summary>
    /// Returns true if a float is approximately equal to a number (the difference is so small that is negligible).
    /// </summary>
    public static bool Approximately(this float a, float b)
    {
        return Mathf.Approximately(a, b);
    }

    /// <summary>
    /// Returns true if a float is approximately equal to a number (the difference is less than the tolerance).
    /// </summary>
    public static bool Approximately(this float a, float b, float tolerance)
    {
        // Strictly less than, so a difference exactly equal to tolerance is not approximate.
        return Math.Abs(a - b) < tolerance;
    }

    /// <summary>
    /// Clamps the float to zero if it's negative.
    /// </summary>
    public static float ZeroIfNegative(this float value)
    {
        return value < 0f ? 0f : value;
    }

    /// <summary>
    /// Snaps a float, rounding it to the nearest snap multiple of the snap resolution: 
    /// float value = 763f, value.Snap(300f) = 900f.
    /// </summary>
    public static float Snap(float value, float snapResolution)
    {
        // A zero resolution divides by zero and yields NaN. Mathf.Round rounds halves to even, so
        // 450 snapped to 300 gives 600 but 150 gives 0.
        return snapResolution * Mathf.Round(value / snapResolution);
    }

    /// <summary>
    /// Returns a versor of the vector's main axis (x, y or z).
    /// </summary>
    public static Vector3 VersorAlignedToNearestAxis(Vector3 vector)
    {
        float  vectorX = Mathf.Abs(vector.x), 
               vectorY = Mathf.Abs(vector.y), 
               vectorZ = Mathf.Abs(vector.z);

        // Ties between axes fall through to later checks, so equal x and y pick y, and any tie
        // with z picks z.
        if (vectorX > vectorY)
        {
            if (vectorX > vectorZ)
            {
                // Mathf.Sign returns 1 for zero, so a zero vector yields +forward.
                return Vector3.right * Mathf.Sign(vector.x);
            }
            return Vector3.forward * Mathf.Sign(vector.z);
        }

        if (vectorY > vectorZ)
        {
              return Vector3.up * Mathf.Sign(vector.y);
        }

        return Vector3.forward * Mathf.Sign(vector.z);
    }

    /// <summary>
    /// Returns a versor of the vector's main axis (x or y).
    /// </summary>
    public static Vector2 VersorAlignedToNearestAxis(Vector2 vector)
    {
        if (Mathf.Abs(vector.x) > Mathf.Abs(vector.y))
        {
            return Vector2.right * Mathf.Sign(vector.x);
        }
        return Vector2.up * Mathf.Sign(vector.y);
    }

    /// <summary>
    /// Snaps a Vector2, rounding it to the nearest snap multiple.
    /// </summary>
    public static Vector2 Snap(Vector2 value, Vector2 snapResolution)
    {
        return new Vector2(Snap(value.x, snapResolution.x), Snap(value.y, snapResolution.y));
    }

    /// <summary>
    /// Snaps a Vector3, rounding it to the nearest snap multiple.
    /// </summary>
    public static Vector3 Snap(Vector3 value, Vector3 snapResolution)
    {
        return new Vector3(Snap(value.x, snapResolution.x), Snap(value.y, snapResolution.y), Snap(value.z, snapResolution.z));
    }

    /// <summary>
    /// Snaps a float, rounding it to the nearest inferior multiple equal or lower than the value: 
    /// float value = 763f, value.SnapToFloor(300f) = 600f.
    /// </summary>
    public static float SnapToFloor(float value, float snapResolution)
    {
        // Floor rounds towards negative infinity, so -50 snapped to 100 gives -100, not 0.
        return snapResolution * Mathf.Floor(value / snapResolution);
    }

    /// <summary>
    /// Snaps a Vector2, rounding it to the nearest inferior multiple equal or lower than the value.
    /// </summary>
    public static Vector2 SnapToFloor(Vector2 value, Vector2 snapResolution)
    {
        return new Vector2(SnapToFloor(value.x, snapResolution.x), SnapToFloor(value.y, snapResolution.y));
    }

    /// <summary>
    /// Snaps a Vector3, rounding it to the nearest inferior multiple equal or lower than the value.
    /// </summary>
    public static Vector3 SnapToFloor(Vector3 value, Vector3 snapResolution)
    {
        return new Vector3(SnapToFloor(value.x, snapResolution.x), SnapToFloor(value.y, snapResolution.y), SnapToFloor(value.z, snapResolution.z));
    }

    /// <summary>
    /// Snaps a float, rounding it to the nearest superior multiple equal or greater than the value: 
    /// float value = 763f, value.SnapToCeil(100f) = 800f.
    /// </summary>
    public static float SnapToCeil(float value, float snapResolution)
    {
        return snapResolution * Mathf.Ceil(value / snapResolution);
    }

    /// <summary>
    /// Snaps a Vector2, rounding it to the nearest superior multiple equal or greater than the value.
    /// </summary>
    public static Vector2 SnapToCeil(Vector2 value, Vector2 snapResolution)
    {
        return new Vector2(SnapToCeil(value.x, snapResolution.x), SnapToCeil(value.y, snapResolution.y));
    }

    /// <summary>
    /// Snaps a Vector3, rounding it to the nearest superior multiple equal or greater than the value.
    /// </summary>
    public static Vector3 SnapToCeil(Vector3 value, Vector3 snapResolution)
    {
        return new Vector3(SnapToCeil(value.x, snapResolution.x), SnapToCeil(value.y, snapResolution.y), SnapToCeil(value.z, snapResolution.z));
    }

    #endregion

    /// <summary>
    /// Returns the value of the determinant between two 2D vectors.
    /// </summary>
    public static float Determinant(Vector2 vectorA, Vector2 vectorB)
    {
        return vectorA.x * vectorB.y - vectorA.y * vectorB.x;
    }

    /// <summary>
    /// Returns the value of the determinant between three 3D vectors.
    /// </summary>
    public static float Determinant(Vector3 vectorA, Vector3 vectorB, Vector3 vectorC)
    {
        return vectorA.x * (vectorB.y * vectorC.z - vectorB.z * vectorC.y) - vectorA.y * (vectorB.x * vectorC.z - vectorB.z * vectorC.x) +
               vectorA.z * (vectorB.x * vectorC.y - vectorB.y * vectorC.x);
    }

    public static Vector3 QuaternionToDirection(Quaternion quaternion)
    {
        return quaternion * Vector3.forward;
    }

    public static Vector3 EulerToDirection(Vector3 eulerAngle)
    {
        return Quaternion.Euler(eulerAngle) * Vector3.forward;
    }

    public static Vector2 RotatePoint2D(Vector2 anchor, float rotationRad, Vector2 point)
    {
        Vector2 cosSin      = new Vector2(Mathf.Cos(rotationRad), Mathf.Sin(rotationRad)),
                translation = point - anchor;

        // Standard counter-clockwise rotation of the offset from anchor; rotating (1,0) by PI/2
        // around the origin gives (0,1).
        point.x = translation.x * cosSin.x - translation.y * cosSin.y;
        point.y = translation.x * cosSin.y + translation.y * cosSin.x;

        return point + anchor;
    }

    public static float DistanceToLine(Ray ray, Vector3 point)
    {
        // Cross product magnitude equals |direction| * distance, so this is the true perpendicular
        // distance only when ray.direction is unit length; Unity's Ray normalises its direction.
        return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
    }

    public static float DistanceToSegment(Vector3 segmentA, Vector3 segmentB, Vector3 point)
    {
        Vector3 segmentAB = segmentB - segmentA;
        Vector3 toPoint = point - segmentA;

        // The dot product is the projection of the point onto AB scaled by |AB|^2; zero or less
        // means the closest point is A itself.
        float dotProduct = Vector3.Dot(segmentAB, toPoint);
        if (dotProduct <= 0)
        {
            return Vector3.Distance(segmentA, point);
        }

        float squaredLength = Vector3.Dot(segmentAB, segmentAB);
        // Projection past |AB|^2 means the closest point is B. With A equal to B the first branch
        // has already returned, so the division below never sees zero.
        if (squaredLength <= dotProduct)
        {
            return Vector3.Distance(segmentB, point);
        }

        // dotProduct / squaredLength is the fraction along AB, in (0, 1) here. Example A (0,0,0),
        // B (4,0,0), point (1,2,0): 4/16 = 0.25, foot (1,0,0), distance 2.
        return Vector3.Distance(segmentA + segmentAB * (dotProduct / squaredLength), point);
    }

    public static float PointSegmentDistance2D(Vector2 a, Vector2 b, Vector2 point)
    {
        // u is the parameter of the perpendicular foot along AB: 0 at a, 1 at b. A zero-length
        // segment makes udenom 0 and u NaN, which fails the range test below.
        float u = ((point.x - a.x) * (b.x - a.x) + (point.y - a.y) * (b.y - a.y));
        float udenom = ((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
        u /= udenom;

        // uc is the signed perpendicular offset divided by |AB|^2; multiplying by sqrt(udenom)
        // turns it into a length. Example a (0,0), b (2,0), point (1,3): uc = 6/4, times 2 gives
        // 3.
        float uc = ((a.y - point.y)*(b.x - a.x) - (a.x - point.x)*(b.y - a.y)) / udenom;

        // Distance from the point to the segment's line.
        float distanceToLine = Mathf.Abs(uc) * Mathf.Sqrt(udenom);

        float distance;
        if (u >= 0f && u <= 1f)
        {
            distance = distanceToLine;
        }
        else // point don't lie between points of segment.
        {
            // Distance is from closest end point to point.
            float squaredDistanceToA = (point.x - a.x) * (point.x - a.x) + (point.y - a.y) * (point.y - a.y);
            float squaredDistanceToB = (point.x - b.x) * (point.x - b.x) + (point.y - b.y) * (point.y - b.y);

            // Squared distances are compared first and only the smaller is rooted.
            distance = Mathf.Sqrt(squaredDistanceToA < squaredDistanceToB ? squaredDistanceToA : squaredDistanceToB);
        }

        return distance;
    }

    public static T GetRandomElement<T>(List<T> elements) where T : class
    {
        if (elements != null)
        {
            int count = elements.Count;
            // Integer Random.Range excludes count, so every index from 0 to count-1 is possible.
            // Null and empty both give null.
            return (count > 0) ? elements[UnityEngine.Random.Range(0, count)] : null;
        }
        return null;
    }

    public static T GetRandomElement<T>(T[] elements) where T : class
    {
        if (elements != null)
        {
            return elements.Length > 0 ? elements[UnityEngine.Random.Range(0, elements.Length)] : null;
        }
        return null;
    }

    public static int GetRandomElementIndexFromProbabilities(int[] probabilities)
    {
        // Length >= 0 always holds, so only null is filtered; an empty array falls through to the
        // zero-total check and returns -1.
        if (probabilities != null && probabilities.Length >= 0)
        {
            int probabilitiesTotal = 0;
            for (int i = 0; i < probabilities.Length; ++i)
            {
                // Negative weights count as zero, both when summing and when walking, so they can
                // never be picked. The int total can overflow on large weights.
                probabilitiesTotal += Mathf.Clamp(probabilities[i], 0, int.MaxValue);
            }

            if (probabilitiesTotal == 0)
            {
                return -1;
            }

            // Integer Range excludes the maximum, so random is in [0, total). Example weights {1,
            // 0, 3}: 0 picks index 0, 1 to 3 pick index 2, index 1 is never chosen.
            int random = UnityEngine.Random.Range(0, probabilitiesTotal);
            for (int i = 0; i < probabilities.Length; ++i)
            {
                random -= Mathf.Clamp(probabilities[i], 0, int.MaxValue);
                if (random < 0)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public static int GetRandomElementIndexFromProbabilities(float[] probabilities)
    {
        if (probabilities != null && probabilities.Length >= 0)
        {
            float probabilitiesTotal = 0;
            for (int i = 0; i < probabilities.Length; ++i)
            {
                probabilitiesTotal += Mathf.Clamp(probabilities[i], 0f, float.PositiveInfinity);
            }

            if (probabilitiesTotal <= 0)
            {
                return -1;
            }

            // Float Range includes the maximum, so random can equal the total and the walk may
            // never drop below zero; in that case the trailing return gives -1.
            float random = UnityEngine.Random.Range(0f, probabilitiesTotal);
            for (int i = 0; i < probabilities.Length; ++i)
            {
                random -= Mathf.Clamp(probabilities[i], 0f, float.PositiveInfinity);
                // Weights that are zero never make random negative, so they are skipped even when
                // random is exactly at a boundary.
                if (random < 0f)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public static float PointSegmentInteriorDistance2D(Vector2 a, Vector2 b, Vector2 point)
    {
        float u = ((point.x - a.x) * (b.x - a.x) + (point.y - a.y) * (b.y - a.y));
        float udenom = ((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
        u /= udenom;

        float uc = ((a.y - point.y) * (b.x - a.x) - (a.x - point.x) * (b.y - a.y)) / udenom;

        // Distance from the point to the segment's line.
        float distanceToLine = Mathf.Abs(uc) * Mathf.Sqrt(udenom);

        float distance;
        if (u >= 0f && u <= 1f)
        {
            distance = distanceToLine;
        }
        else // point don't lie between points of segment.
        {
            // Unlike PointSegmentDistance2D, points whose foot falls outside the segment return
            // infinity, so callers can take a minimum over segments and ignore end-cap hits.
            distance = Mathf.Infinity;
        }

        return distance;
    }

    public static Vector2 PointSegmentProjection(Vector2 a, Vector2 b, Vector2 point)
    {
        // Parameterized segment equation
        float u = ((point.x - a.x) * (b.x - a.x) + (point.y - a.y) * (b.y - a.y));
        float udenom = ((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
        u /= udenom;

        Vector2 pointProjection;
        pointProjection.x = a.x + u * (b.x - a.x);
        pointProjection.y = a.y + u * (b.y - a.y);

        // The projection is clamped to the segment ends, so results always lie on AB. A
        // zero-length segment makes u NaN, fails both tests and returns a NaN vector.
        if (u <= 0f)
        {
            return a;
        }
        if (u >= 1f)
        {
            return b;
        }
        return pointProjection;
    }

    /// <summary>
    /// Returns the angular distance between two angles in radiants.
    /// </summary>
    public static float AngularDistance(Vector2 startPoint, Vector2 direction, Vector2 targetPoint)
    {
        float angle = Mathf.Atan2(targetPoint.y - startPoint.y, targetPoint.x - startPoint.x) - Mathf.Atan2(direction.y, direction.x);
        // Wraps the difference into [-PI, PI): shifting by PI before Floor centres the wrap on
        // zero. Example angle 3PI/2: floor(2.5PI / 2PI) = 1, result -PI/2, a quarter turn the
        // short way.
        return  (angle - Mathf.Floor((angle + Mathf.PI) / (Mathf.PI * 2f)) * (Mathf.PI * 2f));
    }

    /// <summary>
    /// Returns the angular distance between two vectors in radiants.
    /// </summary>
    public static float Angle(Vector2 pointA, Vector2 pointB)
    {
        // Atan2 of cross over dot gives a signed angle in (-PI, PI], positive when pointB is
        // counter-clockwise from pointA; neither vector needs normalising.
        return Mathf.Atan2(Cross(pointA, pointB), Vector2.Dot(pointA, pointB));
    }

    public static float Cross(Vector2 pointA, Vector2 pointB)
    {
        return pointA.x * pointB.y - pointA.y * pointB.x;
    }

    /// <summary>
    /// Returns the angular distance between two angles in radiants.
    /// </summary>
    public static float AngularDistance(float angleA, float angleB)
    {
        float angle = angleA - angleB;
        // Same wrap into [-PI, PI) as above; a positive result means angleA is ahead of angleB
        // counter-clockwise.
        return (angle - Mathf.Floor((angle + Mathf.PI) / (Mathf.PI * 2f)) * (Mathf.PI * 2f));
    }

    /// <summary>
    /// Returns the angular distance between two angles in degrees.
    /// </summary>
    public static float AngularDistanceDeg(float angleA, float angleB)
    {
        float angle = angleA - angleB;
        // Degree version of the wrap into [-180, 180). Example 350 and 10: difference 340,
        // floor(520/360) = 1, result -20.
        return (angle - Mathf.Floor((angle + 180f) / 360f) * 360f);
    }

    public static bool LinesIntersect(List<Vector3> points, Vector3 point1, Vector3 point2, Vector3 point3, Vector3 point4)
    {
        // Segments sharing an endpoint are reported as not intersecting, so adjacent polygon edges
        // never count as crossing. Only x and y are used; z is ignored.
        if ((point1 == point3) || (point1 == point4) || (point2 == point3) || (point2 == point4))
        {
            return false;
        }

        float ua = (point4.x - point3.x) * (point1.y - point3.y) - (point4.y - point3.y) * (point1.x - point3.x);
        float ub = (point2.x - point1.x) * (point1.y - point3.y) - (point2.y - point1.y) * (point1.x - point3.x);
        float denominator = (point4.y - point3.y) * (point2.x - point1.x) - (point4.x - point3.x) * (point2.y - point1.y);

        // Near-zero denominator means parallel lines; they count as intersecting only if also
        // collinear, without checking that the segments overlap. The points list is not read.
        if (Mathf.Abs(denominator) <= 0.00001f)
        {
            if (Mathf.Abs(ua) <= 0.00001f && Mathf.Abs(ub) <= 0.00001f)
            {
                // Colinear
                return true;
            }
        }
        else
        {
            ua /= denominator;
            ub /= denominator;

            // ua and ub are the parameters along each segment; both in [0, 1] means the crossing
            // lies on both segments, ends included.
            if (ua >= 0f && ua <= 1f && ub >= 0f && ub <= 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true if the line intersects with this plane.
    /// </summary>
    public static bool LinePlaneIntersection(Vector3 lineOrigin, Vector3 lineDirection, Vector3 planePosition, Vector3 planeNormal, out Vector3 intersection)
    {
        float dotProduct = Vector3.Dot(planeNormal, lineDirection),
              distance = Vector3.Dot(planeNormal, lineOrigin - planePosition),
              distanceToIntersection = -(distance / dotProduct);

        // A direction parallel to the plane makes dotProduct 0 and the quotient infinite. If the
        // origin also lies in the plane both are 0 and the quotient is NaN.
        if (float.IsInfinity(distanceToIntersection) || float.IsNaN(distanceToIntersection))
        {
            intersection = Vector3.zero;
            return false;
        }
        // distanceToIntersection may be negative, so the hit can lie behind lineOrigin; this is a
        // line test, not a ray test.
        intersection = lineOrigin + distanceToIntersection * lineDirection;
        return true;
    }

    public static bool SegmentIntersection(Vector2 pointA1, Vector2 pointA2, Vector2 pointB1, Vector2 pointB2, float tolerance = FloatTolerance)
    {
        Vector2 _;
        return SegmentIntersection(pointA1, pointA2, pointB1, pointB2, out _, tolerance);
    }

    /// <summary>
    /// Returns true if segments A and B cross, ends included within the tolerance, giving the
    /// crossing point. Parallel segments never cross.
    /// </summary>
    public static bool SegmentIntersection(Vector2 pointA1, Vector2 pointA2, Vector2 pointB1, Vector2 pointB2, out Vector2 intersection, float tolerance = FloatTolerance)
    {
        Vector2 directionA = pointA2 - pointA1, directionB = pointB2 - pointB1;
        float denominator = Cross(directionA, directionB);
        intersection = Vector2.zero;
        if (Mathf.Abs(denominator) <= tolerance * tolerance)
        {
            return false;
        }

        // Parameters along each segment, widened by the tolerance measured in world units.
        float ta = Cross(pointB1 - pointA1, directionB) / denominator,
              tb = Cross(pointB1 - pointA1, directionA) / denominator,
              toleranceA = tolerance / directionA.magnitude,
              toleranceB = tolerance / directionB.magnitude;
        if (ta < -toleranceA || ta > 1 + toleranceA || tb < -toleranceB || tb > 1 + toleranceB)
        {
            return false;
        }

        intersection = pointA1 + ta * directionA;
        return true;
    }

    public static bool SegmentOvelapOnSameLine(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out float overlapMagnitude)
    {
        overlapMagnitude = 0f;
        // Returns false straight away unless all four points lie on one line within
        // FloatTolerance.
        if (PointsLieOnLine(a1, a2, b1, b2))
        {
            Vector2 swap;

            // Swap A values, to be sure that a1 is the leftmost point of a1-a2.
            if (a2.x < a1.x)
            {
                swap = a1;
                a1 = a2;
                a2 = swap;
            }

            // Swap B values, to be sure that b1 is the leftmost point of b1-b2.
            if (b2.x < b1.x)
            {
                swap = b1;
                b1 = b2;
                b2 = swap;
            }

            // Vertical segments cannot be ordered by x, so they are reordered by y and compared
            // along that axis instead.
            if (Approximately(a1.x, b1.x) && Approximately(a1.x, b2.x) && Approximately(a1.x, a2.x)) // Vertical lines.
            {
                // Swap values, to be sure that a1 is the bottom point of a1-a2.
                if (a2.y < a1.y)
                {
                    swap = a1;
                    a1 = a2;
                    a2 = swap;
                }

                // Swap values, to be sure that b1 is the bottom point of b1-b2.
                if (b2.y < b1.y)
                {
                    swap = b1;
                    b1 = b2;
                    b2 = swap;
                }

                if (b1.y < a1.y && PointLiesOnSegment(b1, b2, a1)) // Check if b1-b2 is below a1-a2.
                {
                    var overlapY = (b2 - a1).magnitude;
                    var lengthY = (a2 - a1).magnitude;
                    // The overlap can never exceed the length of the segment that starts further
                    // along, covering the case where one segment lies wholly inside the other.
                    overlapMagnitude = (lengthY > overlapY ? overlapY : lengthY);
                    return true;
                }
                if (PointLiesOnSegment(a1, a2, b1)) // Check if a1-a2 is below b1-b2.
                {
                    var overlapY = (a2 - b1).magnitude;
                    var lengthY = (b2 - b1).magnitude;
                    overlapMagnitude = (lengthY > overlapY ? overlapY : lengthY);
                    return true;
                }
            }
            else // Horizontal, Non-overlapping lines, or Non-horizontal, overlapping or non-overlapping lines.
            {
                if (b1.x < a1.x && PointLiesOnSegment(b1, b2, a1)) // Check if b1-b2 is left a1-a2.
                {
                    var overlapX = (b2 - a1).magnitude;
                    var lengthX = (a2 - a1).magnitude;
                    overlapMagnitude = (lengthX > overlapX ? overlapX : lengthX);
                    return true;
                }
                if (PointLiesOnSegment(a1, a2, b1)) // Check if a1-a2 is left b1-b2.
                {
                    var overlapX = (a2 - b1).magnitude;
                    var lengthX = (b2 - b1).magnitude;
                    overlapMagnitude = (lengthX > overlapX ? overlapX : lengthX);
                    return true;
                }
            }
        }
        return false;
    }

    public static bool SegmentOvelapOnSameLine(Vector2 pointA1, Vector2 pointA2, Vector2 pointB1, Vector2 pointB2)
    {
        float magnitude;
        return SegmentOvelapOnSameLine(pointA1, pointA2, pointB1, pointB2, out magnitude);
    }

    public static bool PointLiesOnSegment(Vector2 a1, Vector2 a2, Vector2 p)
    {
        // The point has to be between the X axis of both segment's point.
        if (a2.x < a1.x) // Swap values, to be sure that a1 is the leftmost point.
        {
            Vector2 swap = a1;
            a1 = a2;
            a2 = swap;
        }
        // FloatTolerance widens the x and y bounds so endpoints on the segment still count despite
        // rounding.
        if (p.x >= a1.x - FloatTolerance && p.x <= a2.x + FloatTolerance)
        {
            // The point has to be between the Y axis of both segment's point.
            if (a1.y < a2.y)
            {
                if (p.y >= a1.y - FloatTolerance && p.y <= a2.y + FloatTolerance)
                {
                    // A vertical segment skips the slope test, since the slope would divide by
                    // almost zero; the bounds check alone decides.
                    return Approximately(a1.x, a2.x) || PointsLieOnLine(a1, a2, p);
                }
            }
            else
            {
                if (p.y >= a2.y - FloatTolerance && p.y <= a1.y + FloatTolerance)
                {
                    return Approximately(a1.x, a2.x) || PointsLieOnLine(a1, a2, p);
                }
            }
        }
        return false;
    }

    public static bool PointsLieOnLine(Vector2 pointA1, Vector2 pointA2, params Vector2[] points)
    {
        // True when the x values match, meaning a vertical reference line; slope form cannot
        // describe it, so x alone is compared.
        var isVertical = Approximately(pointA1.x, pointA2.x);
        if (!isVertical)
        {
            var slope = (pointA2.y - pointA1.y) / (pointA2.x - pointA1.x);
            var yIntercept = pointA1.y - slope * pointA1.x;
            for (var i = 0; i < points.Length; i++)
            {
                // The test measures the vertical gap to the line, not the perpendicular distance,
                // so steep lines accept points further off to the side.
                if (Mathf.Abs(points[i].y - (slope * points[i].x + yIntercept)) > FloatTolerance)
                {
                    return false;
                }
            }
        }
        else
        {
            for (var i = 0; i < points.Length; i++)
            {
                if (!Approximately(points[i].x, pointA2.x))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true if a segment enter the boundaries of a square.
    /// </summary>
    public static bool SegmentRectIntersection(Rect area, Vector2 pointA, Vector2 pointB)
    {
        // The second argument lets Contains accept rects with negative width or height; an
        // endpoint inside is already a hit.
        if (area.Contains(pointA, true) || area.Contains(pointB, true))
        {
            return true;
        }

        Vector2 bottomLeft = new Vector2(area.xMin, area.yMin),
                topLeft = new Vector2(area.xMin, area.yMax),
                bottomRight = new Vector2(area.xMax, area.yMin),
                topRight = new Vector2(area.xMax, area.yMax);

        return SegmentIntersection(pointA, pointB, bottomLeft, bottomRight, FloatTolerance) ||   // Bottom.
               SegmentIntersection(pointA, pointB, bottomLeft, topLeft, FloatTolerance) ||       // Left.
               SegmentIntersection(pointA, pointB, topLeft, topRight, FloatTolerance) ||          // Top.
               SegmentIntersection(pointA, pointB, topRight, bottomRight, FloatTolerance);        // Right.
    }

    /// <summary>
    /// Evaluates a 1D Bezier's curve (move a point pased on a curve) in a 0-1 (0.5 meddle point) of time. 
    /// Control is a points that defines how strong is the direction of the curve.
    /// </summary>
    public static float BezierCurve(float from, float control, float to, float t)
    {
        // Quadratic Bezier: weights (1-t)^2, 2(1-t)t and t^2 sum to 1. At t 0.5 the weights are
        // 0.25, 0.5, 0.25, so from 0, control 10, to 0 gives 5.
        return (from * (1f - t) * (1f - t)) + (control * 2f * (1f - t) * t) + (to * t * t);
    }

    /// <summary>
    /// Evaluates a 3D Bezier's curve (move a point pased on a curve) in a 0-1 (0.5 meddle point) of time. 
    /// Control is a points that defines how strong is the direction of the curve.
    /// </summary>
    public static Vector3 BezierCurve(Vector3 from, Vector3 control, Vector3 to, float t)
    {
        from.x = BezierCurve(from.x, control.x, to.x, t);
        from.y = BezierCurve(from.y, control.y, to.y, t);
        from.z = BezierCurve(from.z, control.z, to.z, t);
        return from;
    }

    /// <summary>
    /// Gets the control value of a direction between two points. Use it to calculate the middle of the curve.
    /// </summary>
    public static Vector3 BezierControl(Vector3 from, Vector3 to, Vector3 curve)
    {
        // Drops curve perpendicularly onto the from-to line, then mirrors it outward to twice its
        // offset. The quadratic curve's midpoint sits halfway between the line's midpoint and the
        // control, so when curve lies halfway between from and to along the line, the curve passes
        // through it at t 0.5.
        Vector3 lineDirection = Vector3.Normalize(to - from);
        float dot = Vector3.Dot(lineDirection, curve - from);
        Vector3 curveOnLine = from + lineDirection * dot;
        return curveOnLine + (curve - curveOnLine) * 2;
    }

    /// <summary>
    /// Evaluates a Hermite curve defined by the two given points and tangent vectors at the parameter t.
    /// The value of the parameter t must lie in the range [0, 1].
    /// </summary>
    public static Vector3 HermiteCurve(Vector3 from, Vector3 to, Vector3 startTangent, Vector3 endTangent, float t)
    {
        
        // Values outside [0, 1] are clamped, so the result never extrapolates beyond from or to.
        t = Mathf.Clamp01(t);

        float t2 = t * t;
        float t3 = t * t * t;

        // Cubic Hermite basis: a and b blend the end points and sum to 1; c and d scale the
        // tangents and are zero at both ends, so t 0 returns from and t 1 returns to.
        float a = 2 * t3 - 3 * t2 + 1;
        float b = -2 * t3 + 3 * t2;
        float c = t3 - 2 * t2 + t;
        float d = t3 - t2;

        return from * a +
               to * b +
               startTangent * c +
               endTangent * d;
    }

    /// <summary>
    /// Computes vertex indices for the triangulation of a set of points. This will yield a valid 2D tessellation of the
    /// input points.
    /// </summary>
    public static int[] TrianglesIndicesFromPoints(List<Vector3> points)
    {
        List<int> triangles = new List<int>();

        #region Initialisation

        // Point count.
        int n = points.Count;
        if (n < 3)
        {
            return triangles.ToArray();
        }

        // Index buffer for unused points, which will be removed iteratively during the tessialtion.
        int[] indices = new int[n];

        // Polygon winding.
        if (AreaBetweenPoints(points) > 0f)
        {
            for (int i = 0; i < n; ++i) // Counter-clockwise pass.
            {
                indices[i] = i;
            }
        }
        else
        {
            for (int i = 0; i < n; ++i) // Clockwise pass.
            {
                indices[i] = (n - 1) - i;
            }
        }

        #endregion

        int numberOfIndices = n;
        // Caps how many consecutive candidate triangles may be rejected; it is reset after every
        // accepted ear, so the output stays partial rather than looping forever on degenerate or
        // self-intersecting input.
        int recursSafety = 2 * numberOfIndices;
        int points1Index = numberOfIndices - 1;

        // Ear clipping: each pass tests the triangle formed by three consecutive remaining indices
        // and, if it is a valid ear, emits it and drops the middle vertex, so the loop runs until
        // only two indices remain.
        while (numberOfIndices > 2) // if there are only three vertices left, we've found our last triangle
        {
            if (recursSafety-- <= 0) // we have to stop at some point...
            {
                return triangles.ToArray();
            }

            // Try surrounding points.	
            int points0Index = points1Index;
            // The three candidate slots wrap around the shrinking index buffer, so with 5
            // remaining indices and points1Index 4 the candidate is slots 4, 0, 1.
            if (numberOfIndices <= points0Index)
            {
                points0Index = 0;
            }
            points1Index = points0Index + 1;
            if (numberOfIndices <= points1Index)
            {
                points1Index = 0;
            }
            int points2Index = points1Index + 1;
            if (numberOfIndices <= points2Index)
            {
                points2Index = 0;
            }

            // Check if triangle does not contain any of the other points
            if (TriangleNotContainingPoints(points, points0Index, points1Index, points2Index, indices, numberOfIndices))
            {
                // Generate triangle and mark one vertex index as used for future iterations.
                int index0 = indices[points0Index];
                int index1 = indices[points1Index];
                int index2 = indices[points2Index];

                triangles.Add(index0);
                triangles.Add(index1);
                triangles.Add(index2);

                // Remove the used vertex index from future iterations.
                for (int s = points1Index, t = points1Index + 1; t < numberOfIndices; s++, t++)
                {
                    indices[s] = indices[t];
                }
                numberOfIndices--;

                // A successful clip changes the polygon, so every remaining vertex deserves a
                // fresh chance before giving up.
                recursSafety = 2 * numberOfIndices;
            }
        }

        // Triangles were collected in the winding order chosen above; reversing the list flips the
        // emitted index order for every triangle together.
        triangles.Reverse();
        return triangles.ToArray();
    }

    /// <summary>
    /// Gets the are between a set of points. If the area is positive the polygon it's counter-clockwise, else it's clockwise.
    /// </summary>
    public static float AreaBetweenPoints(List<Vector3> points)
    {
        int count = points.Count;
        float area = 0f;

        // Shoelace formula with p trailing q by one, starting at the closing edge last-to-first.
        // For the unit square (0,0),(1,0),(1,1),(0,1) this gives 0.5 * 2 = 1, positive for
        // counter-clockwise. Fewer than three points give 0.
        for (int p = count - 1, q = 0; q < count; p = q++)
        {
            Vector3 pValue = points[p], qValue = points[q];
            area += pValue.x * qValue.y - qValue.x * pValue.y;
        }
        return area * 0.5f;
    }

    /// <summary>
    /// Gets the boundaries enclosing the points.
    /// </summary>
    public static Rect BoundingBox(params Vector2[] points)
    {
        // Empty input returns a zero Rect at the origin.
        if (points.Length > 0)
        {
            Vector2 max = points[0], 
                    min = points[0];

            foreach (var point in points)
            {
                if (point.x < min.x)
                {
                    min.x = point.x;
                }

                if (point.y < min.y)
                {
                    min.y = point.y;
                }

                if (point.x > max.x)
                {
                    max.x = point.x;
                }

                if (point.y > max.y)
                {
                    max.y = point.y;
                }
            }

            return new Rect
            {
                xMin = min.x,   // Bottom left.
                yMin = min.y,   // Bottom left.
                xMax = max.x,   // Top right.
                yMax = max.y    // Top right.
            };
        }

        return new Rect();
    }

    /// <summary>
    /// Iterate through the indices and checks if the triangle do not contains other points that are not the triangle's points.
    /// </summary>
    public static bool TriangleNotContainingPoints(List<Vector3> points, int indexA, int indexB, int indexC, int[] indices, int indicesCount)
    {
        Vector3 a = points[indices[indexA]], b = points[indices[indexB]], c = points[indices[indexC]];

        // Rejects reflex and collinear corners: the 2D cross product of AB and AC must be strictly
        // positive, meaning a counter-clockwise, non-degenerate triangle. Only x and y are read, z
        // is ignored.
        if (Mathf.Epsilon > (((b.x - a.x) * (c.y - a.y)) - ((b.y - a.y) * (c.x - a.x))))
        {
            return false;
        }

        // Every other remaining vertex must lie outside the candidate; a vertex exactly on an edge
        // counts as inside, because PointInsideTriangle uses >= 0.
        for (int i = 0; i < indicesCount; ++i)
        {
            if ((i == indexA) || (i == indexB) || (i == indexC))
            {
                continue;
            }

            // The Vector3 is narrowed to a Vector2, dropping z, so containment is tested in the XY
            // plane only.
            Vector2 point = points[indices[i]];
            if (PointInsideTriangle(point, a, b, c))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks if the point is inside the triangle.
    /// </summary>
    public static bool PointInsideTriangle(Vector2 point, Vector2 a, Vector2 b, Vector2 c)
    {
        float v0x = c.x - b.x;
        float v0y = c.y - b.y;

        float v1x = a.x - c.x;
        float v1y = a.y - c.y;

        float v2x = b.x - a.x;
        float v2y = b.y - a.y;

        float v3x = point.x - a.x;
        float v3y = point.y - a.y;

        float v4x = point.x - b.x;
        float v4y = point.y - b.y;

        float v5x = point.x - c.x;
        float v5y = point.y - c.y;

        // Only need two components (y and z for 3D x and y for Vector2 (minus the z vector)).
        float cross1 = (v0x * v4y) - (v0y * v4x);
        float cross2 = (v1x * v5y) - (v1y * v5x);
        float cross3 = (v2x * v3y) - (v2y * v3x);

        // Each cross product is the side of one edge the point lies on; all three non-negative
        // means inside or on the border of a counter-clockwise triangle. A clockwise triangle
        // contains no points under this test.
        return (cross1 >= 0f) && (cross2 >= 0f) && (cross3 >= 0f);
    }

    public static Vector3 CenterPointOfPoints(List<Vector3> points)
    {
        if (points == null || points.Count < 1)
        {
            throw new ArgumentException("Points = null or points.Count < 1.");
        }
       
        // min and max hold per-axis minimum and maximum, not whole points, so the result is the
        // centre of the axis-aligned bounds, not the average of the points.
        Vector3 min = points[0], max = points[0];

        for (var i = 0; i < points.Count; i++)
        {
            // The else-if is sound because both start at points[0]; a value cannot be below the
            // minimum and above the maximum at once.
            if (points[i].x < min.x)
            {
                min.x = points[i].x;
            }
            else if (points[i].x > max.x)
            {
                max.x = points[i].x;
            }
            if (points[i].y < min.y)
            {
                min.y = points[i].y;
            }
            else if (points[i].y > max.y)
            {
                max.y = points[i].y;
            }
            if (points[i].z < min.z)
            {
                min.z = points[i].z;
            }
            else if (points[i].z > max.z)
            {
                max.z = points[i].z;
            }
        }

        return (max + min)*.5f;
    }

    /// <summary>
    /// Sorts the list of points by the distance to all other points in the list, ensuring a correct triangle vertex order
    /// when calculating the triangles.
    /// </summary>
    public static void SortPointInPolygon(ref List<Vector3> points, int index, Vector3 planePosition, Vector3 planeNormal)
    {
        // The default tolerance is negative, which the intersection test receives as is.
        SortPointInPolygon(ref points, index, planePosition, planeNormal, -0.002f);
    }

    public static void SortPointInPolygon(ref List<Vector3> points, int index, Vector3 planePosition, Vector3 planeNormal, float intersectionTolerance)
    {
        // Needs at least four points and a valid index; otherwise the list is left untouched.
        if (index >= 0 && points.Count > 3 && index < points.Count)
        {
            // Generate the screen plane
            Vector3 planeUp;
            if (!Mathf.Approximately(planeNormal.z, 0f))
            {
                planeUp = new Vector3(1f, 1f, (planeNormal.x + planeNormal.y) / -planeNormal.z).normalized;
            }
            else if (!Mathf.Approximately(planeNormal.y, 0f))
            {
                planeUp = new Vector3(1f, (planeNormal.x + planeNormal.z) / -planeNormal.y, 1f).normalized;
            }
            else
            {
                planeUp = new Vector3((planeNormal.y + planeNormal.z) / -planeNormal.x, 1f, 1f).normalized;
            }
            Vector3 planeRight = Vector3.Cross(planeNormal, planeUp);
            
            // Project all vertices on the plane, otherwise it may not be on the line formed between neighbour verteces, especially in the Y axis, after rotating.
            Vector2 pointA1 = ProjectPointOnPlane(points[index], planePosition, planeNormal, planeUp, planeRight),
                    pointA2 = ProjectPointOnPlane(points[index == points.Count - 1 ? 0 : index + 1], planePosition, planeNormal, planeUp, planeRight),
                    pointAN = ProjectPointOnPlane(points[index == 0 ? points.Count - 1 : index - 1], planePosition, planeNormal, planeUp, planeRight);
            
            // Walks the edges from the point after index round to the one before it, skipping the
            // two edges that touch index itself.
            for (int i = index == points.Count - 1 ? 0 : index + 1; i != (index == 0 ? points.Count - 1 : index - 1); i = (i == points.Count - 1 ? 0 : i + 1))
            {
                Vector2 pointA = ProjectPointOnPlane(points[i], planePosition, planeNormal, planeUp, planeRight),
                        pointB = ProjectPointOnPlane(points[i == points.Count - 1 ? 0 : i + 1], planePosition, planeNormal, planeUp, planeRight);

                Vector2 intersection;
                // If either edge touching index crosses another edge, the point is moved so it
                // sits after that edge; only the first crossing is handled per call.
                if (SegmentIntersection(pointA1, pointA2, pointA, pointB, out intersection, intersectionTolerance) || SegmentIntersection(pointA1, pointAN, pointA, pointB, out intersection, intersectionTolerance))
                {
                    Vector3 temp = points[index];
                    points.RemoveAt(index);

                    // RemoveAt shifts later items left by one, so inserting at i after removal
                    // lands the point right after the original point i-1 when index was earlier.
                    if (index < i)
                    {
                        points.Insert(i, temp);
                    }
                    else
                    {
                        points.Insert(i == points.Count - 1 ? 0 : i + 1, temp);
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Gets a series of points from a circle of a set radius, number of steps and orientation. 
    /// Works for 2D and 3D.
    /// </summary>
    public static Vector3[] GetRadialPoints(Vector3 center, float radius, int steps, Quaternion rotation)
    {
        Vector3[] points = new Vector3[steps];
        Matrix4x4 matrix = Matrix4x4.TRS(center, rotation, Vector3.one);

        // Angles start at 0 with the first point on +Y of the local frame and proceed towards +X.
        // steps 0 gives an empty array; a negative count throws.
        float step = Mathf.PI * 2 / steps, alpha = 0;
        for (int i = 0; i < steps; i++)
        {
            Vector3 point = new Vector3(radius * Mathf.Sin(alpha), radius * Mathf.Cos(alpha), 0);
            // Unit scale, so points lie at exactly radius from center in the plane chosen by
            // rotation.
            point = matrix.MultiplyPoint3x4(point);
            points[i] = point;

            alpha += step;
        }
        return points;
    }

    /// <summary>
    /// Projects a point on a plane based on the plane's position and normals.
    /// </summary>
    public static Vector3 ProjectPointOnPlane(Vector3 point, Vector3 planePosition, Vector3 planeNormal)
    {
        Vector3 v = point - planePosition;
        // Removes the component along the normal; planeNormal must be unit length for the point to
        // land exactly on the plane.
        return planePosition + (v - Vector3.Dot(v, planeNormal) * planeNormal);
    }

    /// <summary>
    /// Projects a point on a plane based on the plane's position, normals, up and right "orientation".
    /// </summary>
    public static Vector2 ProjectPointOnPlane(Vector3 point, Vector3 planePosition, Vector3 planeNormal, Vector3 planeUp, Vector3 planeRight)
    {
        Vector3 projection = ProjectPointOnPlane(point, planePosition, planeNormal);
        // Coordinates are dot products of the absolute projected point, not of its offset from
        // planePosition, so they include the plane's own offset along up and right.
        return new Vector2(Vector3.Dot(projection, planeRight), Vector3.Dot(projection, planeUp));
    }

    public static float FlipAngleHorizontally(float angle)
    {
        // Mirrors across the vertical axis: theta becomes PI - theta, returned in (-PI, PI].
        return Mathf.Atan2(Mathf.Sin(angle), -Mathf.Cos(angle));
    }

    public static float FlipAngleVertically(float angle)
    {
        // Mirrors across the horizontal axis: theta becomes -theta, returned in (-PI, PI].
        return Mathf.Atan2(-Mathf.Sin(angle), Mathf.Cos(angle));
    }

    /// <summary>
    /// Determines the orientation of the vector: forward (+); right (+) or left (-); left (+) or right (-).
    /// </summary>
    public static float VectorOrientation(Vector3 vector, Vector3 target, Vector3 up)
    {
        // Sign of target's side relative to up x vector: positive on one side, negative on the
        // other, 0 when target lies in the plane of up and vector.
        Vector3 cross = Vector3.Cross(up, vector);
        float dot = Vector3.Dot(cross, target);
        if (dot > 0f)
        {
            return 1f;
        }
        if (dot < 0f)
        {
            return -1f;
        }
        return 0f;
    }

    public static float VectorOrientation(Vector2 vector, Vector2 target)
    {
        // This is the 2D cross product of vector and target; its sign gives the side, and its size
        // scales with both lengths.
        return (-target.x * vector.y) + (target.y * vector.x);
    }

    public static Color MoveTowardsColors(Color start, Color end, float maxDelta)
    {
        Color result;
        result.r = Mathf.MoveTowards(start.r, end.r, maxDelta);
        result.g = Mathf.MoveTowards(start.g, end.g, maxDelta);
        result.b = Mathf.MoveTowards(start.b, end.b, maxDelta);
        result.a = Mathf.MoveTowards(start.a, end.a, maxDelta);
        return result;
    }

    /// <summary>
    /// Cube class, based on Origin (where it starts in space), width/height/depth and rotation.
    /// </summary>
    public class Cube
    {
        #region Private Variables

        private Vector3 origin;

        #endregion

        #region Public Functions

        /// <summary>
        /// Cube's constructor.
        /// </summary>
        public Cube(Vector3 origin, float width, float height, float depth)
        {
            this.origin = origin;
            Width = width;
            Height = height;
            Depth = depth;

            // Scale starts at one and is never changed here, so Rotate applies rotation only.
            Scale = Vector3.one;

            CreateVertices(origin, width, height, depth);
        }

        /// <summary>
        /// Returns true if the point is inside the cube.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            float halfWidth = Width * .5f,
                  halfHeight = Height * .5f,
                  halfDepth = Depth * .5f;

            // Treats origin as the centre of the box and ignores Rotation, so the test stays
            // axis-aligned even after Rotate.
            if (point.z <= origin.z + halfDepth && point.z >= origin.z - halfDepth &&
                point.x >= origin.x - halfWidth && point.x <= origin.x + halfWidth &&
                point.y >= origin.y - halfHeight && point.y <= origin.y + halfHeight)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Public Variables

        public float Width { get; private set; }

        public float Height { get; private set; }

        public float Depth { get; private set; }

        public Quaternion Rotation { get; private set; }

        public Vector3 Scale { get; private set; }

        public Vector3[] Vertices { get; private set; }

        #endregion

        #region Private Functions

        /// <summary>
        /// Creates the vertices based on the cube's origin, height, width and depth.
        /// </summary>
        private void CreateVertices(Vector3 origin, float width, float height, float depth)
        {
            float halfWidth = width * .5f,
                  halfHeight = height * .5f,
                  halfDepth = depth * .5f;

            // Allocated once and overwritten in place.
            if (Vertices == null)
            {
                Vertices = new Vector3[8];
            }
            // Indices 0-3 are the -z face and 4-7 the +z face, each going bottom-left, top-left,
            // top-right, bottom-right in x and y.
            Vertices[0] = origin + new Vector3(-halfWidth, -halfHeight, -halfDepth);
            Vertices[1] = origin + new Vector3(-halfWidth, halfHeight, -halfDepth);
            Vertices[2] = origin + new Vector3(halfWidth, halfHeight, -halfDepth);
            Vertices[3] = origin + new Vector3(halfWidth, -halfHeight, -halfDepth);
            Vertices[4] = origin + new Vector3(-halfWidth, -halfHeight, halfDepth);
            Vertices[5] = origin + new Vector3(-halfWidth, halfHeight, halfDepth);
            Vertices[6] = origin + new Vector3(halfWidth, halfHeight, halfDepth);
            Vertices[7] = origin + new Vector3(halfWidth, -halfHeight, halfDepth);
        }

        /// <summary>
        /// Rotates the cube's vertices around an axis by the given angle in degrees.
        /// </summary>
        public void Rotate(Vector3 axis, float rotation)
        {
            // Normalize works on the local copy only; the caller's vector is untouched.
            axis.Normalize();

            var quaternion = Quaternion.AngleAxis(rotation, axis);
            Rotation = quaternion;

            // The pivot is the world origin, not the cube's origin, and each call rotates the
            // current vertices again, so rotations accumulate while Rotation holds only the last
            // one.
            var matrix = Matrix4x4.TRS(Vector3.zero, quaternion, Scale);
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vertices[i] = matrix.MultiplyPoint3x4(Vertices[i]);
            }
        }

        #endregion
    }
}
