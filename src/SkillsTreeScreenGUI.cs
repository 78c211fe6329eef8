/*
 * Drives the skill tree screen: shows the chosen hero's level, 3D model and free points, and shows
 * details for the selected skill with its upgrade and reset actions. SetCurrentHero builds a new
 * SkillsTreeCalculator and asks SkillsTreeViewer to build the tree. The viewer's selection event
 * sets currentSkill, which the refresh methods then read. Upgrade and reset change the hero
 * through the calculator, set the Core save flag and refresh both panels. The free-point count is
 * also pushed to the "Skills" tab of the shared background.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

public class SkillsTreeScreenGUI : MonoBehaviour
{
	public Transform			heroPortraitAnchor;
	public List< Transform > 	abilityButtonsAnchors;
	
	public SpriteText			levelValue;
	public UIProgressBar		levelProgress;	
	
	public SpriteText			heroName;
	
	public SkillsTreeViewer		skillTree;

	public ButtonProcessor		resetButton;
	public SpriteText			resetCost;
	public GameObject			resetCurrencyHC;
	public GameObject			resetCurrencySC;
	
	public GameObject 			spendPointsOverlay;	
	public SpriteText			avialablePoints;
	public SpriteText			skillDescription;
	public SpriteText			skillCaption;
	public SpriteText			skillState;
	
	public GameObject			upgradePlate;
	public SpriteText			upgradeCaption;
	public SpriteText 			upgradeDescription;
	public ButtonProcessor 		upgradeButton;
	
	public GameObject			overridePlate;
	public SpriteText			overrideCaption;
	public SpriteText 			overrideDescription;
	
	public ButtonProcessor		cheatLevelUpButton;
	public ButtonProcessor		cheatLevelDownButton;
	
	public SimpleSprite			hero3DImageBounds;
	
	private Hero3DView				hero3DView		 = null;
	private Hero					hero;
	private ClassHeroRef			heroRef;
	private TreeSkillInfo			currentSkill;
	private SkillsTreeCalculator	calc;
	private List< AbilityButton >	abilityButtons	= new List< AbilityButton >();	
	private UIContext _uiCtx;

	/// <summary>
	/// Subscribes once per component; the handlers read calc and currentSkill, so they only work
	/// after SetCurrentHero.
	/// </summary>
	public void Awake()
	{
		_uiCtx = App.Instance().uiCtx;

		skillTree.OnSkillClicked += Handle_SkillClicked;
		upgradeButton.OnButtonPressed += Handle_UpgradeAttempt;
		resetButton.OnButtonPressed += Handle_ResetAttempt;
	}

	public void ShowGUI(CoreContext core)
	{
		if(hero3DView != null)
			hero3DView.HandleUnfreeze(core);
	}

	public void HideGUI()
	{
		// nothing to do here
	}
	
	public void SetCurrentHero(Hero hero)
	{
		this.hero		  = hero;
		// calc must be assigned before BuildTree, because BuildTree selects the default skill and
		// that event reaches ApplyDescriptionForSpecifiedSkill, which uses calc.
		calc			  = new SkillsTreeCalculator(hero);
		skillTree.BuildTree(calc);
		
		heroRef			  = Reference.Get< ClassHeroRef >(hero.refId);

		UpdateAvailableSkillPointsInBottomTab();
		
		// view level
		heroName.Text		  = heroRef.name;
		// The 3D view is created once and reused; later heroes only replace its content.
		if (hero3DView == null) {
			hero3DView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Hero3DView").GetComponent<Hero3DView>();
			hero3DView.transform.parent = hero3DImageBounds.transform;
		}

		hero3DView.SetContent(_uiCtx.app, new Hero3DView.Profile() {
			screenRect = hero3DImageBounds,
			hero = hero,
			cameraIndex = 1, //art shop camera index
			useFingerRotation = true,
			layerMask = LayerMask.NameToLayer("Hero3DView"),
		});
		
		// The bounds sprite only supplies the screen rectangle for the 3D view and is hidden after
		// being passed on.
		hero3DImageBounds.gameObject.active = false;
		// currentSkill has already been set by the selection made inside BuildTree.
		UpdateSkillsArea();
		UpdateHeroArea();
	}

	public void UpdateAvailableSkillPointsInBottomTab()
	{
		int unspentPoints = _uiCtx.app.coreCtx.player.GetTotalUnspentSkillPoints(_uiCtx.app.coreCtx);
		_uiCtx.sharedBackground.SetScreenButtonValue("Skills", unspentPoints);
	}

	private void ShowSpawnedPrefabs()
	{
		// nothing to do here
	}
	
	private void HideSpawnedPrefans()
	{
		// nothing to do here
	}
	
	private void ApplyDescriptionForSpecifiedSkill(TreeSkillInfo skill)
	{
		// Example caption: a skill with 1 of 3 points reads "Name (1/3)".
		skillCaption.Text 	 = string.Format("{0} ({1}/{2})", skill.name, skill.curPoints, skill.maxPoints);
		skillDescription.Text = calc.GetSkillDescription(skill);
		
		bool isSkillLocked		  = !calc.IsSkillAvailableInView(skill);
		bool isSkillUnlocked		  = !isSkillLocked && skill.curPoints == 0;
		bool isSkillMaxRanked	  = skill.curPoints == skill.maxPoints;
		// Needs at least one point; a skill at zero points is handled by the Unlocked branch
		// instead.
		bool isUpgradeAvailable  = calc.IsSkillAvailableToNextUpgrade(skill) && skill.curPoints > 0 && !isSkillMaxRanked;
		bool noUpgradesAvailable = !calc.IsAnyUpgradesAvailable(_uiCtx.app.coreCtx);
		
		if (isSkillLocked)
		{
			upgradePlate.SetActiveRecursively(false);
			overridePlate.SetActiveRecursively(true);
			
			overrideCaption.Text = Strings.GetString("LOCKED");
			int reqTotalPoints, reqPredcessorPoints;
			calc.EstimateUnlockRequirements(skill, out reqTotalPoints, out reqPredcessorPoints);
			string total = string.Empty;
			// Each requirement line appears only when EstimateUnlockRequirements returned a
			// non-zero value for it.
			if (reqTotalPoints != 0)
			{
				total += string.Format(Strings.GetString("Total points spent required: RGBA(0,1,1,1){0}[#]\n"), reqTotalPoints);
			}
			
			if (reqPredcessorPoints != 0)
			{
				total += string.Format(Strings.GetString("Points in RGBA(1,1,0,1){0}[#] required: RGBA(0,1,1,1){1}[#]"), calc.GetSkillPredcessor(skill).name, reqPredcessorPoints);
			}

			overrideDescription.Text = total;
		}
		else if (isSkillUnlocked)
		{
			upgradePlate.SetActiveRecursively(true);
			upgradeCaption.Text	= Strings.GetString("Unlocked");
			upgradeDescription.Text = Strings.GetString("Upgrade skill to get it available.");
			
			overridePlate.SetActiveRecursively(false);
		}
		else if (isSkillMaxRanked)
		{
			upgradePlate.SetActiveRecursively(false);
			overridePlate.SetActiveRecursively(true);
			
			overrideCaption.Text = Strings.GetString("MAX RANK");
			overrideDescription.Text = Strings.GetString("You cannot upgrade this skill anymore.");
		}
		else if (isUpgradeAvailable)
		{
			upgradePlate.SetActiveRecursively(true);
			upgradeCaption.Text	= Strings.GetString("Next Rank");
			upgradeDescription.Text = calc.GetSkillUpgradeDescription(skill);
			
			overridePlate.SetActiveRecursively(false);
		}
		
		// Depends on whether any skill in the tree can take a point, not on the selected skill.
		if (noUpgradesAvailable)
		{
			upgradeButton.SetDisabled();
		}
		else
		{
			upgradeButton.SetEnabled();
		}
		
		if (skill.row == 0)
		{
			skillState.Text = Strings.GetString("PASSIVE");
		}
		else if (calc.GetSkillPredcessor(skill) == null)
		{
			skillState.Text = Strings.GetString("ABILITY");
		}
		else
		{
			skillState.Text = Strings.GetString("UPGRADE");
		}
	}
	
	private void Handle_SkillClicked(TreeSkillInfo skill)
	{
		currentSkill = skill;
		ApplyDescriptionForSpecifiedSkill(skill);
	}

	private void CheckAchievements(AbilityHeroRef learntAbility)
	{
		if (currentSkill.curPoints == currentSkill.maxPoints)
		{
			// this was upgrade made up to max rank to last one
			if (learntAbility.slot == 0) 
			{
				// that was Passive skill
				_uiCtx.app.socialHandler.ReportMaxUpgradePassive(false);
			}
			else if (learntAbility.slot != 0)
			{
				// that was Ability
				_uiCtx.app.socialHandler.ReportMaxUpgradeActive(100 * (currentSkill.col + 1) / SkillsTreeCalculator.MAX_COLS, false);
			}
		}
	}
	
	private void Handle_UpgradeAttempt()
	{
		// Upgrades first, so the ability, analytics rank and achievement check below all see the
		// new point count.
		calc.UpgradeSkill(currentSkill);
		_uiCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
		
		AbilityHeroRef learntAbility = currentSkill.GetCurrentAbility();
		
		GameAnalytics.LogFlurry_HERO_SKILL_LEARNED(hero, learntAbility, currentSkill.curPoints);

		CheckAchievements(learntAbility);
		
		UpdateSkillsArea();
		UpdateHeroArea();
		
		UpdateAvailableSkillPointsInBottomTab();
		SoundManager.PlaySound("SkillUp");		
	}

	private void Handle_ResetAttempt()
	{
		int price = calc.GetResetPrice(_uiCtx.app);
		GameAnalytics.LogFlurry_HERO_SKILL_RESET_TAP(hero, price);
		
		StandardDialog.OkCancelDialog(
			_uiCtx.app,
			Strings.GetString("Skills Reset"),
			string.Format(Strings.GetString("Would you like to reset all your skills for RGBA(0,1,1,1){0}[#] Gems?"), price),
			()=>
				{
					// The skills change only when the purchase check passes; cancelling does
					// nothing.
					if (StandardDialog.CanBuyDialog(_uiCtx.app, true, price, "Skills Reset")) 
					{
						calc.Reset();
						_uiCtx.app.saveFlags.Set(SaveManager.SaveType.Core);
						GameAnalytics.LogFlurry_HERO_SKILL_RESET_SUCCESS(hero, price);
						
						UpdateSkillsArea();
						
						// jump to first once selected
						skillTree.SelectSkill(calc.GetDefaultSkill());
						UpdateHeroArea();
						UpdateAvailableSkillPointsInBottomTab();
					}
				},
			()=>{}
		);
	}

	private void UpdateHeroArea()
	{
		levelValue.Text			= hero.level.ToString();
		
		// Checked so the division below is never by zero; a zero next-level requirement shows an
		// empty bar.
		if (hero.GetNextLvlXP(_uiCtx.app.coreCtx) != 0)
		{
			levelProgress.Value = (float)hero.deltaXp / (float)hero.GetNextLvlXP(_uiCtx.app.coreCtx);
		}
		else
		{
			levelProgress.Value = 0;
		}
		
		resetCost.Text			= calc.GetResetPrice(_uiCtx.app).ToString();
		resetCurrencyHC.active	= true;
		resetCurrencySC.active	= false;
		
		if (calc.ResetAvailable())
		{
			resetButton.SetEnabled();
		}
		else
		{
			resetButton.SetDisabled();
		}
		
		// The overlay is shown only while the hero has free points.
		spendPointsOverlay.SetActiveRecursively(calc.GetCurAvailablePoints(_uiCtx.app.coreCtx) > 0);
		avialablePoints.Text	= calc.GetCurAvailablePoints(_uiCtx.app.coreCtx).ToString();
		UpdateAvailableSkillPointsInBottomTab();
	}
	
	private void UpdateSkillsArea()
	{
		skillTree.UpdateContent();
		ApplyDescriptionForSpecifiedSkill(currentSkill);
		avialablePoints.Text	= calc.GetCurAvailablePoints(_uiCtx.app.coreCtx).ToString();
	}
}
