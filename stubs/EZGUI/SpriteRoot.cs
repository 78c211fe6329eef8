// Stand-in for the EZGUI UI package: the base of every sprite, a textured quad of a given size (kept, not drawn).
using UnityEngine;

/// <summary>
/// Keeps the sprite's size, anchor, offset, colour, UVs and texture, and rebuilds its mesh data
/// (vertices, UVs, triangles) from them through the overridable Calculate* steps.
/// </summary>
public class SpriteRoot : MonoBehaviour, IUseCamera
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT
	}

	public float width;
	public float height;
	public Vector2 pixelDimensions;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public Vector3 offset = Vector3.zero;
	public Color color = Color.white;
	public int drawLayer;
	public Camera renderCamera;

	protected Rect _uvs = new Rect(0, 0, 1, 1);
	protected Vector2 textureSize = Vector2.zero;
	protected int _numVertices;
	protected int _numTriangles;
	protected Vector3[] meshVertices = new Vector3[0];
	protected Vector2[] meshUVs = new Vector2[0];
	protected int[] meshTriangles = new int[0];

	protected virtual void Awake()
	{
		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
		UpdateMesh();
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
		UpdateMesh();
	}

	public void SetWidth(float w)
	{
		SetSize(w, height);
	}

	public virtual void SetUVs(Rect uv)
	{
		_uvs = uv;
		UpdateMesh();
	}

	public void SetTexture(Texture2D tex)
	{
		if (tex != null)
		{
			textureSize = new Vector2(tex.width, tex.height);
		}
		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null)
		{
			GetComponent<Renderer>().material.mainTexture = tex;
		}
		UpdateMesh();
	}

	public void SetOffset(Vector3 o)
	{
		offset = o;
		UpdateMesh();
	}

	/// <summary>
	/// Upper-left corner in local space, after anchor and offset.
	/// </summary>
	public Vector3 TopLeft
	{
		get { return new Vector3(AnchorOffset().x, AnchorOffset().y + height, 0) + offset; }
	}

	/// <summary>
	/// Lower-right corner in local space, after anchor and offset.
	/// </summary>
	public Vector3 BottomRight
	{
		get { return new Vector3(AnchorOffset().x + width, AnchorOffset().y, 0) + offset; }
	}

	/// <summary>
	/// Where the lower-left corner lies relative to the pivot for the anchor.
	/// </summary>
	protected Vector2 AnchorOffset()
	{
		float x = 0;
		float y = 0;
		switch (anchor)
		{
		case ANCHOR_METHOD.UPPER_CENTER:
		case ANCHOR_METHOD.MIDDLE_CENTER:
		case ANCHOR_METHOD.BOTTOM_CENTER:
			x = -width / 2;
			break;
		case ANCHOR_METHOD.UPPER_RIGHT:
		case ANCHOR_METHOD.MIDDLE_RIGHT:
		case ANCHOR_METHOD.BOTTOM_RIGHT:
			x = -width;
			break;
		}
		switch (anchor)
		{
		case ANCHOR_METHOD.UPPER_LEFT:
		case ANCHOR_METHOD.UPPER_CENTER:
		case ANCHOR_METHOD.UPPER_RIGHT:
			y = -height;
			break;
		case ANCHOR_METHOD.MIDDLE_LEFT:
		case ANCHOR_METHOD.MIDDLE_CENTER:
		case ANCHOR_METHOD.MIDDLE_RIGHT:
			y = -height / 2;
			break;
		}
		return new Vector2(x, y);
	}

	public void SetCamera()
	{
		SetCamera(renderCamera);
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
	}

	public Camera RenderCamera
	{
		get { return renderCamera; }
		set { SetCamera(value); }
	}

	/// <summary>
	/// Rebuilds the mesh data: counts from GetMeshParams, then vertices, UVs and triangles.
	/// </summary>
	protected void UpdateMesh()
	{
		GetMeshParams();
		if (meshVertices.Length != _numVertices)
		{
			meshVertices = new Vector3[_numVertices];
			meshUVs = new Vector2[_numVertices];
		}
		if (meshTriangles.Length != _numTriangles * 3)
		{
			meshTriangles = new int[_numTriangles * 3];
		}
		CalculateVertices(meshVertices);
		CalculateUVs(meshVertices, meshUVs);
		CalculateTriangles(meshTriangles);
	}

	/// <summary>
	/// A plain sprite is one quad: four vertices, two triangles.
	/// </summary>
	protected virtual void GetMeshParams()
	{
		_numVertices = 4;
		_numTriangles = 2;
	}

	/// <summary>
	/// Quad corners in the order upper-left, lower-left, lower-right, upper-right.
	/// </summary>
	protected virtual void CalculateVertices(Vector3[] vertices)
	{
		Vector3 tl = TopLeft;
		Vector3 br = BottomRight;
		vertices[0] = new Vector3(tl.x, tl.y, 0);
		vertices[1] = new Vector3(tl.x, br.y, 0);
		vertices[2] = new Vector3(br.x, br.y, 0);
		vertices[3] = new Vector3(br.x, tl.y, 0);
	}

	protected virtual void CalculateUVs(Vector3[] vertices, Vector2[] uvs)
	{
		uvs[0] = new Vector2(_uvs.x, _uvs.yMax);
		uvs[1] = new Vector2(_uvs.x, _uvs.y);
		uvs[2] = new Vector2(_uvs.xMax, _uvs.y);
		uvs[3] = new Vector2(_uvs.xMax, _uvs.yMax);
	}

	protected virtual void CalculateTriangles(int[] triangles)
	{
		triangles[0] = 0;
		triangles[1] = 3;
		triangles[2] = 1;
		triangles[3] = 3;
		triangles[4] = 2;
		triangles[5] = 1;
	}
}
