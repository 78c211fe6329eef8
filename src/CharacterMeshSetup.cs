using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Visual setup of a character model: where its health bar sits, its silhouette outline and the
/// tint of its materials. The tint written to _TintColor is the sum of two constant highlight
/// channels and a blink, which starts at its colour and fades to nothing over its time (or,
/// with reverseBlink, grows from nothing to its colour). The outline goes to _Outline and
/// _OutlineColor. Materials are those of the model's own renderers, found at Awake, and of the
/// renderers passed to RefreshWithObjectFilter (the items the character holds).
/// </summary>
public class CharacterMeshSetup : MonoBehaviour
{
	public Vector3 healthBarOffset = Vector3.zero;
	public float healthBarScale = 1f;

	public bool reverseBlink;

	private float _silhouetteWidth;
	private Color _silhouetteColor = Color.black;
	private Color _highlight = new Color(0f, 0f, 0f, 0f);
	private Color _highlight2 = new Color(0f, 0f, 0f, 0f);
	private Color _blinkColor;
	private float _blinkTime;
	private float _blinkTimeLeft;

	private Renderer[] _ownRenderers = new Renderer[0];
	private List<Material> _materials = new List<Material>();

	public float SilhouetteWidth
	{
		get { return _silhouetteWidth; }
		set { _silhouetteWidth = value; Apply(); }
	}

	public Color SilhouetteColor
	{
		get { return _silhouetteColor; }
		set { _silhouetteColor = value; Apply(); }
	}

	private void Awake()
	{
		_ownRenderers = GetComponentsInChildren<Renderer>();
		RefreshWithObjectFilter(new List<Renderer>(), true);
	}

	public void StartBlinkingWithColor(Color color, float time)
	{
		_blinkColor = color;
		_blinkTime = time;
		_blinkTimeLeft = time;
		Apply();
	}

	public void SetConstantHighlight(Color color)
	{
		_highlight = color;
		Apply();
	}

	public void SetConstantHighlight2(Color color)
	{
		_highlight2 = color;
		Apply();
	}

	/// <summary>
	/// The materials taken from now on are those of the given renderers, and with includeOwn
	/// also those of the model's own renderers; the current state is applied to them at once.
	/// </summary>
	public void RefreshWithObjectFilter(List<Renderer> renderers, bool includeOwn)
	{
		_materials.Clear();
		if (includeOwn)
		{
			AddMaterials(_ownRenderers);
		}
		AddMaterials(renderers);
		Apply();
	}

	private void AddMaterials(IEnumerable<Renderer> renderers)
	{
		foreach (Renderer r in renderers)
		{
			if (r != null)
			{
				_materials.AddRange(r.materials);
			}
		}
	}

	private void Update()
	{
		if (_blinkTimeLeft > 0f)
		{
			_blinkTimeLeft -= Time.deltaTime;
			Apply();
		}
	}

	private Color BlinkColor()
	{
		if (_blinkTimeLeft <= 0f || _blinkTime <= 0f)
		{
			return new Color(0f, 0f, 0f, 0f);
		}
		float k = _blinkTimeLeft / _blinkTime;
		if (reverseBlink)
		{
			k = 1f - k;
		}
		return _blinkColor * k;
	}

	private void Apply()
	{
		Color tint = _highlight + _highlight2 + BlinkColor();
		foreach (Material m in _materials)
		{
			m.SetColor("_TintColor", tint);
			m.SetFloat("_Outline", _silhouetteWidth);
			m.SetColor("_OutlineColor", _silhouetteColor);
		}
	}
}
