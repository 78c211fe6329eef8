/*
 * Represents a 2D segment by its two endpoints and answers geometric queries about it: point
 * containment, intersection with another segment or a circle, and the distance between segments.
 * Most queries turn the segment into its implicit line with GetLine, let Line2 do the projection
 * or circle roots, then use DoesContainLinePoint as a bounds filter to keep only results between
 * the endpoints.
 */
using UnityEngine;

//------> Segment2 structure (points order is not interesting for work with functions)
//        1           3
//         + ------- +
//        2           0
public struct Segment2 
{
    public Vector2 A;
    public Vector2 B;
    
    public Segment2(Vector2 a, Vector2 b) 
    {
        A = a;
        B = b;
    }

    public float GetSqrLenght()
    {
        return Vector2.SqrMagnitude(A - B);
    }

    public float GetLenght()
    {
        return Vector2.Distance(A, B);
    }

    //------> line as a function (article "http://stackoverflow.com/a/16584236")
    //      ax + by + c = 0
    //      line: y = (y1 - y2)/(x1 - x2) * (x - x1) + y1  <---- 0 = a*x + b*y + c 

    public Line2 GetLine()
    {
        // Coefficients come from the two-point form: for A=(0,0), B=(2,0) this gives a=0, b=2,
        // c=0, i.e. 2y = 0. The line is not normalized, and equal endpoints give 0x + 0y + 0 = 0.
        return new Line2(A.y - B.y, B.x - A.x, A.x * B.y - B.x * A.y);
    }

    public bool DoesContainPoint(Vector2 p)
    {
        if (!GetLine().DoesContainPoint(p))
            return false;

        return DoesContainLinePoint(p);
    }

    /// <summary>
    /// Only checks that p lies inside the axis-aligned box of the endpoints, so callers must
    /// already know p is on the line, as the projection and circle-root callers do.
    /// </summary>
    public bool DoesContainLinePoint(Vector2 p)
    {
        /// Also this condition includes line's ends equality to p:
        if( p == A || p == B )
        {
            return true;
        }


        float x0 = Mathf.Min(A.x, B.x);
        float x1 = Mathf.Max(A.x, B.x);
        float y0 = Mathf.Min(A.y, B.y);
        float y1 = Mathf.Max(A.y, B.y);

        return
            p.x >= x0 && p.x <= x1 &&
            p.y >= y0 && p.y <= y1;
    }
    
    /// <summary>
    /// Evaluates this segment's line equation at both endpoints of s; different signs mean they lie
    /// on opposite sides. Mathf.Sign returns 1 for zero, so an endpoint exactly on the line counts
    /// as the positive side.
    /// </summary>
    private bool DoesMyLineIntersectsSegment2(Segment2 s)
    {
        Line2 thisLine = GetLine();
        float side_0 = thisLine.A * s.A.x + thisLine.B * s.A.y + thisLine.C;
        float side_1 = thisLine.A * s.B.x + thisLine.B * s.B.y + thisLine.C;
        return !(Mathf.Sign(side_0) == Mathf.Sign(side_1));
    }

    public static bool DoesSegments2Intersects(Segment2 s0, Segment2 s1)
    {
        bool s0IsNull = ( s0.A == s0.B );
				bool s1IsNull = ( s1.A == s1.B );

				// A segment with equal endpoints is a single point whose line is 0 = 0, which
				// gives every point the same sign, so such cases become point containment checks;
				// otherwise each segment must straddle the other's line.
				if (s0IsNull || s1IsNull)
				{
						if (s0IsNull && s1IsNull)
							return s0.A == s1.A;
						else // if(s0IsNull or s1IsNull)
            {
                 Vector2 nullPoint = (s0IsNull) ? s0.A : s1.A;
                 Segment2 notNullSegment = (s0IsNull) ? s1 : s0;
                 return notNullSegment.DoesContainPoint(nullPoint);
            }               
							
				}
				else
				{
					// More pure maths:
					return s0.DoesMyLineIntersectsSegment2(s1) && s1.DoesMyLineIntersectsSegment2(s0);
				}
    }

    /// This functions DOESN'T check if the segments are intersected.
    /// Returns the intersection points of teh lines of the segments
    public static Vector2 SegmentsIntersection(Segment2 s0, Segment2 s1)
    {
        Line2 line0 = s0.GetLine();
        Line2 line1 = s1.GetLine();
        return Line2.GetLines2Intersection(line0, line1);
    }

    public bool IsInCircle(Vector2 circleCenter, float circleRadius)
    {
        float sqrRadius = circleRadius * circleRadius;
        return (( (A - circleCenter).sqrMagnitude <= sqrRadius ) 
            && ( (B - circleCenter).sqrMagnitude <= sqrRadius ));
    }

    public bool DoesIntersectWithCircle(Vector2 circleCenter, float circleRadius)
    {
        // With both endpoints inside the disk, the line's roots lie beyond the segment, so this
        // case is accepted before the roots are checked.
        if(IsInCircle(circleCenter, circleRadius)) return true;

        Vector2 root0, root1;
        int rootsNum = GetLine().FindIntersectionWithCircle(circleCenter, circleRadius, out root0, out root1);
        // One root means the line touches the circle; with two, either root between the endpoints
        // is enough.
        switch (rootsNum) {
        case 1:
            return DoesContainLinePoint(root0);
        case 2:
            return DoesContainLinePoint(root0) || DoesContainLinePoint(root1);
        default:
            return false;
        }
    }

    public static float SqrSegments2Distance(Segment2 s0, Segment2 s1)
    {
        if (DoesSegments2Intersects(s0, s1))
        {
            return 0.0f;
        }

        // When the segments don't cross, the closest pair is two endpoints or an endpoint and its
        // perpendicular foot on the other segment; the four endpoint pairs are taken first.
        float  distance_between_bounds_0 = (s0.A - s1.A).sqrMagnitude,
                        distance_between_bounds_1 = (s0.A - s1.B).sqrMagnitude,
                        distance_between_bounds_2 = (s0.B - s1.A).sqrMagnitude,
                        distance_between_bounds_3 = (s0.B - s1.B).sqrMagnitude;

        float min = Mathf.Min(distance_between_bounds_0, distance_between_bounds_1, distance_between_bounds_2, distance_between_bounds_3);

        Line2 s0_line = s0.GetLine(),
                    s1_line = s1.GetLine();

        // A foot counts only if it lands within the other segment's bounds; otherwise the nearest
        // endpoint is already in min.
        Vector2 on_line_0_projected_bound_0 = s0_line.ProjectPoint(s1.A);
        if (s0.DoesContainLinePoint(on_line_0_projected_bound_0))
        {
            min = Mathf.Min(min, Vector2.SqrMagnitude(s1.A - on_line_0_projected_bound_0));
        }
        Vector2 on_line_0_projected_bound_1 = s0_line.ProjectPoint(s1.B);
        if (s0.DoesContainLinePoint(on_line_0_projected_bound_1))
        {
            min = Mathf.Min(min, Vector2.SqrMagnitude(s1.B - on_line_0_projected_bound_1));
        }

        Vector2 on_line_1_projected_bound_0 = s1_line.ProjectPoint(s0.A);
        if (s1.DoesContainLinePoint(on_line_1_projected_bound_0))
        {
            min = Mathf.Min(min, Vector2.SqrMagnitude(s0.A - on_line_1_projected_bound_0));
        }
        Vector2 on_line_1_projected_bound_1 = s1_line.ProjectPoint(s0.B);
        if (s1.DoesContainLinePoint(on_line_1_projected_bound_1))
        {
            min = Mathf.Min(min, Vector2.SqrMagnitude(s0.B - on_line_1_projected_bound_1));
        }

        return min;
    }

	/// For old method use:
    public static float Segments2Distance(Segment2 s0, Segment2 s1)
    {
        return Mathf.Sqrt(SqrSegments2Distance(s0, s1));
    }
    
    public override string ToString()
    {
        return A + " - " + B;
    }
}
