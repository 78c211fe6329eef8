/*
 * Shows a hero's level text and XP progress, and blanks both when the hero is null.
 */
using UnityEngine;

public class LevelPlate : MonoBehaviour
{
	public SpriteText levelLabel;
	public UIProgressBar progressBar;
	
	//////////////////////////////////////////////////
	// Public methods
	//////////////////////////////////////////////////
	
	public void SetHero(Hero hero)
	{
		CoreContext core = App.Instance().coreCtx;
		if (hero == null)
		{
			levelLabel.Text = string.Empty;
			progressBar.Value = 0;
		}
		else
		{
			levelLabel.Text = Zenmetor.Localization.Strings.GetString("Level") + " " + hero.level.ToString();
			if (hero.GetNextLvlXP(core) != 0)
			{
				// deltaXp is cast to int before the division, so 50 XP toward a 200 XP next level
				// gives 0.25; a zero requirement shows an empty bar instead of dividing by zero.
				progressBar.Value = (float)(int)hero.deltaXp / (float)hero.GetNextLvlXP(core);
			}
			else
			{
				progressBar.Value = 0;
			}
		}
	}
}
