/*
 * Shows one skill in the tree: its icon texture, a rank number and highlight objects, all driven
 * by the shared SkillsTreeCalculator. SetupContent stores the skill, loads the icon, caches its
 * material and forwards button presses as OnSkillClicked with this skill. UpdateContent recomputes
 * locked, maxed and free-point states, then sets colours, highlights and shader values.
 */
using UnityEngine;
using System;

public class TreeSkillGUI : MonoBehaviour
{
	public SimpleSprite		skillSprite;
	public GameObject		skillSpecial;
	
	public GameObject		rankPlate;
	public SpriteText		rankValue;
	public GameObject		rankGlow;
	public GameObject		rankSpecial;
	
	public Color			rankSpecialColor;
	public Color			rankGlowColor;
	public Color			rankDisabledColor;
	

	
	public ButtonProcessor	buttonHandler;
	
	public Action< TreeSkillInfo > OnSkillClicked;
	
	private TreeSkillInfo 			 skill;
	private SkillsTreeCalculator calc;
	private Material		 skillMaterial;

	public void SetupContent(TreeSkillInfo skill, SkillsTreeCalculator calc)
	{
		this.skill = skill;
		this.calc  = calc;
		
		Texture2D texture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "Abilities/" + skill.texture);
		if (texture == null)
		{
			Debug.LogError("Cannot find texture: " + skill.texture);
			// A missing texture logs and returns before the material is cached and before the
			// click handler is attached.
			return;
		}
		skillSprite.SetTexture(texture);
		skillSprite.SetUVs(new Rect(0, 0, 1, 1));
		skillMaterial = skillSprite.renderer.material;
		
		buttonHandler.OnButtonPressed += () => LangUtils.InvokeEvent(OnSkillClicked, skill);
	}
	
	public void UpdateContent()
	{
		App app = App.Instance();

		bool isSkillLocked = !calc.IsSkillAvailableInView(skill);
		
		rankPlate.SetActiveRecursively(!isSkillLocked);
		rankValue.Text	= skill.curPoints.ToString();
		
		// Colour priority: a maxed skill uses the special colour even when free points remain.
		if (skill.curPoints == skill.maxPoints)
		{
			rankValue.Color = rankSpecialColor;
		}
		else if (calc.GetCurAvailablePoints(app.coreCtx) > 0)
		{
			rankValue.Color = rankGlowColor;
		}
		else
		{
			rankValue.Color = rankDisabledColor;
		}
		
		skillSpecial.active = skill.curPoints == skill.maxPoints;
		rankSpecial.active	= skill.curPoints == skill.maxPoints;
		rankGlow.active		= skill.curPoints != skill.maxPoints && rankPlate.active && calc.GetCurAvailablePoints(app.coreCtx) > 0;
		// The fraction of ranks learned, for example 1 of 3 points gives 0.333.
		skillMaterial.SetFloat("_GrayLineX", (float)skill.curPoints / (float)skill.maxPoints);
		skillMaterial.SetFloat("_GrayLineY", 0);
		skillMaterial.SetFloat("_GrayLevel", !isSkillLocked ? 0.9f : 0.5f);
	}
}
