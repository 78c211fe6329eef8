/// <summary>
/// Data for one skill-tree node. GetCurrentAbility returns null at zero points and otherwise
/// indexes abilities by curPoints. abilities therefore needs an entry at index curPoints, and index
/// 0 is never read by this method.
/// </summary>
public class TreeSkillInfo
{
	public string name;
	
	public int curPoints;
	public int maxPoints;
	
	public string texture;
	
	public int row;
	public int col;
	
	public TreeSkillGUI gui;
	
	public int pointsRequired;
	
	public AbilityHeroRef[] abilities;
	
	public TreeSkillInfo()
	{
	}
	
	public AbilityHeroRef GetCurrentAbility()
	{
		if (curPoints == 0)
		{
			return null;
		}
		
		return abilities[curPoints];
	}
}
