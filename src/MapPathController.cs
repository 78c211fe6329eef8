using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws dots along a polyline plus one target quad at its end, all in one mesh, and hides dots as
/// the hero advances.
/// </summary>
public class MapPathController: CachedMonoBehaviour
{
	// List of path corners
	private List<Vector3> _corners = new List<Vector3>();
	// lengths of the segments between corners
	private float[] _lengths;
	/// <summary>
	/// Sum of _lengths; LerpPath coordinates are fractions of it.
	/// </summary>
	private float _overallLength;
	
	// dots radius
	public float dotRadius = 2.0f;
	// dots distance
	public float dotStride = 5.0f;
	// hero radius
	public float heroRadius = 8.0f;
	// target radius
	public float targetRadius = 8.0f;
	// total dotted path distance
	private float _dottedPathLength;
	// number of resulting dots
	private int _dotsNumber;
	// alpha, required to move hero along path
	private float _dotAlpha;
	// number of dots left
	private int _dotsLeft;
	
	public Mesh targetMeshReference;
	public Mesh dotMeshReference;
	public Material material;
	private Mesh _dotMesh;
	
	private Vector2[] _originalDotUVs;
	private Vector2[] _originalTargetUVs;
	
	private void Awake()
	{
		MeshRenderer renderer = this.gameObject.AddComponent<MeshRenderer>();
		renderer.material = material;
		MeshFilter filter = this.gameObject.AddComponent<MeshFilter>();
		filter.mesh = new Mesh();
		_dotMesh = filter.mesh;
		
		// Mesh.uv returns a copy, so later edits to the reference meshes are not picked up. Each
		// reference needs at least 4 UVs, or its quads get none.
		_originalDotUVs = dotMeshReference.uv;
		_originalTargetUVs = targetMeshReference.uv;
	}
	
	protected override void OnActivate()
	{
		_dotMesh.Clear();
	}
	
	protected override void OnDeactivate()
	{
		// Corners are cleared only here, so a path set while active is added to the previous
		// corners.
		_lengths = null;
		_corners.Clear();
	}
	
	private void AddQuad(Vector3[] vertices, int startIndex, Vector3 position, float size)
	{
		// A quad spans ±size in X and Z around position, with Y unchanged. For example, size 2
		// gives a 4 by 4 quad.
		if(vertices.Length < startIndex + 4)
			return;
		
		vertices[startIndex] = new Vector3(position.x - size, position.y, position.z - size);
		vertices[startIndex+1] = new Vector3(position.x - size, position.y, position.z + size);
		vertices[startIndex+2] = new Vector3(position.x + size, position.y, position.z - size);
		vertices[startIndex+3] = new Vector3(position.x + size, position.y, position.z + size);
	}
	
	// Adding uvs to quad
	private void AddUVQuad(Vector2[] uvs, int startIndex, Vector2[] originalUVs)
	{
		if(originalUVs.Length < 4 || uvs.Length < startIndex + 4)
			return;
			
		// Need to rotate UVs, as the SpriteTextures rotated
		uvs[startIndex] = originalUVs[3];
		uvs[startIndex+1] = originalUVs[1];
		uvs[startIndex+2] = originalUVs[2];
		uvs[startIndex+3] = originalUVs[0];
	}
	
	/// <summary>
	/// Two triangles, (v0,v1,v2) and (v2,v1,v3), share the v1 to v2 diagonal; keep this winding so
	/// the quad faces the same way.
	/// </summary>
	private void AddTriangles(int[] triangles, int startIndex, int startVertex)
	{
		if(triangles.Length < startIndex + 6)
			return;
		
		triangles[startIndex] = startVertex;
		triangles[startIndex+1] = startVertex + 1;
		triangles[startIndex+2] = startVertex + 2;
	
		triangles[startIndex+3] = startVertex + 2;
		triangles[startIndex+4] = startVertex + 1;
		triangles[startIndex+5] = startVertex + 3;
		
	}
	
	private void AddDot(Vector3[] vertices, Vector2[] uvs, int[] triangles, int dotIndex, Vector3 position, Vector2[] copyUVs, float size)
	{
		// Dot n owns vertices 4n to 4n+3 and triangle indices 6n to 6n+5.
		int startVertexIndex = dotIndex * 4;
		int startTriangle = dotIndex * 6;
		
		AddQuad(vertices, startVertexIndex, position, size);
		AddUVQuad(uvs, startVertexIndex, copyUVs);
		AddTriangles(triangles, startTriangle, startVertexIndex);
	}
	
	// Calculates lengths of path segments between corners and builds the dotted path mesh
	private void BuildPath()
	{
		// Needs at least one corner. With exactly one, _lengths is empty and _overallLength stays
		// 0.
		_lengths = new float[_corners.Count - 1];
		_overallLength = 0;
		for(int i = 0; i < _corners.Count - 1; i++)
		{
			_overallLength += _lengths[i] = (_corners[i+1] - _corners[i]).magnitude;
		}
		
		// the locations of dots is in [headRadius, overallLength - targetRadius]
		// Correct the total distance with the hero & target
		_dottedPathLength = _overallLength - heroRadius - targetRadius;
		
		// When the path is too short for both radii, the mesh, _dotsNumber and _dotAlpha keep
		// their previous values.
		if(_dottedPathLength < 0)
			return;
		
		// The algorithm is following:
		// 1) we split our path into equal segments of the dotStride length
		// 2) calculate and save the remaining length as testDotStride
		// 3) the testDotStride should be spread from the point x = heroRadius
		// 4) calculate the "dotStride" as sum of dotStride + testDotStride
		// 5) each next dot is put in place with X' = X + dotStride, starting from heroRadius + dotStride * 0.5f
		
		_dotsNumber = Mathf.FloorToInt(_dottedPathLength / dotStride);
		_dotsLeft = _dotsNumber;
		// Example: overall length 100 and both radii 8 give a dotted length of 84. With stride 5
		// that is 16 dots and a leftover of 4. Spreading adds 0.25 to each gap, so the stride
		// becomes 5.25.
		float testDotStride = _dottedPathLength - _dotsNumber * dotStride;
		// When no dot fits, this is not finite, but the loop below then draws nothing and only the
		// target quad is built.
		float spreadDotStride = testDotStride / _dotsNumber;
		float modifiedDotStride = dotStride + spreadDotStride;
		
		// Uses the unspread stride as a fraction of the whole path, for example 5/100 = 0.05.
		_dotAlpha = dotStride / _overallLength;
		
		// In the example, the first dot is at 8 + 2.625 = 10.625 and the last at 89.375. Half a
		// gap later is 92, which is 100 minus the target radius.
		float startPos = heroRadius + modifiedDotStride * 0.5f;
		
		// dots + one target
		Vector3[] vertices = new Vector3[(_dotsNumber+1) * 4];
		Vector2[] uvs = new Vector2[(_dotsNumber+1) * 4];
		int[] triangles = new int[(_dotsNumber+1) * 6];
		
		// going through the path
		for(int i = 0; i < _dotsNumber; i++)
		{
			Vector3 pos = LerpPath((startPos + i * modifiedDotStride) / _overallLength);
			AddDot(vertices, uvs, triangles, i, pos, _originalDotUVs, dotRadius);
		}
		// adding last dot as target position
		AddDot(vertices, uvs, triangles, _dotsNumber, LerpPath(1.0f), _originalTargetUVs, targetRadius);
		
		// Vertices must be assigned before triangles, because Unity rejects triangle indices
		// beyond the current vertex count.
		_dotMesh.vertices = vertices;
		_dotMesh.uv = uvs;
		_dotMesh.triangles = triangles;
	}
	
	// Adds corners to the path and rebuilds it
	public void SetPath(Vector3[] corners)
	{
		_corners.AddArray(corners);
		BuildPath();	
	}
	
	/// <summary>
	/// pathPosition is a 0..1 fraction of the path. Dots below floor(pathPosition / _dotAlpha) are
	/// hidden; for example, 0.32 / 0.05 hides 6 dots.
	/// </summary>
	public Vector3 UpdateHeroPositionOnPath(float pathPosition)
	{
		// we have to update mesh of the dotPath to let it render smoothly
		// check how many dots were dislocated
		int dotsMoved = Mathf.FloorToInt(pathPosition / _dotAlpha);
		// Acts only when more dots have been passed than are already hidden; dots are never
		// restored when the position moves back.
		if(dotsMoved <= _dotsNumber && _dotsNumber - dotsMoved < _dotsLeft)
		{
			// there are some dots to remove, redraw mesh required
			int[] triangles = _dotMesh.triangles;
			
			for(int i = _dotsNumber - _dotsLeft; i < dotsMoved; i++)
			{
				// 6 indices should be removed for each dot
				for(int j = 0; j < 6; j++)
				{
					int triangleIndex = i * 6 + j;
					if(triangleIndex >= triangles.Length)
						continue;
						
					// Zeroing all six indices leaves degenerate triangles that draw nothing, so
					// the vertex layout stays unchanged.
					triangles[triangleIndex] = 0;
				}
			}
			
			// Mesh.triangles returns a copy, so the edited array must be assigned back.
			_dotMesh.triangles = triangles;
			_dotsLeft = _dotsNumber - dotsMoved;
		}
		
		return LerpPath(pathPosition);
	}
	
	// Linearly interpolates position on path by given position in [0, 1]
	public Vector3 LerpPath(float lineCoord)
	{
		lineCoord = Mathf.Clamp01(lineCoord);
		float pathStart = 0;
	
		// Returns the origin until a path with at least two corners has been built.
		if(_lengths == null || _lengths.Length == 0)
			return Vector3.zero;
		
		for(int i = 0; i < _lengths.Length; i++)
		{
			// Example: segments of 30 and 70 give fractions 0.3 and 0.7. A coordinate of 0.5 lands
			// in the second segment at (0.5-0.3)/0.7 ≈ 0.286.
			float segmentLength = _lengths[i]/ _overallLength;
			// The >= puts a boundary coordinate into the earlier segment, at its end.
			if(pathStart + segmentLength >= lineCoord)
			{
				float localEpsilon = (lineCoord - pathStart) / segmentLength;
				return Vector3.Lerp(_corners[i], _corners[i+1], localEpsilon);			
			}
			
			pathStart += segmentLength;
		}
		
		// Its a stub. We cant get into this
		return _corners[_corners.Count - 1];
	}
}
