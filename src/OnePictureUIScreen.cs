/*
 * Shows one picture loaded from Resources under "UI/Screens/" by the name given to the
 * constructor, at the texture's own pixel size. The back button in the prefab switches the context
 * to the "Heroes" screen, and the back-press and hero-change overrides do nothing.
 */
using UnityEngine;

public class OnePictureUIScreen : UIScreen
{
    private string _textureName = string.Empty;

    public OnePictureUIScreen(UIContext manager, string textureName) : base(manager)
    {
        _textureName = textureName;
    }

    public override void Init(Transform uiCamera)
    {
        base.Init(uiCamera);

        GameObject backButton = UnityUtils.FindChild(_screenPrefab, "BackButton");
        backButton.GetComponent<ButtonProcessor>().OnButtonPressed += BackButtonTaped;

		// Takes the first SimpleSprite found under the prefab as the picture.
		SimpleSprite sprite = _screenPrefab.GetComponentInChildren<SimpleSprite>();

        Texture texture = Resources.Load("UI/Screens/" + _textureName) as Texture;

        // Sizing the sprite to the texture shows it at its native pixel dimensions.
        sprite.pixelDimensions.x = texture.width;
        sprite.pixelDimensions.y = texture.height;

        sprite.GetComponent<MeshRenderer>().renderer.material.mainTexture = texture;
    }
    
    protected override string PrefabName()
    {
        return "OnePictureScreen";
    }

    public override string Name()
    {
        return "Any";
    }

    protected override string GetLocalizationName()
    {
        return string.Empty;
    }

    protected void BackButtonTaped()
    {
        _context.SwitchScreenTo("Heroes");
    }

    /// <summary>
    /// Empty, so only the on-screen back button leaves this screen.
    /// </summary>
    public override void OnBackButtonPressed(){}

    protected override void SetCurrentHero(Hero hero){}
}
