/*
 * Collects a player-owned mine's income and gives feedback. The mine's timer visual and visual
 * state are refreshed and a sound plays. When the mine's token has a game object, an effect and a
 * floating text are shown there. A mine the player does not own finishes with nothing changed.
 */
using UnityEngine;
using Zenmetor.Localization;

public class MapAction_GrabMineIncome : GameAction
{
	private MapContext ctx;
	private MapMine mine;
	
	public MapAction_GrabMineIncome(MapContext ctx, MapMine mine)
	{
		this.ctx = ctx;
		this.mine = mine;
	}
	
	public override void Start ()
	{
		base.Start ();

		if (!mine.isOwnedByPlayer)
		{
			Finish();
			return;
		}

		mine.Grab(ctx);
		ctx.AddTimerVisual(mine);

		ctx.UpdateMapEntityVisualState(mine);

		ctx.app.soundManager.PlaySoundByID("LootTap");
		
		if(mine.childToken!=null && mine.childToken.GetGameObject() != null)
		{
			GameObject effectedObject = mine.childToken.GetGameObject();

			VFXRef effectRef = Reference.Get<VFXRef>(ctx.app.conf.globalEffects.mineGrabEffectName);
			if (effectRef != null)
			{
				// The effect is added only when its configured reference resolves.
				VFX.Add(effectedObject.transform, effectRef);
			}

			// With goldIncome 50 this reads "+ 50 coins". It is placed at the token position
			// mapped from game space to UI space.
			string feedbackText = Strings.GetStringFormat("+ {0} coins", mine.goldIncome);
			UIFloatingManager.AddText(feedbackText, UnityUtils.GameToUI(ctx.app.currentMainCamera, mine.childToken.position), UIFloatingStyle.MAP_MINE_GRAB);
		}
		
		Finish();
	}
}
