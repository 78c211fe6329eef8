/*
 * Screen named "Skills" that takes its SkillsTreeScreenGUI from the screen prefab and hands it the
 * chosen hero. While the screen has started, StartUp switches off the "all items" choice of the
 * hero filter button and Shutdown switches it back on. A null hero makes the first party hero
 * current; the GUI is only updated for a non-null hero.
 */
using UnityEngine;

using Zenmetor.Localization;

public class SkillsTreeScreen : UIScreen {

	public SkillsTreeScreenGUI	gui;

	private Hero currentHero;
	
	public SkillsTreeScreen(UIContext context):base(context)
	{}

	public override void Init(Transform uiCamera)
	{
		base.Init(uiCamera);
		
		// no need to use anchors here, because UIScreen is base for everything
		// inside the UIArea will be unique for every screen
		gui = _screenPrefab.GetComponent<SkillsTreeScreenGUI>();
		gui.UpdateAvailableSkillPointsInBottomTab();
	}

	public override void StartUp ()
	{
		base.StartUp();
		gui.ShowGUI(_context.app.coreCtx);
		// Without a hero the filter button is left unchanged.
		if (currentHero == null) {
			return;
		}
		if (started) 
		{
			var filterButton = (ChooseHeroButton)UnityEngine.Object.FindObjectOfType(typeof(ChooseHeroButton));
			if (filterButton != null)
				filterButton.DisableAllItemsSelector();
		}
	}

	public override void Shutdown()
	{
		if (started) 
		{
			var filterButton = (ChooseHeroButton)UnityEngine.Object.FindObjectOfType(typeof(ChooseHeroButton));
			if (filterButton != null)
				filterButton.EnableAllItemsSelector();
		}	
		base.Shutdown();
		gui.HideGUI();
	}
	
	protected override string PrefabName ()
	{
		return "SkillsTreeScreen";
	}
	
	public override string Name ()
	{
		return "Skills";
	}
	
	protected override string GetLocalizationName ()
	{
		return Strings.GetString("Skills");
	}
	
	/// <summary>
	/// A set backToMap flag is consumed once, returning to the map; otherwise the screen goes back
	/// to the hero list.
	/// </summary>
	public override void OnBackButtonPressed()
	{
		if (_context.backToMap) {
			_context.backToMap = false;
			_context.app.SwitchToMapFromUI();
		} else {
			_context.SwitchScreenTo("Heroes");
		}
	}

	protected override void SetCurrentHero (Hero hero)
	{
		// Hero changes before StartUp are ignored, so the GUI is only rebuilt once the screen is
		// running.
		if (started) 
		{
			if (hero == null) 
			{
				_context.currentHero = _context.app.coreCtx.heroesInParty.Get()[0];
			} 
			else 
			{
				currentHero = hero;
				gui.SetCurrentHero(currentHero);
			}
		}
	}
}
