/*
 * Tests whether a target circle of a given radius lies inside an attack area of one of five
 * shapes, placed at a position and pointing along a direction. The shapes share the _params slots:
 * angle, width and deadZone all alias the first slot, and distance uses the second. Setting one
 * alias therefore overwrites the others. Each shape adds the target radius, or half of it for
 * rectangles, to its range so that targets touching the area edge still count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActorFormProfile
{
  public enum Type { SECTOR, RECTANGLE, CIRCLE, RING, CROSS }
  public Type type;

  private List<float> _params = new List<float>(new float[3]);
  private enum ParamType { VALUE1, VALUE2 }

  public ActorFormProfile()
  { }


  /// <summary>
  /// SECTOR
  /// </summary>
  public float angle
  {
    get { return _params[(int)ParamType.VALUE1]; }
    set { _params[(int)ParamType.VALUE1] = value; }
  }

  /// <summary>
  /// RECTANGLE
  /// </summary>
  public float width
  {
    get { return _params[(int)ParamType.VALUE1]; }
    set { _params[(int)ParamType.VALUE1] = value; }
  }

  public float distance
  {
    get { return _params[(int)ParamType.VALUE2]; }
    set { _params[(int)ParamType.VALUE2] = value; }
  }

  /// <summary>
  /// RING
  /// </summary>
  public float deadZone
  {
    get { return _params[(int)ParamType.VALUE1]; }
    set { _params[(int)ParamType.VALUE1] = value; }
  }

  /// <summary>
  /// A target passes if it lies within 90 degrees of direction, closer than width/2 to the line
  /// through position along direction as measured by DungeonUtils.LinePointDist2D, and within
  /// distance plus half the target radius.
  /// </summary>
  private static bool InRectangle(Vector2 position, Vector2 direction, Vector2 targetPosition, float distance, float width, float targetRadius)
  {
    //angle check
    bool angleCompliance = (Mathf.Abs(Vector2.Angle(direction, targetPosition - position)) <= 90.0f);

    //rectangle width check
    bool rectCompliance = DungeonUtils.LinePointDist2D(position, position + direction, targetPosition) < width/2.0f; // /2  because width X/2. from both sides

    return rectCompliance && angleCompliance && InDistance(position, direction, targetPosition, distance + targetRadius/2.0f);
  }

  private static bool InDistance(Vector2 position, Vector2 direction, Vector2 targetPosition, float distance)
  {
    // Positive infinity means unlimited range; otherwise squared lengths are compared, strictly
    // less than.
    return float.IsPositiveInfinity(distance) || (targetPosition - position).sqrMagnitude < distance*distance;
  }

  public bool isPositionInside(Vector2 position, Vector2 direction, Vector2 targetPosition, float targetRadius)
  {
    if (type == Type.SECTOR)
    {
      //angle check
      bool angleCompliance = (Mathf.Abs(Vector2.Angle(direction, targetPosition - position)) < angle/2.0f);

      bool distCompliance = InDistance(position, direction, targetPosition, distance + targetRadius);
      if (distCompliance)
      {
        // Within range, the half-angle is widened by 20 percent as a tolerance; for example, a 60
        // degree sector accepts targets up to 36 degrees off direction instead of 30.
        return (angleCompliance || Mathf.Abs(Vector2.Angle(direction, targetPosition - position)) < 1.2f*angle/2.0f);
      }

      return false;
    }
    else if (type == Type.RECTANGLE)
    {
      return InRectangle(position, direction, targetPosition, distance, width, targetRadius);
    }
    else if (type == Type.CROSS)
    {      
      // Each arm is a rectangle of length 2*distance centred on position, starting distance behind
      // it; for example, distance 3 spans from -3 to +3 along the axis.
      bool result = InRectangle(position-distance*direction.normalized, direction, targetPosition, 2.0f*distance, width, targetRadius);

      // Rotating direction 90 degrees counterclockwise gives the second arm.
      Vector2 orthogonalDirection = new Vector2(-direction.y, direction.x);

      result = result || InRectangle(position-distance*orthogonalDirection.normalized, orthogonalDirection, targetPosition, 2.0f*distance, width, targetRadius);

      return result;
    }
    else if (type == Type.CIRCLE)
      return InDistance(position, direction, targetPosition, distance + targetRadius);
    else if (type == Type.RING)
    {
      // The target counts as inside the hole only when its centre is closer than deadZone minus
      // targetRadius, so the whole target circle sits in the dead zone.
      bool intersectedWithTarget = (targetPosition - position).sqrMagnitude < (deadZone-targetRadius)*(deadZone-targetRadius);

      return !intersectedWithTarget && InDistance(position, direction, targetPosition, distance + targetRadius);
    }

    return false;
  }
}
