/*
 * Lays out the skill tree: BuildTree destroys earlier skill widgets, creates one per skill between
 * two anchors and links each to its TreeSkillInfo through skill.gui. Clicks on any widget come
 * back through Handle_SkillClicked, which moves the matching selector onto the skill and raises
 * OnSkillClicked. UpdateContent refreshes every widget after points change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SkillsTreeViewer : MonoBehaviour
{
	public Transform					parentPlane;
	public Transform					upperLeftAnchor;
	public Transform					lowerRightAnchor;
	public Transform					roundSelector;
	public Transform					quadSelector;
	public Transform[]					columnsGrid;
	
	public System.Action< TreeSkillInfo > OnSkillClicked;
	
	private SkillsTreeCalculator							 calc;
	private List< GameObject > instantiatedContent		= new List< GameObject >();
	
	public void BuildTree(SkillsTreeCalculator calc)
	{
		this.calc = calc;
		
		CleanTree();
		
		foreach(TreeSkillInfo skill in calc.AllSkills())
		{
			// Spreads columns evenly between the anchors: column 3 of 6 sits 3/5 = 0.6 of the way
			// across; rows use 3 steps the same way.
			float x = Mathf.Lerp(upperLeftAnchor.position.x, lowerRightAnchor.position.x, (float)skill.col / (SkillsTreeCalculator.MAX_COLS - 1));
			float y = Mathf.Lerp(upperLeftAnchor.position.y, lowerRightAnchor.position.y, (float)skill.row / (SkillsTreeCalculator.MAX_ROWS - 1));

			// Passive skills in row 0 get the round widget, all others the square one.
			GameObject instance =  AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + (skill.row == 0 ? "TreeSkill_Round" : "TreeSkill_Quad"));
			instance.transform.parent   = parentPlane.transform;
			instance.transform.position = new Vector3(x, y, parentPlane.position.z);
			instantiatedContent.Add(instance);
			
			// prepare content...
			skill.gui = instance.GetComponent< TreeSkillGUI >();
			skill.gui.SetupContent(skill, calc);
			
			// reroute to hard reference inside...
			skill.gui.OnSkillClicked += Handle_SkillClicked;
		}
		
		UpdateContent();
		
		// select default skill
		SelectSkill(calc.GetDefaultSkill());
	}
	
	public void UpdateContent()
	{
		foreach (TreeSkillInfo skill in calc.AllSkills())
		{
			skill.gui.UpdateContent();
		}
	}
	
	public void CleanTree()
	{
		foreach (GameObject inst in instantiatedContent)
		{
			Destroy(inst);
		}
		
		instantiatedContent.Clear();
	}
	
	public void SelectSkill(TreeSkillInfo skill)
	{
		Handle_SkillClicked(skill);
	}
	
	private void Handle_SkillClicked(TreeSkillInfo skill)
	{
		Vector3 pos = skill.gui.skillSpecial.transform.position;
		if (skill.row > 0)
		{
			quadSelector.gameObject.active   = true;
			roundSelector.gameObject.active  = false;
			// Offsets the selector 0.1 along z from the skill's marker so they do not share a
			// depth.
			quadSelector.position			 = new Vector3(pos.x, pos.y, pos.z + 0.1f);
		}
		else
		{
			quadSelector.gameObject.active   = false;
			roundSelector.gameObject.active  = true;
			roundSelector.position			 = new Vector3(pos.x, pos.y, pos.z + 0.1f);
		}
		
		LangUtils.InvokeEvent(OnSkillClicked, skill);
	}
}
