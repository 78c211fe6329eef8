/*
 * Changes progress in a running game, calls App.Save, then starts a new App and compares what it
 * reads back: money, currencies, reward level, tutorial stage, heroes, map fog, hero position,
 * mission results, timers and items. The last test writes an unreadable save and sees a new game
 * start and rewrite the file, then puts back bytes captured through Backup.OnDataChanged and gets
 * the saved balance again.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Save and load of progress: App.Save writes it through SaveManager, the next start reads it back.
public class SaveDataTests : EngineTest
{
	[Fact]
	public void PlayerProgressSurvivesARestart()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		PlayerData player = app.coreCtx.player;
		player.hard += 37;
		player.AddCurrency(12, "currency_iron");
		player.lastRewardedPartyLevel = 4;
		// Completes the current stage of the new game; after the restart STAGE_1_DUNGEON is
		// expected as completed.
		app.coreCtx.tutorial.CompleteStage();
		app.Save();

		// Waits only until the player exists, since only the loaded data is compared.
		App again = StartGame(a => a.coreCtx != null && a.coreCtx.player != null);
		// A separate App and PlayerData, so equal values must have come from the file and not from
		// a shared object.
		Assert.NotSame(app, again);
		Assert.NotSame(player, again.coreCtx.player);
		Assert.Equal(player.hard, again.coreCtx.player.hard);
		Assert.Equal(player.soft, again.coreCtx.player.soft);
		Assert.Equal(12, again.coreCtx.player.GetCurrency("currency_iron"));
		Assert.Equal(4, (int)again.coreCtx.player.lastRewardedPartyLevel);
		Assert.Equal(app.coreCtx.heroes.Get().Count, again.coreCtx.heroes.Get().Count);
		Assert.Equal(Tutorial.Stage.STAGE_1_DUNGEON, again.coreCtx.tutorial.stageCompleted);
	}

	[Fact]
	public void MapFogOfWarMissionsTimersAndItemsSurviveARestart()
	{
		App app = ReturningPlayer();
		app.mapCtx.fogOfWar.PostCircleBounded(new Vector3(300, 0, 300), 40);
		app.mapCtx.heroToken.position = new Vector3(12, 0, 34);
		Mission mission = app.coreCtx.missionManager.allMissions[0];
		mission.HandleBattleResult(mission.Battles(MissionDifficulty.Easy, false), BattleResult.Win);
		app.globalTimers.RegisterTimerDurationFromNow("saved_timer", 3600);
		app.coreCtx.entities.Add(new Item() { id = "Lootsword_1", refId = "sword_1", slot = ItemSlot.INVENTORY });
		// The fog is serialized before saving, to be compared byte for byte after the restart.
		byte[] fog = app.mapCtx.fogOfWar.Serialize();
		app.Save();

		App again = StartGame(a => a.mapCtx.started);
		Assert.Equal(fog, again.mapCtx.fogOfWar.Serialize());
		// The position set on heroToken is read back from mapCtx.hero.
		Assert.Equal(new Vector3(12, 0, 34), again.mapCtx.hero.position);
		Assert.Equal(MissionDifficulty.Easy, again.coreCtx.missionManager.GetMissionById(mission.id).completedDifficulty);
		bool expired;
		Assert.Equal(TimerState.Present, again.globalTimers.CheckTimer("saved_timer", out expired));
		Assert.Contains(again.coreCtx.items.Get(), i => i.id == "Lootsword_1" && i.refId == "sword_1" && i.slot == ItemSlot.INVENTORY);
	}

	[Fact]
	public void CorruptSaveStartsANewGameAndTheBackupOfASaveRestoresIt()
	{
		App app = StartGame(a => a.dungeonCtx.started);
		byte[] backup = null;
		System.Action take = () => backup = File.ReadAllBytes(Path.Combine(EngineHost.PersistentDataPath, App.saveFileName));
		// The handler copies the save file whenever the backup is told that data changed, here
		// during Save; it is removed right after so later saves leave the copy alone.
		Backup.OnDataChanged += take;
		app.coreCtx.player.hard += 50;
		int hard = app.coreCtx.player.hard;
		app.Save();
		Backup.OnDataChanged -= take;

		// A truncated XML document in place of the save.
		File.WriteAllText(Path.Combine(EngineHost.PersistentDataPath, App.saveFileName), "<Data><entitiesCore><broken");
		app = StartGame(a => a.dungeonCtx.started);
		// The broken file is not loaded: the balance and the tutorial are those of a new game, and
		// a fresh XML save replaces it.
		Assert.NotEqual(hard, (int)app.coreCtx.player.hard);
		Assert.Equal(Tutorial.Stage.NONE, app.coreCtx.tutorial.stageCompleted);
		Assert.StartsWith("<?xml", File.ReadAllText(Path.Combine(EngineHost.PersistentDataPath, App.saveFileName)));

		// the device's backup brought back, as on a new device
		File.WriteAllBytes(Path.Combine(EngineHost.PersistentDataPath, App.saveFileName), backup);
		// The copied bytes load as a save holding the extra 50 gems.
		app = StartGame(a => a.dungeonCtx.started);
		Assert.Equal(hard, (int)app.coreCtx.player.hard);
	}
}
