/*
 * Holds a rectangular grid of square cells over a world area and answers wall, weight and
 * coordinate queries for the path searcher and PSContext. Static walls live in one bit array per
 * column. Dynamic walls are read from an int grid lent by the context and count only where a cell
 * holds the current dynamicFieldId. Optional per-cell weights act as costs. Cell (x, y) covers the
 * square whose lower-left corner is (left + x·size, bottom + y·size).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PSField
{
    private System.Collections.BitArray[] field;
    public int[][] dynamicField;
    public SortedList<Vertex.Vector, int> weights;
    public int dynamicFieldId = 1;

    public PSField(float left, float right, float bottom, float top, float size, PSContext context)
    {
        this.context = context;
        InitSizes(left, right, bottom, top, size);
        InitEmptyField();
    }

    /// <summary>
    /// Builds a sub-field from cell indices of other, whose bounds are converted back to world
    /// units with other's cell size.
    /// </summary>
    public PSField(PSField other, int left_, int right_, int bottom_, int top_)
    {
        context = other.context;
        InitSizes(other.left + left_ * other.size, other.left + right_ * other.size, other.bottom + bottom_ * other.size, other.bottom + top_ * other.size, other.size);
        InitFilledField(other, left_, right_, bottom_, top_);
    }

    public float left
    {
        get;
        private set;
    }
    public float right
    {
        get;
        private set;
    }
    public float bottom
    {
        get;
        private set;
    }
    public float top
    {
        get;
        private set;
    }
    public float size
    {
        get;
        private set;
    }
    public float size_half
    {
        get;
        private set;
    }

    public float size_sqrt2
    {
        get;
        private set;
    }
    public int width
    {
        get;
        private set;
    }
    public int height
    {
        get;
        private set;
    }

    public PSContext context
    {
        get;
        private set;
    }

    private void InitSizes(float left, float right, float bottom, float top, float size)
    {
        this.left = left;
        this.right = right;
        this.bottom = bottom;
        this.top = top;
        this.size = size;
        this.size_half = size / 2;
        // Approximates the length of a cell's diagonal, size times the square root of two.
        this.size_sqrt2 = size * 1.42f;
    }

    private void InitEmptyField()
    {
        // Partial cells at the right and top are dropped: a span of 10.7 with size 1 gives 10
        // columns.
        width = Mathf.FloorToInt((right - left) / size);
        height = Mathf.FloorToInt((top - bottom) / size);
        this.field = context.GetEmptyBitField(width, height);
    }

    private void InitFilledField(PSField other, int left_, int right_, int bottom_, int top_)
    {
        width = right_ - left_;
        height = top_ - bottom_;
        // Detaching other's dynamic marks before copying means only its static walls are taken.
        other.dynamicField = null;
        this.field = context.GetFilledBitField(other, left_, right_, bottom_, top_);
    }

    public Vertex.Vector VertexByPosition(Vector2 position)
    {
        return VertexByPosition(position.x, position.y);
    }

    public Vertex.Vector VertexByPosition(float x, float y)
    {
        // Flooring maps positions left of or below the field to negative indices, which IsWall
        // treats as walls.
        return new Vertex.Vector(Mathf.FloorToInt((x - left) / size), Mathf.FloorToInt((y - bottom) / size));
    }

    public bool IsWall(int x, int y)
    {
        return x < 0 || y < 0 || x > width - 1 || y > height - 1 || IsWallNotSafe(x, y);
    }

    public bool IsWall(Vertex.Vector vector)
    {
        return IsWall(vector.x, vector.y);
    }

    /// <summary>
    /// Does no bounds check, so callers must pass indices inside the field.
    /// </summary>
    public bool IsWallNotSafe(int x, int y)
    {
        return field[x][y] || (dynamicField != null && dynamicField[x][y] == dynamicFieldId);
    }

    public void SetWall(bool isWall, int x, int y, bool dynamic)
    {
        // Out-of-range writes are ignored, and a dynamic write does nothing when no grid is
        // attached.
        if (x >= 0 && y >= 0 && x < width && y < height)
        {
            if (!dynamic)
            {
                field[x][y] = isWall;
            }
            if (dynamicField != null && dynamic)
            {
                dynamicField[x][y] = isWall ? dynamicFieldId : 0;
            }
        }
    }

    public void SetWeight(int x, int y, int weight)
    {
        SetWeight(new Vertex.Vector(x, y), weight);
    }

    public void SetWeight(Vertex.Vector vector, int weight)
    {
        // The first weight set for a cell is kept, and later ones are ignored.
        if (weights != null && !weights.ContainsKey(vector))
        {
            weights.Add(vector, weight);
        }
    }

    public int GetWeight(int x, int y)
    {
        return GetWeight(new Vertex.Vector(x, y));
    }

    public int GetWeight(Vertex.Vector vector)
    {
        int weight;
        // Cells without a weight, and fields without a weights list, cost 0.
        if (weights != null && weights.TryGetValue(vector, out weight))
        {
            return weight;
        }
        return 0;
    }

    public Vector2 PositionByVertex(Vertex.Vector vector)
    {
        return PositionByVertex(vector.x, vector.y);
    }

    public Vector2 PositionByVertex(int x, int y)
    {
        return new Vector2(left + x * size + size_half, bottom + y * size + size_half);
    }

    public Vector2 LeftBottomCorner(Vertex.Vector vector)
    {
        return LeftBottomCorner(vector.x, vector.y);
    }

    public Vector2 LeftBottomCorner(int x, int y)
    {
        return new Vector2(left + x * size, bottom + y * size);
    }

    public bool RangeIsFree(Vertex.Vector vector1, Vertex.Vector vector2)
    {
        return RangeIsFree(vector1, vector2, false);
    }

    /// <summary>
    /// Samples the segment between the two cell centers every quarter cell, from just short of
    /// vector2 back toward vector1, and fails on any wall sample. With checkWeight, a sample's
    /// weight may not exceed the previous one, and the first is compared against vector1's weight.
    /// Example: adjacent cells with size 1 are sampled at 0.75, 0.5 and 0.25.
    /// </summary>
    public bool RangeIsFree(Vertex.Vector vector1, Vertex.Vector vector2, bool checkWeight)
    {
        var pos1 = PositionByVertex(vector1);
        var pos2 = PositionByVertex(vector2);
        var vector = pos2 - pos1;
        var norm = vector.normalized;
        var normDelta = vector.magnitude - size_half / 2;

        var weight1 = GetWeight(vector1);
        while (normDelta > 0)
        {
            var v = VertexByPosition(pos1 + normDelta * norm);
            if (IsWall(v))
            {
                return false;
            }
            if (checkWeight && weight1 < GetWeight(v))
            {
                return false;
            }
            weight1 = GetWeight(v);
            normDelta -= size_half / 2;
        }
        return true;
    }
}
