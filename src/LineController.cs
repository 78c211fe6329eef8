using UnityEngine;

/// <summary>
/// The line a finger drags in combat from the chosen hero to the point or actor it aims at. The
/// LineRenderer below it draws the line; the optional beginPoint and endPoint markers sit at its
/// ends, scaled to the selection size of what is there. The colour follows the alignment of the
/// target, as the actors' outlines do.
/// </summary>
public class LineController : MonoBehaviour
{
	public Transform beginPoint;
	public Transform endPoint;

	public Color friendColor = new Color(0.44f, 1.0f, 0.44f);
	public Color enemyColor = new Color(1.0f, 0.44f, 0.44f);
	public Color neutralColor = new Color(0.365f, 0.855f, 1.0f);
	public Color noneColor = Color.white;

	private LineRenderer _line;

	private void Awake()
	{
		_line = GetComponentInChildren<LineRenderer>();
		if (_line != null)
		{
			_line.SetVertexCount(2);
		}
	}

	public void ShowLine(Vector3 begin, Vector3 end)
	{
		if (_line != null)
		{
			_line.SetPosition(0, begin);
			_line.SetPosition(1, end);
		}
		if (beginPoint != null)
		{
			beginPoint.position = begin;
		}
		if (endPoint != null)
		{
			endPoint.position = end;
		}
		SetRenderersEnabled(true);
	}

	public void HideLine()
	{
		SetRenderersEnabled(false);
	}

	public void SetEndpointsScale(float beginScale, float endScale)
	{
		if (beginPoint != null)
		{
			beginPoint.localScale = Vector3.one * beginScale;
		}
		if (endPoint != null)
		{
			endPoint.localScale = Vector3.one * endScale;
		}
	}

	public void SetAlignment(ActorAlignment alignment)
	{
		Color color;
		switch (alignment)
		{
			case ActorAlignment.FRIEND:
				color = friendColor;
				break;
			case ActorAlignment.ENEMY:
				color = enemyColor;
				break;
			case ActorAlignment.NEUTRAL:
				color = neutralColor;
				break;
			default:
				color = noneColor;
				break;
		}
		if (_line != null)
		{
			_line.SetColors(color, color);
		}
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (r != _line && r.material.HasProperty("_TintColor"))
			{
				r.material.SetColor("_TintColor", color);
			}
		}
	}

	private void SetRenderersEnabled(bool value)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = value;
		}
	}
}
