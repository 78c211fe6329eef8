using UnityEngine;

/// <summary>
/// A circular sector: the points within Radius of Center whose direction lies within HalfAngle of
/// Direction, on either side.
/// </summary>
public struct Sector2 
{
	public Vector2 Center;
    private float _radius;
    public Vector2 Direction; // Always normalized
    public float Angle; // In rad
    public Sector2(Vector2 c, float r, Vector2 dir, float phi) 
    {
        Center = c;
        CheckRadius(r);
        _radius = r;
        Direction = dir;
        Angle = phi;
    }

    // Yes, this is totally evil
    public float Radius
    {
        get
        {
            return _radius;
        }
        set
        {
            CheckRadius(value);
            _radius = value;
        }
    }

    /// <summary>
    /// Angle is the full opening. Example: an Angle of π/2 allows π/4 on each side of Direction.
    /// </summary>
    public float HalfAngle
    {
        get
        {
            return Angle/2.0f;
        }
    }

    //------> for debug only
    public static void CheckRadius(float r)
    {
    }

    public bool DoesContainPoint(Vector2 p)
    {
       if (Vector2.SqrMagnitude(Center - p) > Radius * Radius)
       {
           return false;
       }

       // Vector2.Angle gives unsigned degrees in 0..180, so the test is symmetric about Direction,
       // and any Angle of 2π or more covers the whole disc.
       float angle_to_p = Mathf.Abs(Vector2.Angle(Direction, p - Center) * Mathf.Deg2Rad);
       return angle_to_p <= HalfAngle;
    }

    // This method is just for inflaing ms to some game operations, this functionality is also, of cause, mathematically correct.
    public bool IsIntersectedByLineSegment(Segment2 s)
    {
        // One endpoint inside the sector is enough. Later steps handle segments that pass through
        // with both endpoints outside.
        if (DoesContainPoint(s.A) || DoesContainPoint(s.B))
        {
            return true;
        }

        // So only center point is in the sector, or none
        Vector2 direction_dex = ZenmetorMathUtils.RotateVector2(Direction, HalfAngle),
                        direction_sin = ZenmetorMathUtils.RotateVector2(Direction, -HalfAngle);

        // So intersetion with s exists in case if points of s are in different directions (around the center point of the sector) relatively to sector's angle
        if (Segment2.DoesSegments2Intersects(new Segment2(Center, Center + direction_dex * Radius), s) && Segment2.DoesSegments2Intersects(new Segment2(Center, Center + direction_sin * Radius), s))
        {
            return true;
        }

        // Dealing with circle of the sector and line passing trough s
        Line2 line = s.GetLine();
        Vector2    intersection_dot_0 = Vector2.zero, intersection_dot_1 = Vector2.zero;
        // Remaining case: the segment crosses the arc. A root counts only when it lies both in the
        // sector and within the segment's extent.
        int         intersection_nums = line.FindIntersectionWithCircle(Center, Radius, out intersection_dot_0, out intersection_dot_1);

        // So line is not intersected
        if (intersection_nums == 0)
            return false;

        // So the sector is intersected by points of the s and the cercle (intersection points of the line and the cercle of the sector)
        return  DoesContainPoint(intersection_dot_0) && s.DoesContainLinePoint(intersection_dot_0) || 
                        DoesContainPoint(intersection_dot_1) && s.DoesContainLinePoint(intersection_dot_1);
    }
}
