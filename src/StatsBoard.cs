/*
 * Writes a hero's hit points, damage and defence into one label, or clears the label for a null
 * hero.
 */
using UnityEngine;

public class StatsBoard : MonoBehaviour
{
	public SpriteText label;
	
	public void SetHero(Hero hero)
	{
		if (hero == null)
		{
			label.Text = string.Empty;
		}
		else
		{
			var heroState = new HeroState(hero, App.Instance().coreCtx);

			// attributes
			int hp = (int)heroState.hp;
			// Values are cast to int, dropping fractions. The glyph before damage differs for
			// WHITE and MAGIC, and any other damage type leaves the label as it was.
			int sp = (int)heroState.damage;
			int def = (int)heroState.defence;
			
			if (heroState.damageType == DamageType.WHITE)
			{
				label.Text = " {" + sp + " }" + def + " ~" + hp;
			}
			else if (heroState.damageType == DamageType.MAGIC)
			{
				label.Text = " |" + sp + " }" + def + " ~" + hp;
			}
		}
	}
}
