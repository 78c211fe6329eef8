/*
 * Runs the strip of navigation buttons along the bottom of the UI: a hero picker on the left and
 * one tab button per screen name supplied by the current UIContext on the right. Init stores the
 * context and shop config, initialises the hero picker and then calls PlaceButtons, which rebuilds
 * every tab from a prefab and positions both groups against the screen borders. Tab buttons are
 * kept by screen name, so callers can fetch one or set its counter. Presses on any tab are
 * forwarded through ScreenButtonPressed with the screen name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

public class SharedBackground : MonoBehaviour {

	public Transform		bottomLeft;
	public ChooseHeroButton heroesButton;
	public UISpritesAlligner tabButtonsAlligner;

	// Tab buttons of the current context
	private ShopConfig 						_shopConfig;
	/// <summary>
	/// Keyed by screen name; PlaceButtons rebuilds it completely, so references returned by
	/// GetToScreenButton go stale after a rebuild.
	/// </summary>
	private Dictionary<string, ToScreenButton> tabButtons 		   = new Dictionary<string, ToScreenButton>();
	private Dictionary<int, GameObject> 	   _heroesButtons	   = new Dictionary<int, GameObject>();
	private UIContext	_context;

	public event Action<string> ScreenButtonPressed;
    
	public ToScreenButton GetToScreenButton(string screenName)
	{
		if (tabButtons.ContainsKey(screenName))
		{
			return tabButtons[screenName];
		}
		return null;
	}
	
	/// <summary>
	/// Returns false when no tab exists for that name, for example before Init has placed the
	/// buttons.
	/// </summary>
	public bool SetScreenButtonValue(string screenName, int value)
	{
		if (tabButtons.ContainsKey(screenName))
		{
			tabButtons[screenName].SetCounter(value);
			return true;
		}
		
		return false;
	}

	public void HideButton() {
		UnityUtils.SetVisible(heroesButton.gameObject, false);
	}

	public void ShowButton() {
		UnityUtils.SetVisible(heroesButton.gameObject, true);		
	}
	
	/// <summary>
	/// Context and config must be stored before PlaceButtons runs, because it reads the screen
	/// names from _context.
	/// </summary>
	public void Init(UIContext context, ShopConfig shopConfig)
	{
		_context = context;
		_shopConfig = shopConfig;
		
		heroesButton.Init(context.app, _shopConfig);
		PlaceButtons();
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so heroesButton can still be shut down
	/// afterwards; clearing the event drops every subscriber.
	/// </summary>
	public void Shutdown()
	{
		Destroy(gameObject);
		heroesButton.Shutdown();
		heroesButton = null;
		ScreenButtonPressed = null;
	}

	public void PlaceButtons()
	{
		// clear buttons
		foreach (KeyValuePair< string, ToScreenButton > pair in tabButtons)
		{
			Destroy(pair.Value.gameObject);
		}
		// Emptied after destroying so that the loop below starts from no tabs and a screen name
		// never maps to a destroyed button.
		tabButtons.Clear();

		UnityUtils.SetVisible(heroesButton.gameObject, true);
		heroesButton.RefreshHeroesList();
		// The hero picker's width is used both as the starting width and to centre it against the
		// left border.
		float widthArea = heroesButton.GetComponent<UIButton>().width;
        float totalWidth = widthArea;
		foreach (string screenName in _context.GetToScreenButtonsNames())
		{
			var prefab = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ToScreenButton");
			tabButtonsAlligner.AddSprite(prefab.GetComponent<SpriteRoot>());
			
			ToScreenButton newButton = prefab.GetComponent<ToScreenButton>();
			newButton.OnNamedButtonPressed += new Action<string>(OnScreenButtonPressed);
			newButton.data = screenName;
			newButton.label.Text = Strings.GetString(newButton.data);
			tabButtons[screenName] = newButton;
            totalWidth += newButton.size.x;
		}
        
        var rightWidth = UIScreen.GetEZWidth() - UIScreen.uiColumnWidth * 2.0f;
        
        // Centres the picker half its width inside the left border, plus a further 15 units of
        // margin, and lifts it by half its height.
        float marginRight = (UIScreen.GetLeftBorder().x + widthArea/2.0f) + 15;
        heroesButton.transform.localPosition = new Vector3(marginRight,heroesButton.GetComponent<UIButton>().height/2.0f, heroesButton.transform.localPosition.z);

        // Pulls the aligner left by half its total length so the row of tabs ends at the right
        // border.
        float positionRight = (UIScreen.GetRightBorder().x - tabButtonsAlligner.GetLength()/ 2.0f);
        tabButtonsAlligner.transform.localPosition = new Vector3(positionRight, tabButtonsAlligner.GetMaxSize()/2.0f, tabButtonsAlligner.transform.localPosition.z);
        
	}
	
	private void OnScreenButtonPressed(string buttonName)
	{
		LangUtils.InvokeEvent(ScreenButtonPressed, buttonName);
	}
}
