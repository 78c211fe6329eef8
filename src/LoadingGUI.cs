using UnityEngine;

/// <summary>
/// Loading screen view; survives level loads and lays itself out from screen width.
/// </summary>
public class LoadingGUI : MonoBehaviour
{
    public UIProgressBar meter;

    public SpriteText tipText;
    public SpriteText blackTipText;
    public SimpleSprite splashImage;
    public SimpleSprite heroImage;

    public SlicedSprite background;
    public Transform splashAnchor;

	// Use this for initialization
	void Start ()
	{
		// Kept across the level load it covers; Loader destroys it explicitly.
		DontDestroyOnLoad(gameObject);
		
		// Centering image offset 
		float width = UIScreen.GetEZWidth ();
		float height = UIScreen.GetEZHeight ();
		
		// k is 0 at a width of 1706.7 and 1 at 2275.6; the Lerps below are unclamped, so other
		// widths extrapolate the offsets.
		float k = (width - 1706.7f) / 568.90015f;

		// resize background
		background.SetSize(height + 104 * 2, width + 104 * 2);
		
		// hero image absolute offset 
		heroImage.transform.localPosition = Vector3.Lerp(
				heroImage.transform.localPosition, 
				new Vector3(heroImage.transform.localPosition.x + 47, heroImage.transform.localPosition.y, heroImage.transform.localPosition.z), 
				k
		);
		
		// splash image absolute offset 
		splashAnchor.localPosition = Vector3.Lerp(
				splashAnchor.localPosition, 
				new Vector3(splashAnchor.localPosition.x - 210f, splashAnchor.localPosition.y, splashAnchor.localPosition.z), 
				k
		);

		// tip textes width should be less than screen 
		tipText.maxWidth = width - 200 * (1 + k);
		// Reads the current rotation, so RotateLoadingScreen must run before this object starts.
		tipText.Text = LoadingSplashRotator.currentTip.tipText;

		// copy the same text to black text for having cool borders around the text
		blackTipText.maxWidth = tipText.maxWidth;
		// Matching width and text keep the shadow copy aligned with the tip.
		blackTipText.Text = tipText.Text;

		// Set textures	
		SetTexture(splashImage, "Splashes/" + LoadingSplashRotator.currentSplash.textureName);
		SetTexture(heroImage, "Heroes/" + LoadingSplashRotator.currentTip.splashHero);
		
		meter.Value = 0;
	}
	
	void SetTexture(SimpleSprite sprite, string name) 
	{
		Texture2D tex = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + name);

        
        // A missing texture leaves the sprite unchanged instead of failing.
        if (tex != null) 
        {
            sprite.SetTexture (tex);
    		// Full UV rect so the loaded texture is shown whole.
    		sprite.SetUVs(new Rect(0, 0, 1, 1));
        }
	}
	
    public void SetLoadingProgress(float progress) 
    {
        if (meter.Value != progress) {
            meter.Value = progress;
        }
    }
} // LoadingGUI
