/*
 * Builds a hero's skill grid (at most 4 rows by 6 columns) from the hero's ability reference rows
 * and tracks how many points each skill has. Row 0 holds passive skills; in each later row a skill
 * unlocks only once the nearest skill to its left is maxed. The constructor restores points from
 * hero.abilities_v2. Every mutator (UpgradeSkill, Reset, FullUpgrade) then writes spentSkillPoints
 * and the list of topmost ability ids back to the hero. Availability checks compare the grid's
 * summed points with each skill's pointsRequired, while free points come from level rewards minus
 * the hero's stored spent count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;

public class SkillsTreeCalculator
{
	public static int MAX_ROWS = 4;
	public static int MAX_COLS = 6;
	
	private TreeSkillInfo[,] skills;
	private Hero			 hero;

	public SkillsTreeCalculator(Hero hero)
	{
		this.hero = hero;
		// Indexed [row, col] with zero-based values; reference data uses one-based x and y, hence
		// the "- 1" everywhere.
		skills	  = new TreeSkillInfo[MAX_ROWS, MAX_COLS]; // (Y, X) - free position == NULL
		
		// refill tree structure
		var abilities = Reference.GetList<AbilityHeroRef>()
								 .Where(a => a.ownerId == hero.refId && a.rank != 0);
		foreach (var ability in abilities)
		{
			TreeSkillInfo skill = GetSkillAtPosition(ability.y - 1, ability.x - 1);
			if (skill == null)
			{
				// Each rank of a skill is its own reference row at the same x and y, so counting
				// them gives the rank count. Example: ranks 1, 2 and 3 at x=2, y=3 give maxPoints
				// 3 in skills[2,1].
				int maxRanks   = abilities.Count(a => a.x == ability.x && a.y == ability.y);
				skill = new TreeSkillInfo()
				{
					col				= ability.x - 1,
					row				= ability.y - 1,
					maxPoints		= maxRanks,
					pointsRequired	= ability.pointRequired,
					name			= ability.name,
					texture			= ability.iconPrefabName,
					abilities		= new AbilityHeroRef[maxRanks + 1] // including "Vanilla" ability without upgrade
				};
				
				skills[ability.y - 1, ability.x - 1] = skill;
			}

			// Slots 1..maxPoints hold each rank; slot 0 is filled below with rank 1 so an
			// unlearned skill still has a description.
			skill.abilities[ability.rank] = ability;
			if (ability.rank == 1)
			{
				skill.abilities[0] = ability; // ranks for zero upgrades are the same for skills
			}
		}
		
		// refill tree status
		if (hero.abilities_v2.Count > 0)
		{
			foreach(string abilityId in hero.abilities_v2)
			{
				AbilityHeroRef ability = Reference.Get< AbilityHeroRef >(abilityId);
				TreeSkillInfo skill = GetSkillForSpecifiedAbility(ability);
				// LastIndexOf is needed because rank 1 sits in both slot 0 and slot 1; it yields 1
				// for a rank-1 ability, not 0. Example: a stored rank-2 ability sets curPoints to
				// 2.
				skill.curPoints = skill.abilities.ToList().LastIndexOf(ability);
				
				// Only the topmost ability of each active row is stored, so every skill to its
				// left must have been maxed to reach it; passives in row 0 are each stored
				// separately and need no fill.
				if (skill.row > 0)
				{
					// consider all the skills before current as obtained
					for (int i = skill.col - 1; i >= 0; --i)
					{
						TreeSkillInfo previousSkill = GetSkillAtPosition(skill.row, i);
						if (previousSkill != null)
						{
							previousSkill.curPoints = previousSkill.maxPoints;
						}
					}
				}
			}
		}
		else
		{
			// A hero with no stored abilities starts from the reset state, which also writes
			// spentSkillPoints and abilities_v2 back to the hero.
			Reset();
		}
	}
	
	public TreeSkillInfo GetSkillForSpecifiedAbility(AbilityHeroRef ability)
	{
		return AllSkills().FirstOrDefault(s => s.abilities.Contains(ability));
	}
	
	/// <summary>
	/// Uses the hero's stored spent count, not GetTotalSpentPoints, so both must be kept equal by
	/// the mutators below.
	/// </summary>
	public int GetCurAvailablePoints(CoreContext core)
	{
		return GetMaxAvailablePoints(core) - (int)hero.spentSkillPoints;
	}
	
	public int GetMaxAvailablePoints(CoreContext core)
	{
		int points = 0;
		IList<ProgressLevelRef> levelRefs = core.heroLevelRefs;
		// Sums the skill points of the first hero.level level rows; core.heroLevelRefs must have
		// at least that many entries.
		for (int i = 0; i < hero.level; ++i)
		{
			points += levelRefs[i].skillPoints;
		}
		
		points += (int)hero.bonusSkillPoints;
		return points;
	}
	
	public void Reset()
	{
		foreach(TreeSkillInfo skill in AllSkills())
		{
			skill.curPoints = 0;
		}
		
		// The reset state keeps one point in the default skill and counts it as spent, so
		// ResetAvailable reports nothing to reset here.
		GetDefaultSkill().curPoints = 1;
		hero.spentSkillPoints = 1;
		hero.abilities_v2 = GetTopmostAbilitiesIds();
	}
	
	public IEnumerable< TreeSkillInfo > AllSkills()
	{
		for (int y = 0; y < MAX_ROWS; ++y)
		{
			for (int x = 0; x < MAX_COLS; ++x)
			{
				if (skills[y, x] != null)
				{
					yield return skills[y, x];
				}
			}
		}
	}
	
	/// <summary>
	/// Passives need only the total-points rule. Active skills also need the nearest skill to their
	/// left to be maxed, or to have none. Example: pointsRequired 5 with 4 points spent in the tree
	/// returns false.
	/// </summary>
	public bool IsSkillAvailableToNextUpgrade(TreeSkillInfo skill)
	{
		bool hasMaxRanks = (skill.curPoints == skill.maxPoints);
		TreeSkillInfo predcessor	  = GetSkillPredcessor(skill);
		bool hasPredcessor  = (predcessor != null);
		bool inheritsMaxRanks = hasPredcessor && (predcessor.curPoints == predcessor.maxPoints);
		int pointsSpent = GetTotalSpentPoints();
		bool pointsRequirementOk = (pointsSpent >= skill.pointsRequired);
		if (skill.row == 0)
		{
			// this is a passive skill
			return !hasMaxRanks && pointsRequirementOk;
		}
		return !hasMaxRanks && pointsRequirementOk && (!hasPredcessor || hasPredcessor && inheritsMaxRanks);
	}
	
	public bool IsSkillAvailableInView(TreeSkillInfo skill)
	{
		return (skill.curPoints > 0) || (skill.curPoints == 0 && IsSkillAvailableToNextUpgrade(skill)); 
	}
	
	public bool IsAnyUpgradesAvailable(CoreContext core)
	{
		// Stays true only when every skill is at its max rank; any unmaxed skill turns it false.
		bool maxRanksUpgradingInFlow = true;
		foreach(TreeSkillInfo skill in AllSkills())
		{
			if (skill.curPoints != skill.maxPoints)
			{
				maxRanksUpgradingInFlow = false;
				break;
			}
		}
		
		return (GetCurAvailablePoints(core) > 0) && !maxRanksUpgradingInFlow;
	}
	
	/// <summary>
	/// Returns the nearest non-empty cell to the left, skipping gaps; a skill in column 0 has none.
	/// </summary>
	public TreeSkillInfo GetSkillPredcessor(TreeSkillInfo skill)
	{
		// passive skills have no predcessors
		for (int i = skill.col - 1; i >= 0; --i)
		{
			if (skills[skill.row, i] != null)
			{
				return skills[skill.row, i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Does not check availability or free points; callers must have checked them. It keeps
	/// spentSkillPoints in step with the grid and refreshes the stored ability ids.
	/// </summary>
	public void UpgradeSkill(TreeSkillInfo skill)
	{
		// spend points on this
		++skill.curPoints;
		hero.spentSkillPoints = (int)hero.spentSkillPoints + 1;
		hero.abilities_v2 = GetTopmostAbilitiesIds();
	}
	
	/// <summary>
	/// Compares stored row and col instead of indexing, so arguments outside the grid return null
	/// rather than throwing.
	/// </summary>
	public TreeSkillInfo GetSkillAtPosition(int row, int col)
	{
		for (int y = 0; y < MAX_ROWS; ++y)
		{
			for (int x = 0; x < MAX_COLS; ++x)
			{
				if (skills[y, x] != null && skills[y, x].row == row && skills[y, x].col == col)
				{
					return skills[y, x];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// The leftmost skill of row 1, the first active row; null when that row is empty.
	/// </summary>
	public TreeSkillInfo GetDefaultSkill()
	{
		for (int i = 0; i < MAX_COLS; ++i)
		{
			if (skills[1, i] != null)
			{
				return skills[1, i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Indexing by curPoints works because slot 0 duplicates rank 1, so a skill with no points
	/// shows its rank-1 text.
	/// </summary>
	public string GetSkillDescription(TreeSkillInfo skill)
	{
		return skill.abilities[skill.curPoints].description;
	}
	
	public string GetSkillUpgradeDescription(TreeSkillInfo skill)
	{
		return skill.abilities[skill.curPoints].upgradeDescription;
	}
	
	public List< AbilityHeroRef > GetTopmostAbilities()
	{
		List< AbilityHeroRef > abilities = new List< AbilityHeroRef >();
		for (int y = 0; y < MAX_ROWS; ++y)
		{
			// Scans right to left so that, in active rows, the first learned skill found is the
			// rightmost, and the break keeps only that one; row 0 keeps every learned passive.
			for (int x = MAX_COLS - 1; x >= 0; --x)
			{
				if (skills[y, x] != null && skills[y, x].curPoints > 0)
				{
					abilities.Add(skills[y, x].GetCurrentAbility());
					if (y > 0) break;
				}
			}
		}
		return abilities;
	}
	
	public List< string > GetTopmostAbilitiesIds()
	{
		return GetTopmostAbilities().Select(a => a.id).ToList< string >();
	}
	
	public void FullUpgrade(CoreContext core)
	{
		foreach(TreeSkillInfo skill in AllSkills())
		{
			skill.curPoints = skill.maxPoints;
		}

		// Sets the spent count to the level-based maximum rather than to the sum of all maxPoints.
		hero.spentSkillPoints = GetMaxAvailablePoints(core);
		hero.abilities_v2 = GetTopmostAbilitiesIds();
	}
	
	public int GetResetPrice(App app)
	{
		// Example: level 7 with a per-level price of 1.5 gives 10.5, rounded up to 11.
		return Mathf.CeilToInt(hero.level * app.conf.heroes.skillResetPricePerLevel);
	}
	
	public int GetTotalSpentPoints()
	{
		int spent = 0;
		for (int x = 0; x < MAX_COLS; ++x)
		{
			for (int y = 0; y < MAX_ROWS; ++y)
			{
				if (skills[y, x] != null)
				{
					spent += skills[y, x].curPoints;
				}
			}
		}
		
		return spent;
	}
	
	/// <summary>
	/// Both outputs stay 0 for a requirement already met; a passive never gets a predecessor
	/// requirement.
	/// </summary>
	public void EstimateUnlockRequirements(TreeSkillInfo skill, out int reqTotalPoints, out int reqPredcessorPoints)
	{
		TreeSkillInfo pred		   = GetSkillPredcessor(skill);
		bool pointsRequierementOk  = GetTotalSpentPoints() >= skill.pointsRequired;
		bool predcessorRequierementOk = pred == null || (pred != null && pred.curPoints == pred.maxPoints);
		bool isPassive = skill.row == 0;
		
		reqTotalPoints = 0;
		reqPredcessorPoints = 0;
		
		if (isPassive && !pointsRequierementOk)
		{
			reqTotalPoints = skill.pointsRequired;
			reqPredcessorPoints = 0;
		}
		else if (!isPassive)
		{
			if (!pointsRequierementOk)
			{
				reqTotalPoints = skill.pointsRequired;
			}
			
			if (!predcessorRequierementOk && pred != null)
			{
				reqPredcessorPoints = pred.maxPoints;
			}
		}
	}

	/// <summary>
	/// Exactly one point in the grid is the state Reset leaves.
	/// </summary>
	public bool ResetAvailable()
	{
		// if there is nothing to reset...
		return GetTotalSpentPoints() != 1;
	}
	
	public IEnumerable<TreeSkillInfo> AllPassiveSkills()
	{
		for (int col = 0; col < MAX_COLS; ++col)
		{
			if (skills[0, col] != null)
			{
				yield return skills[0, col];
			}
		}
	}

	// this method is going to be invoked in outside via reflection, so better not to change its signature
	// and don't change content of graphical assets containing skillMap_, if you are going to change skill tree logic
	public string GetSkillRanksPacked()
	{
		StringBuilder result = new StringBuilder();
		
		// pack active skill ranks...
		for (int row = 1; row < SkillsTreeCalculator.MAX_ROWS; ++row)
		{
			int rank = 0;
			for (int col = 0; col < SkillsTreeCalculator.MAX_COLS; ++col)
			{
				TreeSkillInfo skill = skills[row, col];
				
				if (skill != null && skill.curPoints > 0)
				{
					// found!
					rank = skill.curPoints;
				}
			}
			
			result.Append(rank.ToString());
		}
		
		// pack passive skill ranks
		foreach (TreeSkillInfo skill in AllPassiveSkills())
		{
			result.Append(skill.curPoints.ToString());
		}
		
		return result.ToString();
	}		
}
