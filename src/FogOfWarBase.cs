using UnityEngine;

/// <summary>
/// Fog of war of the world map: a grid over the XZ plane, each cell holding how far it is revealed
/// (0 fogged, 255 clear). Reveals only ever clear more; the grid is saved as bytes.
/// </summary>
public class FogOfWarBase : MonoBehaviour
{
    /// <summary>
    /// World X and Z of the grid's first corner.
    /// </summary>
    public Vector2 worldOrigin = Vector2.zero;

    /// <summary>
    /// World size covered by the grid along X and Z.
    /// </summary>
    public Vector2 worldSize = new Vector2(1024f, 1024f);

    /// <summary>
    /// Cells along each side.
    /// </summary>
    public int resolution = 128;

    /// <summary>
    /// World radii of the preset masks that PostMaskCircleBounded takes by index.
    /// </summary>
    public float[] maskRadii = new float[] { 10f, 20f };

    private byte[] _cells;

    private byte[] cells
    {
        get
        {
            if (_cells == null || _cells.Length != resolution * resolution)
            {
                _cells = new byte[resolution * resolution];
            }
            return _cells;
        }
    }

    /// <summary>
    /// Reveals a circle of the given world radius, clipped to the grid; cells inside fade out at
    /// the rim, so a growing circle reveals smoothly.
    /// </summary>
    public void PostCircleBounded(Vector3 center, float radius)
    {
        if (radius <= 0f)
            return;

        float cellX = worldSize.x / resolution;
        float cellZ = worldSize.y / resolution;
        byte[] grid = cells;

        int minX = Mathf.Max(0, Mathf.FloorToInt((center.x - radius - worldOrigin.x) / cellX));
        int maxX = Mathf.Min(resolution - 1, Mathf.CeilToInt((center.x + radius - worldOrigin.x) / cellX));
        int minZ = Mathf.Max(0, Mathf.FloorToInt((center.z - radius - worldOrigin.y) / cellZ));
        int maxZ = Mathf.Min(resolution - 1, Mathf.CeilToInt((center.z + radius - worldOrigin.y) / cellZ));

        for (int z = minZ; z <= maxZ; z++)
        {
            for (int x = minX; x <= maxX; x++)
            {
                float wx = worldOrigin.x + (x + 0.5f) * cellX;
                float wz = worldOrigin.y + (z + 0.5f) * cellZ;
                float dx = wx - center.x;
                float dz = wz - center.z;
                float distance = Mathf.Sqrt(dx * dx + dz * dz);
                if (distance > radius)
                    continue;

                // Full clearing inside 80% of the radius, fading to nothing at the rim.
                float clear = Mathf.Clamp01((radius - distance) / (radius * 0.2f));
                byte value = (byte)Mathf.RoundToInt(255f * clear);
                int index = z * resolution + x;
                if (value > grid[index])
                {
                    grid[index] = value;
                }
            }
        }
    }

    /// <summary>
    /// Reveals the preset mask with the given index (0 the smaller one) around the point.
    /// </summary>
    public void PostMaskCircleBounded(Vector3 center, int maskIndex)
    {
        int index = Mathf.Clamp(maskIndex, 0, maskRadii.Length - 1);
        PostCircleBounded(center, maskRadii[index]);
    }

    /// <summary>
    /// The grid as bytes: the resolution in four bytes, then one byte a cell, row by row.
    /// </summary>
    public byte[] Serialize()
    {
        byte[] grid = cells;
        byte[] data = new byte[4 + grid.Length];
        System.BitConverter.GetBytes(resolution).CopyTo(data, 0);
        grid.CopyTo(data, 4);
        return data;
    }

    /// <summary>
    /// Restores a grid saved by Serialize; data of another resolution is ignored.
    /// </summary>
    public void Deserialize(byte[] data)
    {
        if (data == null || data.Length < 4)
            return;
        int savedResolution = System.BitConverter.ToInt32(data, 0);
        if (savedResolution != resolution || data.Length != 4 + resolution * resolution)
            return;
        System.Array.Copy(data, 4, cells, 0, resolution * resolution);
    }
}
