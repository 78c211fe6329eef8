using System.Collections;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// A group button of the fold-out group list: it shows the group's name, slides in from the
/// selected button to its own place, and fades out and destroys itself when the list folds.
/// </summary>
public class ComboStoreFrontGroupButton : StoreFrontGroupButton
{
	public float animationTime = 0.25f;

	public float height
	{
		get
		{
			return GetComponent<UIButton>().height;
		}
	}

	public override void Init(ShopConfigGroup shopConfigGroup, StoreFrontGroupContainer container)
	{
		base.Init(shopConfigGroup, container);
		SpriteText label = GetComponentInChildren<SpriteText>();
		if (label != null)
		{
			label.Text = Strings.GetString(shopConfigGroup.id);
		}
	}

	/// <summary>
	/// Slides from the container's origin, where the selected button sits, to the place the
	/// container gave the button.
	/// </summary>
	public void BringIn()
	{
		StartCoroutine(Slide(Vector3.zero, transform.localPosition));
	}

	public void FadeOut()
	{
		StopAllCoroutines();
		StartCoroutine(Fade());
	}

	private IEnumerator Slide(Vector3 from, Vector3 to)
	{
		for (float t = 0f; t < animationTime; t += Time.deltaTime)
		{
			transform.localPosition = Vector3.Lerp(from, to, t / animationTime);
			yield return null;
		}
		transform.localPosition = to;
	}

	private IEnumerator Fade()
	{
		SpriteRoot[] sprites = GetComponentsInChildren<SpriteRoot>();
		for (float t = 0f; t < animationTime; t += Time.deltaTime)
		{
			foreach (SpriteRoot sprite in sprites)
			{
				sprite.SetColor(new Color(1f, 1f, 1f, 1f - t / animationTime));
			}
			yield return null;
		}
		Destroy(gameObject);
	}
}
