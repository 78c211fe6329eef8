using System.Collections.Generic;
using PlayHaven;
using UnityEngine;
using Xunit;

// Analytics through the CFlurry stand-in; ads and offers through the AAds, Tapjoy and PlayHaven
// stand-ins, which never show an ad and hold no points unless a test grants them.
public class AnalyticsAdsTests : EngineTest
{
	[Fact]
	public void ABattleStartLogsEachHeroEnteringItOutsideTheTutorial()
	{
		CFlurry.Events.Clear();
		App app = ReturningPlayer();
		Assert.Contains("TUTORIAL_STAGE_SAVE { TutorialStep=Tutorial_start; }", CFlurry.Events);
		Assert.DoesNotContain(CFlurry.Events, e => e.StartsWith("HERO_DUNGEON_ENTERED"));

		MapEncounter encounter = new List<MapEncounter>(app.mapCtx.entities.GetAll<MapEncounter>())[0];
		app.mapCtx.SetChosenEncounterInfo(new BattleInfo(encounter));
		app.SwitchToDungeonFromMap();
		for (int i = 0; i < 300 && !app.dungeonCtx.started; i++)
			Frames(1);
		Assert.Contains(CFlurry.Events, e => e.StartsWith("HERO_DUNGEON_ENTERED { Battle=" + encounter.GetCfg().battleId + "; Encounter#=1; Attempt#=1; Hero=Warrior;"));
	}

	[Fact]
	public void OffersAndAdsNeverPay()
	{
		App app = ReturningPlayer();
		int hard = app.coreCtx.player.hard, soft = app.coreCtx.player.soft;
		PlayHavenManager.Requests.Clear();
		// A pack that PlayHaven offers, bought through the store.
		Assert.True(app.vgpProcessor.StartVGPPurchase("com.zenmetor.epicheroes.pack_3"));
		Frames(30);
		// PlayHaven asking the device for a purchase and for the Tapjoy wall.
		GameObject device = GameObject.Find("UnityApplication");
		device.SendMessage("onPlayHavenShouldMakePurchase", "com.zenmetor.epicheroes.pack_1");
		device.SendMessage("onPlayHavenShouldMakePurchase", "com.zenmetor.tapjoy");
		LeaveAndComeBack();

		Assert.Equal(hard, app.coreCtx.player.hard);
		Assert.Equal(soft, app.coreCtx.player.soft);
		Assert.Contains("iap tracking com.zenmetor.epicheroes.pack_3 x1 Cancel", PlayHavenManager.Requests);
		Assert.NotNull(Shown<StandardDialog>());
	}

	[Fact]
	public void PointsATestGrantsAreCreditedOnce()
	{
		App app = ReturningPlayer();
		int hard = app.coreCtx.player.hard;
		AAds.Tapjoy.SetPointsForTest(5);
		TapjoyInterface.SetServerTapjoyPointsForTest(3);
		LeaveAndComeBack();
		LeaveAndComeBack();
		Assert.Equal(hard + 8, app.coreCtx.player.hard);
	}
}
