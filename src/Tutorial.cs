using System;
using System.Xml.Serialization;

/// <summary>
/// The new player's tutorial, an entity in the core list and saved with it until it is over. It
/// runs its stages in order: a first dungeon, buying a hero in the UI, entering a city on the
/// map, a boss dungeon and equipping and upgrading an item in the UI. App moves from one stage to
/// the next; the stages themselves report their end with CompleteStage.
/// </summary>
public class Tutorial : Entity
{
	public enum Stage
	{
		/// <summary>
		/// No stage completed yet (stageCompleted only).
		/// </summary>
		NONE = -1,
		STAGE_1_DUNGEON = 0,
		STAGE_2_UI,
		STAGE_3_MAP,
		STAGE_4_DUNGEON,
		STAGE_5_UI,
		COUNT,

		/// <summary>
		/// The fight (boss) tutorial, the second dungeon.
		/// </summary>
		FightTutr = STAGE_4_DUNGEON
	}

	/// <summary>
	/// The combats of a tutorial dungeon that have their own script.
	/// </summary>
	public enum DungeonStage
	{
		COMBAT_1,
		COMBAT_2
	}

	/// <summary>
	/// Steps reported to analytics as "TUTORIAL_ACTION" followed by the name.
	/// </summary>
	public enum TutorialEvent
	{
		_1_CONTROLS_ATTACK,
		_2_CONTROLS_HEAL,
		_3_CONTROLS_ABILITY,
		_5_STORE_OPTION_SELECT,
		_5_1_MAP_MOVE,
		_5_2_RANGER,
		_6_BATTLE_1,
		_7_BATTLE_2,
		_8_BOSS_DIALOGUE_1,
		_9_BOSS_DIALOGUE_2,
		_10_BOSS_AOE,
		_11_BOSS_DEAD,
		_12_INVENTORY_TAP,
		_13_EQUIP,
		_14_UPGRADE_TAP_INVENTORY,
		_15_ELEMENT_BUY,
		_16_UPGRADE_TAP,
		_17_UPGRADE_ANIMATION_SUCCESS
	}

	/// <summary>
	/// The tutorial's settings, part of the app configuration.
	/// </summary>
	[Serializable]
	[XmlType("Tutorial.Configuration")]
	public class Configuration : EntityConfiguration
	{
		/// <summary>
		/// Battle of the first dungeon (stage 1).
		/// </summary>
		public string firstBattleId = string.Empty;
		/// <summary>
		/// Battle of the boss dungeon (stage 4).
		/// </summary>
		public string secondBattleId = string.Empty;
		/// <summary>
		/// Room the heroes run to when the first dungeon ends.
		/// </summary>
		public string firstEncounterOutroRoomId = string.Empty;
		/// <summary>
		/// Class of the hero the player starts with.
		/// </summary>
		public string heroFirstId = string.Empty;
		/// <summary>
		/// The hero rescued in the first dungeon, who joins the player when it is won.
		/// </summary>
		public Hero.Configuration heroForRescue = new Hero.Configuration();
		/// <summary>
		/// The hero bought in stage 2, with the party slot it takes.
		/// </summary>
		public Hero.Configuration heroPurchased = new Hero.Configuration();
		/// <summary>
		/// The hero who helps in the boss combat and joins the player after it.
		/// </summary>
		public Hero.Configuration heroForBossCombat = new Hero.Configuration();
		/// <summary>
		/// How far, squared, from the boss the helper's ability may be dropped and still count.
		/// </summary>
		public float bossCombatDeltaDropAbility;
		/// <summary>
		/// Effect of the meteor in the first dungeon.
		/// </summary>
		public string meteorFxId = string.Empty;
		/// <summary>
		/// Money given for the upgrade in stage 5: "hard", "soft" or a currency id, and its amount.
		/// </summary>
		public string upgradeRewardCurrency = "soft";
		public int upgradeRewardQuantity;
	}

	/// <summary>
	/// The stage being played.
	/// </summary>
	public Stage stage = Stage.STAGE_1_DUNGEON;

	/// <summary>
	/// The last stage whose goal has been reached.
	/// </summary>
	public Stage stageCompleted = Stage.NONE;

	/// <summary>
	/// Whether the dungeon's tutorial screens are still to be shown; cleared once they have been.
	/// </summary>
	public bool showDungeonPopup = true;

	public Tutorial()
	{
	}

	public Configuration GetCfg()
	{
		return cfg as Configuration;
	}

	/// <summary>
	/// Starts the tutorial from its first stage with the given settings.
	/// </summary>
	public override void Configure(EntityConfiguration cfg)
	{
		base.Configure(cfg);
		stage = Stage.STAGE_1_DUNGEON;
		stageCompleted = Stage.NONE;
		showDungeonPopup = true;
	}

	/// <summary>
	/// Marks the current stage's goal as reached.
	/// </summary>
	public void CompleteStage()
	{
		stageCompleted = stage;
	}

	/// <summary>
	/// Called before a stage starts. A stage whose goal was reached already, when the game was left
	/// before moving on, is not played again: play goes on with the stage after the completed one.
	/// </summary>
	public void ValidateStage(CoreContext core)
	{
		if ((int)stageCompleted >= (int)stage)
		{
			stage = (Stage)((int)stageCompleted + 1);
		}
	}

	/// <summary>
	/// Gives the player the hero a dungeon stage brings: the hero rescued in the first dungeon when
	/// that dungeon ends, and the boss combat's helper when the stage after the boss dungeon
	/// starts. A hero the player already has is not added twice.
	/// </summary>
	public void ChangeCore(CoreContext core)
	{
		switch (stage)
		{
			case Stage.STAGE_1_DUNGEON:
				GiveHero(core, GetCfg().heroForRescue);
				break;
			case Stage.STAGE_5_UI:
				GiveHero(core, GetCfg().heroForBossCombat);
				break;
		}
	}

	private void GiveHero(CoreContext core, Hero.Configuration heroCfg)
	{
		foreach (Hero owned in core.heroes)
		{
			if (owned.refId == heroCfg.refId)
				return;
		}

		Hero hero = new Hero();
		hero.Configure(heroCfg);
		core.entities.Add(hero);
		hero.ResetSkills();
		Hero.AddDefaulItems(hero.refId, core);
		core.RecalculatePartyLevel();
		core.app.saveFlags.Set(SaveManager.SaveType.Core);
	}
}
