/*
 * Builds grid fields for path finding from circular obstacles and answers queries on them:
 * shortest paths with smoothing, free cells near a point, and per-frame movement along a found
 * path. CalculateField writes static obstacles into a field's wall bits once. AddDynamic attaches
 * moving obstacles for each query by marking cells in a grid that the context owns and shares with
 * the fields built from it. Setting the field's dynamicField to null detaches them again. Obstacle
 * radii are inflated by the agent radius, so the agent can be treated as a point at a cell center.
 * The movement helpers consume the path list in place each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PSContext
{
    /// <summary>
    /// Size of the shared dynamic grid. Dynamic marking indexes it with a field's own cell
    /// coordinates, so a field with dynamic obstacles attached must be at most 600 cells wide and
    /// 600 cells tall.
    /// </summary>
    private const int maxWidth = 600;
    private const int maxHeight = 600;

    /// <summary>
    /// Holds one int per cell rather than a bit. A cell counts as a dynamic wall only while it
    /// holds the id of the current AddDynamic call, so marks left by earlier calls read as free and
    /// the grid never needs clearing.
    /// </summary>
    private int[][] dynamicField;
    /// <summary>
    /// Tolerance for arrival tests. NextPos adds it to plain distances, while ForceNextPos adds it
    /// to squared distances.
    /// </summary>
    public static float error = 0.01f;

    private int _nextDynamicFieldId = 1;

    public PSContext()
    {
        // Allocated once per context; AddDynamic lends this same array to each field it is called
        // for.
        dynamicField = GetEmptyFieldInt(maxWidth, maxHeight);
    }

    public BitArray[] GetEmptyBitField(int width, int height)
    {
        BitArray[] field = new BitArray[width];
        for (int i = 0; i < width; i++)
        {
            field[i] = new BitArray(height);
            for (int j = 0; j < height; j++)
            {
                field[i][j] = false;
            }
        }
        return field;
    }

    /// <summary>
    /// Copies the wall state of the cell rectangle [left, right) by [bottom, top) of psField, given
    /// in cell indices, into a new bit grid indexed from zero. It reads without bounds checks, so
    /// the rectangle must lie inside psField.
    /// </summary>
    public BitArray[] GetFilledBitField(PSField psField, int left, int right, int bottom, int top)
    {
        int width_ = right - left;
        int height_ = top - bottom;
        BitArray[] field = new BitArray[width_];
        for (int x = 0; x < width_; x++)
        {
            field[x] = new BitArray(height_);
            for (int y = 0; y < height_; y++)
            {
                field[x][y] = psField.IsWallNotSafe(x + left, y + bottom);
            }
        }
        return field;
    }

    public int[][] GetEmptyFieldInt(int width, int height)
    {
        int[][] field = new int[width][];
        for (int i = 0; i < width; i++)
        {
            field[i] = new int[height];
            for (int j = 0; j < height; j++)
            {
                field[i][j] = 0;
            }
        }
        return field;
    }

    /// <summary>
    /// Pre-increments, so the first id handed out is 2 and each call gets a new one. 0 is what
    /// SetWall writes for a cleared cell.
    /// </summary>
    public int nextDynamicFieldId
    {
        get { return ++_nextDynamicFieldId; }
    }

    /// <summary>
    /// Attaches the shared dynamic grid to the field under a fresh id and marks each cell
    /// overlapped by an obstacle inflated by radius. With a null or empty list it detaches instead,
    /// so the field then sees only its static walls. The marks stay in force until dynamicField is
    /// set to null or AddDynamic runs again.
    /// </summary>
    public static void AddDynamic(PSField field, List<ObstaclePS> dynamicObstacles, float radius)
    {
        if (dynamicObstacles == null || dynamicObstacles.Count == 0)
        {
            field.dynamicField = null;
            return;
        }
        field.dynamicField = field.context.dynamicField;
        field.dynamicFieldId = field.context.nextDynamicFieldId;
        // checkIntersection skips cells that are already walls. This keeps a cell marked by one
        // obstacle from being reset to 0 when a later obstacle's scan covers it without
        // overlapping it.
        foreach (ObstaclePS obstacle in dynamicObstacles)
        {
            checkIntersection(obstacle, field, radius, true);
        }
    }

    /// <summary>
    /// Marks the excluded obstacles as dynamic walls, then replaces the field's weights with a new
    /// list and gives cells overlapped by the hard obstacles a cost instead of a wall. Cells
    /// already walled, including those just marked, receive no weight. Where hard obstacles
    /// overlap, the first weight set for a cell is kept.
    /// </summary>
    public static void AddDynamic(PSField field, List<ObstaclePS> excludedDynamicObstacles, List<ObstaclePS> hardDynamicObstacles, float radius)
    {
        AddDynamic(field, excludedDynamicObstacles, radius);
        if (hardDynamicObstacles != null)
        {
            field.weights = new SortedList<Vertex.Vector, int>(PathSearcher._comparer);
            foreach (ObstaclePS obstacle in hardDynamicObstacles)
            {
                checkIntersection(obstacle, field, radius, true, true);
            }
        }
    }

    /// <summary>
    /// The shared grid keeps its stale marks; the next id handed out makes them read as free.
    /// </summary>
    public static void RemoveDynamicAndHardInfo(PSField field)
    {
        field.dynamicField = null;
        field.weights = null;
    }

    /// <summary>
    /// Walks back from to_ toward from_ one cell at a time, starting four cells short of to_, and
    /// returns the first cell that is neither a wall nor weighted. Example: a distance of 10 with
    /// size 1 tries r = 6, 5, 4, 3, 2, 1, while a distance of four cells or less tries nothing. On
    /// failure, finish is from_'s cell.
    /// </summary>
    public static bool TryGetFreeFinish(PSField field, Vector2 from_, Vector2 to_, out Vertex.Vector finish)
    {
        var vector = to_ - from_;
        var norm = vector.normalized;
        var normDelta = vector.magnitude - 4 * field.size;

        for (float r = normDelta; r > 0; r -= field.size)
        {
            finish = field.VertexByPosition(from_ + r * norm);
            if (!field.IsWall(finish) && field.GetWeight(finish) == 0)
            {
                return true;
            }
        }

        finish = field.VertexByPosition(from_);
        return false;
    }

    /// <summary>
    /// Walks from from_ toward to_ in half-cell steps and reports the last point before the first
    /// wall cell. If no wall is met, nearest is to_. It returns false only when from_ itself lies
    /// in a wall.
    /// </summary>
    public static bool TryGetFreeNearest(PSField field, Vector2 from_, Vector2 to_, out Vector2 nearest)
    {
        var vector = to_ - from_;
        var norm = vector.normalized;
        var normDelta = vector.magnitude;

        nearest = from_;
        for (float r = 0; r <= normDelta; r += field.size_half)
        {
            var point = from_ + r * norm;
            if (field.IsWall(field.VertexByPosition(point)))
            {
                return r > 0;
            }
            nearest = point;
        }

        nearest = to_;
        return true;
    }

    /// <summary>
    /// Fails without searching when either end lies in a wall or off the field. Otherwise it
    /// returns the search result and smooths the path in place.
    /// </summary>
    public static bool GetBestPath(out LinkedList<Vertex.Vector> path, PSField field, Vector2 from_, Vector2 to_)
    {
        var start = field.VertexByPosition(from_);
        var finish = field.VertexByPosition(to_);
        if (field.IsWall(start) || field.IsWall(finish))
        {
            path = null;
            return false;
        }

        var searcher = new PathSearcher(field);
        var result = searcher.GetBestPath(start, finish, out path);
        SmoothingPath(field, path);
        return result;
    }

    /// <summary>
    /// Attaches the dynamic obstacles for this one search and clears dynamicField on both exits, so
    /// later queries on the field do not see them. Weights set by a hard-obstacle call are left as
    /// they are.
    /// </summary>
    public static bool GetBestPath(out LinkedList<Vertex.Vector> path, PSField field, Vector2 from_, Vector2 to_, float radius, List<ObstaclePS> dynamicObstacles)
    {
        var start = field.VertexByPosition(from_);
        var finish = field.VertexByPosition(to_);
        AddDynamic(field, dynamicObstacles, radius);
        if (field.IsWall(start) || field.IsWall(finish))
        {
            path = null;
            field.dynamicField = null;
            return false;
        }

        var searcher = new PathSearcher(field);
        var result = searcher.GetBestPath(start, finish, out path);
        SmoothingPath(field, path);
        field.dynamicField = null;
        return result;
    }

    /// <summary>
    /// Radii are turned into whole cell counts by rounding up; for example, 2.1 with size 1 gives 3
    /// cells. A start in a wall returns null with result false.
    /// </summary>
    public static Vertex.Vector[] FindFreeAreaInCircleForPath(Vector2 from_, float circleRadiusMin, float circleRadiusMax, PSField field, out bool result)
    {
        var start = field.VertexByPosition(from_);
        if (field.IsWall(start))
        {
            field.dynamicField = null;
            result = false;
            return null;
        }

        var searcher = new PathSearcher(field);
        Vertex.Vector[] vertices;
        result = searcher.GetFreeAreaForPath(start, Mathf.CeilToInt(circleRadiusMin / field.size), Mathf.CeilToInt(circleRadiusMax / field.size), out vertices);
        return vertices;
    }

    /// <summary>
    /// Picks a random cell, then looks for a free cell within four world units of it. A
    /// negative-infinite circleRadiusMin or a positive-infinite deltaMax switches the matching
    /// adjustment off.
    /// </summary>
    public static Vector2 FindRandomFreePosition(Vector2 start, PSField field, out bool result, float circleRadiusMin, float deltaMax)
    {
        var startVertex = field.VertexByPosition(start);
        var x = UnityEngine.Random.Range(0, field.width);
        var y = UnityEngine.Random.Range(0, field.height);

        if (!float.IsNegativeInfinity(circleRadiusMin))
        {
            var minR = Mathf.RoundToInt(circleRadiusMin / field.size);
            var minR_sqr = minR * minR;
            // The candidate is too close when it lies within minR cells of the start on both axes;
            // it is then shifted minR cells diagonally in a random direction and clamped. Example:
            // size 1, circleRadiusMin 3, start (10,10), pick (11,9): both squared offsets 1 are
            // below 9, so it moves to, say, (14,6).
            if ((startVertex.x - x) * (startVertex.x - x) < minR_sqr && (startVertex.y - y) * (startVertex.y - y) < minR_sqr)
            {
                var signX = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
                var signY = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
                x += signX * minR;
                y += signY * minR;
                x = Math.Max(0, x);
                x = Math.Min(x, field.width);
                y = Math.Max(0, y);
                y = Math.Min(y, field.height);
            }
        }

        if (!float.IsPositiveInfinity(deltaMax))
        {
            // A finite deltaMax redraws the cell inside a square of maxR cells around the start,
            // discarding any shift made above. The integer Random.Range excludes its upper bound.
            var maxR = Mathf.RoundToInt(deltaMax / field.size);
            x = UnityEngine.Random.Range(startVertex.x - maxR, startVertex.x + maxR);
            y = UnityEngine.Random.Range(startVertex.y - maxR, startVertex.y + maxR);
        }

        return FindRandomFreePositionInCircle(field.PositionByVertex(x, y), 0, 4, field, out result);
    }

    public static Vector2 FindRandomFreePosition(PSField field, out bool result)
    {
        var x = UnityEngine.Random.Range(0, field.width);
        var y = UnityEngine.Random.Range(0, field.height);
        // Chooses a random cell anywhere on the field, then a free cell within four world units of
        // it.
        return FindRandomFreePositionInCircle(field.PositionByVertex(x, y), 0, 4, field, out result);
    }

    public static Vector2 FindRandomFreePositionInCircleForPath(Vector2 from_, float circleRadiusMin, float circleRadiusMax, PSField field, out bool result)
    {
        // Chooses uniformly among the vertices returned by the path-based area search. An empty or
        // failed search yields from_ with result false.
        var vertices = FindFreeAreaInCircleForPath(from_, circleRadiusMin, circleRadiusMax, field, out result);
        if (result && vertices.Length > 0)
        {
            var n = UnityEngine.Random.Range(0, vertices.Length);
            return field.PositionByVertex(vertices[n]);
        }

        result = false;
        return from_;
    }

    public static Vector2 FindRandomFreePositionInCircle(Vector2 from_, float circleRadiusMin, float circleRadiusMax, PSField field, out bool result)
    {
        var start = field.VertexByPosition(from_);
        var searcher = new PathSearcher(field);
        Vertex.Vector[] vertices;
        // Area search with its flag false; result reports whether it returned any vertex at all.
        searcher.GetFreeArea(start, Mathf.CeilToInt(circleRadiusMin / field.size), Mathf.CeilToInt(circleRadiusMax / field.size), false, out vertices);
        if (vertices.Length > 0)
        {
            result = true;
            var n = UnityEngine.Random.Range(0, vertices.Length);
            return field.PositionByVertex(vertices[n]);
        }

        result = false;
        return from_;
    }

    public static Vector2 FindNearestFreePositionInCircle(Vector2 from_, float circleRadiusMin, float circleRadiusMax, float radius, PSField field, out bool result)
    {
        var start = field.VertexByPosition(from_);
        var searcher = new PathSearcher(field);
        Vertex.Vector[] vertices;
        // Takes the first vertex of the area search run with its flag true and returns its cell
        // center, or from_ when nothing is found.
        searcher.GetFreeArea(start, Mathf.CeilToInt(circleRadiusMin / field.size), Mathf.CeilToInt(circleRadiusMax / field.size), true, out vertices);
        if (vertices.Length > 0)
        {
            result = true;
            return field.PositionByVertex(vertices[0]);
        }

        result = false;
        return from_;
    }

    /// <summary>
    /// Removes waypoints in place. From each kept node, it removes the following nodes for as long
    /// as the straight segment to the node after them passes RangeIsFree with weights checked. It
    /// then continues from the last node it could reach. Example: for A B C D, with A to C free and
    /// A to D blocked, it removes B and resumes at C. Paths of fewer than three nodes are
    /// unchanged.
    /// </summary>
    public static void SmoothingPath(PSField field, LinkedList<Vertex.Vector> path)
    {
        #region forwards
        var node = path.First;
        while (node != null)
        {
            var next = node.Next == null ? null : node.Next.Next;
            while (next != null)
            {
                if (field.RangeIsFree(node.Value, next.Value, true))
                {
                    path.Remove(next.Previous);
                    next = next.Next;
                }
                else
                {
                    break;
                }
            }
            // next.Previous is the farthest node reached directly from node, so it becomes the
            // next anchor. A null next means the rest of the path was joined to node, and the pass
            // ends.
            node = next != null ? next.Previous : null;
        }

        #endregion forwards

        // A second pass from the end can find shortcuts that the forward pass missed. Because
        // RangeIsFree with weights is not symmetric, it also tests segments in the other
        // direction.
        SmoothingPathReverse(field, path);
    }

    /// <summary>
    /// Mirrors the forward pass: anchors walk from Last toward First, and each anchor removes the
    /// preceding nodes while the segment from it to the node before them is free.
    /// </summary>
    public static void SmoothingPathReverse(PSField field, LinkedList<Vertex.Vector> path)
    {
        #region reverse

        var node = path.Last;
        while (node != null)
        {
            var prev = node.Previous == null ? null : node.Previous.Previous;
            while (prev != null)
            {
                if (field.RangeIsFree(node.Value, prev.Value, true))
                {
                    path.Remove(prev.Next);
                    prev = prev.Previous;
                }
                else
                {
                    break;
                }
            }
            node = prev != null ? prev.Next : null;
        }

        #endregion reverse
    }

    /// <summary>
    /// Builds a field over the rectangle and writes each obstacle, inflated by radius, into the
    /// static wall bits.
    /// </summary>
    public PSField CalculateField(float left, float right, float bottom, float top, float radius, float size, List<ObstaclePS> obstacles)
    {
        var field = new PSField(left, right, bottom, top, size, this);
        foreach (ObstaclePS obstacle in obstacles)
        {
            checkIntersection(obstacle, field, radius, false);
        }
        return field;
    }

    /// <summary>
    /// Builds a square field around the circle, walls off each cell whose center lies outside it,
    /// then adds the obstacles. The order matters because the circle pass overwrites every cell,
    /// while the obstacle pass skips cells that are already walled.
    /// </summary>
    public PSField CalculateField(Vector2 centerArea, float radiusArea, float radius, float size, List<ObstaclePS> obstacles)
    {
        var field = new PSField(centerArea.x - radiusArea, centerArea.x + radiusArea, centerArea.y - radiusArea, centerArea.y + radiusArea, size, this);

        checkIntersectionCircleAndField(centerArea, radiusArea, field);

        foreach (ObstaclePS obstacle in obstacles)
        {
            checkIntersection(obstacle, field, radius, false);
        }
        return field;
    }

    /// <summary>
    /// Tests one cell, given by its lower-left corner, against the obstacles without touching the
    /// field. A box test first rejects far obstacles. The cell counts as hit when its center is
    /// closer than the obstacle radius plus radius plus half a cell. Null or empty lists hit
    /// nothing.
    /// </summary>
    static bool isIntersected(List<ObstaclePS> obstacles, Vector2 leftBottomCorner, PSField field, float radius)
    {
        if (obstacles == null || obstacles.Count == 0)
        {
            return false;
        }

        var right = leftBottomCorner.x + field.size;
        var top = leftBottomCorner.y + field.size;
        var left = leftBottomCorner.x;
        var bottom = leftBottomCorner.y;
        var center = new Vector2(leftBottomCorner.x + field.size_half, leftBottomCorner.y + field.size_half);

        foreach (ObstaclePS obstacle in obstacles)
        {
            var r = obstacle.radius + radius;
            if (obstacle.position.x <= left - r || obstacle.position.x >= right + r || obstacle.position.y <= bottom - r || obstacle.position.y >= top + r)
            {
                continue;
            }
            var d = obstacle.position - center;
            var sqrMag = d.sqrMagnitude;
            if (sqrMag < (r + field.size_half) * (r + field.size_half))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves from start toward path[0] by speed times deltaTime. A waypoint that this step would
    /// reach (within error on squared distances) is removed, and the next one is aimed at, still
    /// from start. Example: start (0,0), path (0.1,0) then (5,0), speed 1, deltaTime 0.5: the first
    /// is dropped and (0.5,0) is returned. An emptied list returns start with result false.
    /// </summary>
    public static Vector2 ForceNextPos(float deltaTime, List<Vector2> path, Vector2 start, float speed, out bool result)
    {
        while (0 < path.Count)
        {
            var finish = path[0];
            var delta = (finish - start).normalized * speed * deltaTime;
            if (delta.sqrMagnitude + error < (finish - start).sqrMagnitude)
            {
                result = true;
                return start + delta;
            }
            path.RemoveAt(0);
        }
        result = false;
        return start;
    }

    /// <summary>
    /// Counts a cell as blocked when it is off the field, walled (including the attached dynamic
    /// grid, if any) or overlapped by a listed obstacle tested directly.
    /// </summary>
    public static bool IsWall(Vertex.Vector vector, PSField field, float radius, List<ObstaclePS> dynamicObstacles)
    {
        return field.IsWall(vector.x, vector.y) || isIntersected(dynamicObstacles, field.LeftBottomCorner(vector), field, radius);
    }

    /// <summary>
    /// Result codes follow NextPos: 1 means still moving, 0 arrived, -1 blocked. Dynamic marks are
    /// detached first, so NextPos sees only static walls. The step is then checked against the
    /// obstacles directly: the cell test uses radius minus half a cell, and the exact test blocks
    /// when the two circles touch or overlap. A blocked step returns start with -1.
    /// </summary>
    public static Vector2 NextPosWithCorrection(float deltaTime, LinkedList<Vertex.Vector> path, Vector2 start, Vector2 finish, float speed, out int result, PSField field, float radius, List<ObstaclePS> dynamicObstacles)
    {
        field.dynamicField = null;
        var nextPos = NextPos(deltaTime, path, start, finish, speed, out result, field, radius, dynamicObstacles);
        if (isIntersected(dynamicObstacles, field.LeftBottomCorner(field.VertexByPosition(nextPos)), field, radius - field.size_half) ||
            field.IsWall(field.VertexByPosition(nextPos)))
        {
            result = -1;
            return start;
        }
        if (result != -1 && dynamicObstacles != null)
        {
            foreach (var obstacle in dynamicObstacles)
            {
                var delta = obstacle.position - nextPos;
                if (delta.magnitude - radius - obstacle.radius <= 0)
                {
                    result = -1;
                    return start;
                }
            }
        }

        if (result == 0 && field.IsWall(field.VertexByPosition(nextPos)))
        {
            return start;
        }

        return nextPos;
    }

    /// <summary>
    /// Consumes the path from its end: Last is the waypoint already reached, Last.Previous is the
    /// next target, and the cell containing finish ends the walk. Each call moves at most speed
    /// times deltaTime and drops the waypoints it reaches. It recurses until it moves (1), snaps to
    /// finish (0) or fails (-1).
    /// </summary>
    public static Vector2 NextPos(float deltaTime, LinkedList<Vertex.Vector> path, Vector2 start, Vector2 finish, float speed, out int result, PSField field, float radius, List<ObstaclePS> dynamicObstacles)
    {
        var delta = finish - start;
        if (path.Count == 0)
        {
            // With no waypoints left, arrival counts only when start is already within error,
            // squared, of finish.
            if (delta.sqrMagnitude < error)
            {
                result = 0;
                return finish;
            }
            result = -1;
            return start;
        }

        var lastVertex = path.Last.Value;
        // On the final leg it heads straight for finish rather than for its cell center. When the
        // step would reach finish, the path is cleared and finish is returned.
        if (field.VertexByPosition(finish).Equals(lastVertex))
        {
            var newDelta = delta.normalized * speed * deltaTime;
            var pos = start + newDelta;
            if (newDelta.magnitude + error < delta.magnitude)
            {
                result = 1;
                // A step that lands in a wall cell is pushed further along its direction, five
                // percent of the step at a time, until it leaves the wall.
                while (IsWall(field.VertexByPosition(pos), field, radius, null))
                {
                    pos += 0.05f * newDelta;
                }
                return pos;
            }

            path.Clear();
            result = 0;
            return finish;
        }

        // Advances toward the center of each intermediate waypoint and removes it once reached. A
        // waypoint in a wall fails the move.
        while (1 < path.Count)
        {
            var vertex = path.Last.Previous.Value;
            if (field.VertexByPosition(finish).Equals(vertex))
            {
                break;
            }
            if (IsWall(vertex, field, radius, null))
            {
                result = -1;
                return start;
            }
            var pos = field.PositionByVertex(vertex.x, vertex.y);
            var newDelta = (pos - start).normalized * speed * deltaTime;
            if (newDelta.magnitude + error < (pos - start).magnitude)
            {
                result = 1;
                pos = start + newDelta;
                while (IsWall(field.VertexByPosition(pos), field, radius, null))
                {
                    pos += 0.05f * newDelta;
                }
                return pos;
            }
            path.RemoveLast();
        }

        // Reached when the next waypoint is finish's cell or only one node is left. Dropping Last
        // lets the recursion treat finish's cell as the final leg or reach the empty case.
        path.RemoveLast();
        return NextPos(deltaTime, path, start, finish, speed, out result, field, radius, dynamicObstacles);
    }

    /// <summary>
    /// Overwrites every cell's static wall bit, setting it to true where the cell center is not
    /// strictly inside the circle.
    /// </summary>
    public void checkIntersectionCircleAndField(Vector2 centerArea, float radiusArea, PSField field)
    {
        float radius_sqr = radiusArea * radiusArea;
        for (int x = 0; x < field.width; x++)
        {
            for (int y = 0; y < field.height; y++)
            {
                field.SetWall(!checkIntersectionCircleAndPoint(centerArea, radius_sqr, field.PositionByVertex(x, y)), x, y, false);
            }
        }
    }

    static bool checkIntersectionCircleAndPoint(Vector2 center, float radius_sqr, Vector2 position)
    {
        var d = position - center;
        float sqrMag = d.sqrMagnitude;
        return sqrMag < radius_sqr;
    }

    static bool checkIntersectionCircleAndSqr(Vector2 center, PSField field, Vector2 position, float radius)
    {
        var d = position - center;
        float sqrMag = d.sqrMagnitude;
        // The argument order does not matter because only the distance is used. A cell is hit as
        // soon as the circle comes within half a cell of its center.
        if (sqrMag < (radius + field.size_half) * (radius + field.size_half))
        {
            return true;
        }
        return false;
    }

    static void checkIntersection(ObstaclePS obstacle, PSField field, float radius, bool dynamic)
    {
        checkIntersection(obstacle, field, radius, dynamic, false);
    }

    /// <summary>
    /// Scans only the cells in the obstacle's bounding box, widened by one cell on the upper side
    /// and clamped to the field, and skips cells that are already walled. Without hard, overlap is
    /// written as a static or dynamic wall flag. With dynamic and hard, an overlapped cell gets 20
    /// plus 30 times the square of ((obsR + size) squared minus the squared distance). Example:
    /// obsR 1, size 0.5 and distance 1 give 1.25, so 20 + 30 × 1.5625, truncated to 66.
    /// </summary>
    static void checkIntersection(ObstaclePS obstacle, PSField field, float radius, bool dynamic, bool hard)
    {
        var obsR = obstacle.radius + radius;
        var obsR_sqr = (obsR + field.size) * (obsR + field.size);
        // Obstacles whose inflated box misses the field's rectangle are ignored.
        if (obstacle.position.x <= field.left - obsR || obstacle.position.x >= field.right + obsR ||
            obstacle.position.y <= field.bottom - obsR || obstacle.position.y >= field.top + obsR)
        {
            return;
        }

        var leftDown = field.VertexByPosition(obstacle.position.x - obsR, obstacle.position.y - obsR);
        var rightTop = field.VertexByPosition(obstacle.position.x + obsR + field.size, obstacle.position.y + obsR + field.size);

        int minX = Mathf.Max(leftDown.x, 0);
        int maxX = Mathf.Min(rightTop.x, field.width);
        int minY = Mathf.Max(leftDown.y, 0);
        int maxY = Mathf.Min(rightTop.y, field.height);

        for (int x = minX; x < maxX; x++)
        {
            for (int y = minY; y < maxY; y++)
            {
                if (field.IsWallNotSafe(x, y))
                {
                    continue;
                }

                var position = field.PositionByVertex(x, y);
                var isIntersected = checkIntersectionCircleAndSqr(position, field, obstacle.position, obsR);
                if (!hard)
                {
                    field.SetWall(isIntersected, x, y, dynamic);
                }
                if (dynamic && hard && isIntersected)
                {
                    var weight = obsR_sqr - (position - obstacle.position).sqrMagnitude;
                    if (weight > 0)
                    {
                        field.SetWeight(x, y, (int)(20 + 30 * weight * weight));
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when center lies on the side that vec1..vec4 point to for at least one of the four
    /// lines through pr1..pr4. When the vectors point outward, this means center is outside the
    /// region those lines bound.
    /// </summary>
    public bool checkIntersectionSqrAndPrism(Vector2 center,
        Vector2 pr1, Vector2 pr2, Vector2 pr3, Vector2 pr4,
        Vector2 vec1, Vector2 vec2, Vector2 vec3, Vector2 vec4)
    {
        bool a = Vector2.Dot(center - pr1, vec1) > 0 ||
            Vector2.Dot(center - pr2, vec2) > 0 ||
            Vector2.Dot(center - pr3, vec3) > 0 ||
            Vector2.Dot(center - pr4, vec4) > 0;
        return a;
    }

    /// <summary>
    /// Walls off each open cell whose center falls outside that region; existing walls are left as
    /// they are.
    /// </summary>
    public void checkBorders(PSField field,
        Vector2 pr1, Vector2 pr2, Vector2 pr3, Vector2 pr4,
        Vector2 vec1, Vector2 vec2, Vector2 vec3, Vector2 vec4)
    {
        for (int x = 0; x < field.width; x++)
        {
            for (int y = 0; y < field.height; y++)
            {
                if (!field.IsWallNotSafe(x, y))
                {
                    field.SetWall(checkIntersectionSqrAndPrism(field.PositionByVertex(x, y), pr1, pr2, pr3, pr4, vec1, vec2, vec3, vec4), x, y, false);
                }
            }
        }
    }
}
