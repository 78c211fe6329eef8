using UnityEngine;

///
/// Line_2 class (@see unity.line_2.h)
/// Line: equation of dots in plane is Ax + By + C = 0 
/// 
public struct Line2 
{
    //-------------------- TangentSide enumeration (DON'T forgot update the TangentSide_Toggle functions after adding new items) --------
		public enum TangentSide
		{
			LEFT_SIDE = 0,
			RIGHT_SIDE = 1
		}

    public static TangentSide Opposit(TangentSide side)
    {
			// Every value other than LEFT_SIDE maps to LEFT_SIDE.
			if (side == TangentSide.LEFT_SIDE)
				return TangentSide.RIGHT_SIDE;
			else
				return TangentSide.LEFT_SIDE;
    }

    //-------------------- Line2 members --------------------
    //------> Line3 parameters are linear-dependant
    private float _a;
    private float _b;

    public float A
    {
			get { return _a; }
			// Only A and B pass through CheckParams; C is a plain field and is never checked.
			set { CheckParams(value, _b); _a = value;}
    }

    public float B
    {
			get { return _b; }
			set { CheckParams(_a, value); _b = value; }
    }

    public float C;

    //------> Constructor
    public Line2(float a, float b, float c) 
    {
        CheckParams(a, b);
        _a = a;
        _b = b;
        C = c;
    }

    //------> for debug only
    public static void CheckParams(float a, float b)
    {
    }

    /// Divide all coefficients to any non-zero coefficient.
    /// Prefer the coefficient B over C, prefer the coefficient A over B
    public Line2 GetReduced()
    {
        // Works on a copy, so this instance is unchanged. Example: (2, 4, 6) becomes (1, 2, 3),
        // and (0, 2, 4) becomes (0, 1, 2). C and B are divided by the original A before A is set
        // to 1.
        Line2 out_reduced_line = this;
				if (_a == 0.0f)
				{
					if (_b != 1.0f)
					{
						out_reduced_line.C /= _b;
						out_reduced_line.B = 1.0f;
					}
				}
				else 
				{
					if (_a != 1.0f)
					{
						out_reduced_line.C /= _a;
						out_reduced_line.B /= _a;
						out_reduced_line.A = 1.0f;
					}
				}
        return out_reduced_line;
    }
    public void ReduceCoefficients()
    {
        this = GetReduced();
    }

    public Vector3 ToVector3()
    {
        return new Vector3(_a, _b, C);
    }

    //-------------------- comparison functions (consider linear-as-equal) --------------------
    public override int GetHashCode()
    {
        return ToVector3().GetHashCode();
    }
    /// <summary>
    /// Lines with a nonzero A count as equal when their coefficients are proportional: each side's
    /// B and C are scaled by the other's A and then compared. When the A values already match,
    /// including both zero, B and C must match exactly.
    /// </summary>
    public override bool Equals(object other)
    {
        if (!(other is Line2))
            return false;

        Line2 line0 = this, line1 = (Line2)other;

        if (_a != line1.A)
        {
            //to become line0.A == line1.A:
            if (_a == 0.0f || line1.A == 0.0f)
                return false;

            // Example: (1, 2, 3) vs (2, 4, 6) scales to B 4 and C 6 on both sides, so they are
            // equal. line0.A is left unscaled, so the next line still multiplies by its original
            // value.
            line0.B *= line1.A;         line0.C *= line1.A;
            line1.B *= line0.A;         line1.C *= line0.A;
        }
        return line0.B.Equals(line1.B) && line0.C.Equals(line1.C);
    }

    //-------------------- interface functions --------------------  

    /*! @brief Test if a point lies on the line 
    @return \a true if contains, \a false otherwise
    */
    public bool DoesContainPoint(Vector2 p)
    {
        // This is an exact float comparison, so a point computed by an intersection may miss by
        // rounding.
        return A * p.x + B * p.y + C == 0;
    }

    /*! @brief Project a point onto the line 
    @return the projection point
    */
    public Vector2 ProjectPoint(Vector2 p)
    {
        // Perpendicular through p: its normal is (B, -A), and C is chosen so that B*p.x - A*p.y +
        // C is zero.
        Line2 perpendicular_line = new Line2(B, -A, A * p.y - B * p.x);
        return GetLines2Intersection(this, perpendicular_line);
    }
    /*! @brief Find the distance from the the line
    @return The distance 
    */
    public float DistanceFromPoint(Vector2 p)
    {
        // projected point must lie on the line
        Vector2 projected_point = ProjectPoint(p);
        return Vector2.Distance(p, projected_point);
    }
    /// Find the squared distance from the the line
    public float SqrDistanceFromPoint(Vector2 p)
    {
        // projected point must lie on the line
        Vector2 projected_point = ProjectPoint(p);
        return Vector2.SqrMagnitude(p - projected_point);
    }

    /// Find the intersection points of the line and a circle
    public int FindIntersectionWithCircle(Vector2 circleCenter, float circleRadius, out Vector2 root0, out Vector2 root1)
    {
        // init root0, root1:
        root0 = Vector2.zero; root1 = Vector2.zero;

        // projected point (of circle center) must lie on the line:
        Vector2 projected_point = ProjectPoint(circleCenter);

        // Returns 0, 1 or 2 roots. With 0, both outs stay zero; with 1, both hold the touch point.
        // The tangent case needs exact equality, so a near-tangent line reports 2 roots very close
        // together.
        float center_to_line_sqr_dist = Vector2.SqrMagnitude(circleCenter - projected_point);
        if (center_to_line_sqr_dist > circleRadius * circleRadius)
            return 0;
        else if (center_to_line_sqr_dist == circleRadius * circleRadius)
        {
            root0 = projected_point;
            root1 = projected_point;
            return 1;
        }

        float projected_point_to_intersections_dist = Mathf.Sqrt(circleRadius * circleRadius - center_to_line_sqr_dist);
        // (B, -A) runs along the line, perpendicular to its normal (A, B). Example: line (0, 1,
        // 0), centre at the origin and radius 5 give roots (5, 0) and (-5, 0).
        Vector2 projected_point_to_intersections_vec = projected_point_to_intersections_dist * new Vector2(B, -A).normalized;

        root0 = projected_point + projected_point_to_intersections_vec;
        root1 = projected_point - projected_point_to_intersections_vec;
        return 2;
    }

    //-------------------- STATIC FUNCTIONS  --------------------

    //------> line0 & line1 are coeficcient-arraies of 2 linear equations
    //      check if the lines are linear dependant (and not equal)
    public static bool IsLines2Paraller(Line2 line0, Line2 line1)
    {
        // Compares raw coefficients, so both lines must be scaled alike (for instance with
        // ReduceCoefficients) for parallel lines to be found.
        return line0.A == line1.A && line0.B == line1.B && line0.C != line1.C;
    }

    //------> line0 & line1 are coeficcient-arraies of 2 linear equations
    //      check and return lines' intersections (are dots of the two lines)
    public static bool DoesLines2Intersects(Line2 line0, Line2 line1)
    {
        // Uses the proportional equality of ==, so a scaled copy of a line is not reported as
        // intersecting it.
        return line0 != line1 && !IsLines2Paraller(line0, line1);
    }

    //------> line0 & line1 are coeficcient-arraies of 2 linear equations
    //      return lines' intersections (are dots of the two lines)
    public static Vector2 GetLines2Intersection(Line2 line0, Line2 line1)
    {
        // Cramer's rule. Parallel lines make the denominator zero, which gives infinite or NaN
        // components. Example: (1, 0, -2) and (0, 1, -3) meet at (2, 3).
        Vector2 out_intersections = new Vector2(line0.B * line1.C - line0.C * line1.B, line0.C * line1.A - line0.A * line1.C);
        out_intersections /= (line0.A * line1.B - line0.B * line1.A);
        return out_intersections;
    }


    /// <summary>
    /// Tangent from outsidePoint, found by turning the direction towards the centre clockwise by
    /// the tangent angle. radiusEpsilon widens the circle.
    /// </summary>
    public static Line2 GetRightTangent(Vector2 circleCenter, float circleRadius, Vector2 outsidePoint, float radiusEpsilon)
    {
			// A point within the radius plus the fixed 0.1 margin has no usable tangent. Instead,
			// the result is the line through the circle point nearest outsidePoint, perpendicular
			// to the centre-to-point line. This line is the same for both sides.
			if ((circleCenter - outsidePoint).magnitude < (circleRadius + 0.1f) )
			{
				Line2 line = new Segment2( circleCenter, outsidePoint ).GetLine();
				Vector2 root0 = new Vector2(0, 0), root1 = new Vector2(0, 0);
				line.FindIntersectionWithCircle(circleCenter, circleRadius, out root0, out root1);

				Vector2 rightRoot = ( (outsidePoint - root0).magnitude < (outsidePoint - root1).magnitude ) ? root0 : root1;
				float c = (line.B * rightRoot.x) - (line.A * rightRoot.y);
				return new Line2(-line.B, line.A, c);
			}
			Vector2 deltaVector = circleCenter - outsidePoint;
			// sine is the sine of the angle between the centre direction and the tangent. radius +
			// radiusEpsilon must not exceed the distance, or cosine becomes NaN.
			float sine = (circleRadius + radiusEpsilon) / deltaVector.magnitude,
						cosine = Mathf.Sqrt(1.0f - (sine * sine));

			// tangentPoint lies on the tangent at the centre's distance, not on the circle.
			// Example: centre (0, 10), radius 5 and the point at the origin give sine 0.5 and
			// deltaTangent (5, 8.66).
			Vector2 deltaTangent = new Vector2(deltaVector.x * cosine - deltaVector.y * -sine, deltaVector.x * -sine + deltaVector.y * cosine),
							tangentPoint = deltaTangent + outsidePoint;
			return new Segment2(outsidePoint, tangentPoint).GetLine();		
    }

		
    /// <summary>
    /// Mirrors GetRightTangent: the centre direction is turned counterclockwise, so the same
    /// example gives deltaTangent (-5, 8.66).
    /// </summary>
    public static Line2 GetLeftTangent(Vector2 circleCenter, float circleRadius, Vector2 outsidePoint, float radiusEpsilon)
    {
			if ((circleCenter - outsidePoint).magnitude < (circleRadius + 0.1f) )
			{
				Line2 line = new Segment2( circleCenter, outsidePoint ).GetLine();
				Vector2 root0 = new Vector2(0, 0), root1 = new Vector2(0, 0);
				line.FindIntersectionWithCircle(circleCenter, circleRadius, out root0, out root1);

				Vector2 rightRoot = ( (outsidePoint - root0).magnitude < (outsidePoint - root1).magnitude ) ? root0 : root1;
				float c = (line.B * rightRoot.x) - (line.A * rightRoot.y);
				return new Line2(-line.B, line.A, c);
			}
			Vector2 deltaVector = circleCenter - outsidePoint;
			float sine = (circleRadius + radiusEpsilon) / deltaVector.magnitude,
						cosine = Mathf.Sqrt(1.0f - (sine * sine));

			Vector2 deltaTangent = new Vector2(deltaVector.x * cosine - deltaVector.y * sine, deltaVector.x * sine + deltaVector.y * cosine),
							tangentPoint = deltaTangent + outsidePoint;
			return new Segment2(outsidePoint, tangentPoint).GetLine();
    }

    /// <summary>
    /// Combines both tangents by side. A side value that is neither member leaves deltaTangent
    /// equal to deltaVector, which gives the line through the centre.
    /// </summary>
    public static Line2 GetTangent(TangentSide side, Vector2 circleCenter, float circleRadius, Vector2 outsidePoint, float radiusEpsilon)
    {
			if ((circleCenter - outsidePoint).magnitude < (circleRadius + 0.1f) )
			{
				Line2 line = new Segment2( circleCenter, outsidePoint ).GetLine();
				Vector2 root0 = new Vector2(0, 0), root1 = new Vector2(0, 0);
				line.FindIntersectionWithCircle(circleCenter, circleRadius, out root0, out root1);

				Vector2 rightRoot = ( (outsidePoint - root0).magnitude < (outsidePoint - root1).magnitude ) ? root0 : root1;
				float c = (line.B * rightRoot.x) - (line.A * rightRoot.y);
				return new Line2(-line.B, line.A, c);
			}
			Vector2 deltaVector = circleCenter - outsidePoint;
			float sine = (circleRadius + radiusEpsilon) / deltaVector.magnitude,
						cosine = Mathf.Sqrt(1.0f - (sine * sine));

			Vector2 deltaTangent = deltaVector;

			if(side == Line2.TangentSide.LEFT_SIDE)
				deltaTangent = new Vector2(deltaVector.x * cosine - deltaVector.y * sine, deltaVector.x * sine + deltaVector.y * cosine);
			else if(side == Line2.TangentSide.RIGHT_SIDE)
				deltaTangent = new Vector2(deltaVector.x * cosine - deltaVector.y * -sine, deltaVector.x * -sine + deltaVector.y * cosine);
			
			Vector2 tangentPoint = deltaTangent + outsidePoint;
			return new Segment2(outsidePoint, tangentPoint).GetLine();
    }

    //---------  operators  ---------

    //------> return "true" iff linear dependent
    public static bool operator == (Line2 line0, Line2 line1)
    {
        // Uses the proportional comparison of Equals, not exact coefficients.
        return line0.Equals(line1);
    }

    //------> return "true" iff not linear dependent
    public static bool operator != (Line2 line0, Line2 line1)
    {
        return !line0.Equals(line1);
    }
}
