/*
 * Drives a purchase button that shows a price, a success percentage and a currency icon, and
 * switches between an enabled and a disabled look. Awake caches the UIButton on the same object,
 * and Enable relies on that cached button, so Enable must not be called before Awake has run.
 */
using Zenmetor.Localization;
using UnityEngine;

[RequireComponent(typeof(DialogButton))]
public class CurrencyDialogButton : MonoBehaviour
{
	public UIButton blocker;
	public PackedSprite currencySprite;
	public SpriteText buttonText;
	public SpriteText priceText;
	[HideInInspector] public UIButton thisButon;
	
	/// <summary>
	/// These tints are written to each material's _TintColor: enabled writes zero on every channel,
	/// disabled writes -0.2 on the three colour channels.
	/// </summary>
	static Color disabledColour = new Color(-0.2f, -0.2f, -0.2f, 0f);
	static Color enabledColour = new Color(0f, 0f, 0f, 0f);
	static Color enableTextColour = new Color(1f, 1f, 1f, 1f);
	static Color disableTextColour = new Color(0.6f, 0.6f, 0.6f, 1f);

	void Awake()
	{
		thisButon = GetComponent<UIButton>();
	}

	public void SetPrice ( int price )
	{
		priceText.Text = price.ToString ();
	}

	public void SetProbability ( int percents )
	{
		buttonText.Text = percents.ToString () + Strings.GetString ( "% Success" );
	}

	public void Enable ( bool enable )
	{
		if ( enable )
		{
			thisButon.renderer.material.SetColor("_TintColor", enabledColour);
			currencySprite.renderer.material.SetColor("_TintColor", enabledColour);
			buttonText.Color = enableTextColour;
			priceText.Color = enableTextColour;
			// When enabled the blocker sits at local z 1, and when disabled at z -1, so the two
			// states put it on opposite sides of the button's plane.
			blocker.transform.localPosition = new Vector3(0f, 0f, 1f);
		}
		else
		{
			thisButon.renderer.material.SetColor("_TintColor", disabledColour);
			currencySprite.renderer.material.SetColor("_TintColor", disabledColour);
			buttonText.Color = disableTextColour;
			priceText.Color = disableTextColour;
			blocker.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
	}
}
