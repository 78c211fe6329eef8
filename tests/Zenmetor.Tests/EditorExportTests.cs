/*
 * Builds level-design markers as GameObjects, exports them through ConfigurationExporter to an XML
 * file and reads it back with Factory, checking the ids, tags, positions and combat waves of the
 * configurations and the entities they create. A second test puts a CheatUI button under the UI
 * camera, taps it and reads the dialog it opens.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Level-design markers exported by ConfigurationExporter (the editor's export) and read back by the game's Factory;
// a cheat button, which only debug builds place, tapped as a player would.
public class EditorExportTests : EngineTest
{
	/// <summary>
	/// Creates a named GameObject under the parent at a world position and adds T; a positive gizmo
	/// also adds an EntityGizmo of that scale.
	/// </summary>
	static T Marker<T>(string name, GameObject parent, Vector3 position, float gizmo = 0) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = position;
		if (gizmo > 0) go.AddComponent<EntityGizmo>().GizmoScale = gizmo;
		return go.AddComponent<T>();
	}

	[Fact]
	public void MarkersInASceneExportToAConfigurationListThatLoadsBackAsTheSameEntities()
	{
		ConfigurationExporter exporter = Marker<ConfigurationExporter>("test_scene", null, Vector3.zero);
		// The room takes its id from its object name; the text in brackets, room1, is what comes
		// back.
		DungeonRoomEditor room = Marker<DungeonRoomEditor>("Room [room1]", exporter.gameObject, Vector3.zero);
		room.entityCfg = new DungeonRoom.Configuration();
		room.entityId.source = ConfigurationEditor.EntityId.Source.UseObjectName;
		// The name in braces becomes a tag, and the parent room adds its own: the expected tags
		// are heroes and room1.
		SpawnEditor spawn = Marker<SpawnEditor>("Spawn {heroes}", room.gameObject, new Vector3(3, 0, 4), 2);
		spawn.entityCfg = new Spawn.Configuration();
		// A placeholder id: after the export the marker holds a generated id starting with spawn_,
		// the same one written to the configuration.
		spawn.entityId = new ConfigurationEditor.EntityId() { id = "<set me>", source = ConfigurationEditor.EntityId.Source.UseSpecifiedId };
		CombatStageEditor combat = Marker<CombatStageEditor>("Combat", room.gameObject, new Vector3(20, 0, 0), 4);
		combat.entityCfg = new CombatStage.Configuration();
		// waves inside the combat marker's gizmo, in x order; one outside it
		Marker<CombatStage_WaveEditor>("late", null, new Vector3(21, 0, 0)).cfg = new CombatStage.Spawn() { monstersMax = 5 };
		Marker<CombatStage_WaveEditor>("early", null, new Vector3(19, 0, 0)).cfg = new CombatStage.Spawn() { monstersMax = 3 };
		// At x 40 this wave is 20 away from the combat marker at x 20, so its monstersMax of 9
		// must not appear.
		Marker<CombatStage_WaveEditor>("far", null, new Vector3(40, 0, 0)).cfg = new CombatStage.Spawn() { monstersMax = 9 };
		// An inactive area marker; the count of three below shows it is left out of the export.
		Marker<AreaEditor>("Off", exporter.gameObject, Vector3.zero, 1).gameObject.active = false;

		// exported where the game looks first for a downloaded config of this build
		exporter.targetAssetPath = Path.Combine(StorageManager.TemporaryCachePath, "test_scene_" + Zenmetor.UnityBuildSystem.BuildInfo.buildTag + ".xml");
		exporter.Export();
		List<EntityConfiguration> list;
		Factory.LoadEntityConfigurationList(out list, "test_scene");

		// Room, spawn and combat stage, in hierarchy order.
		Assert.Equal(3, list.Count);
		Assert.Equal("room1", list[0].id);
		Spawn.Configuration spawnCfg = Assert.IsType<Spawn.Configuration>(list[1]);
		Assert.StartsWith("spawn_", spawnCfg.id);
		Assert.Equal(spawn.entityId.id, spawnCfg.id);
		Assert.Equal(new[] { "heroes", "room1" }, spawnCfg.tags);
		Assert.Equal(new Vector3(3, 0, 4), spawnCfg.location.position);
		Assert.Equal(1f, spawnCfg.location.scale);
		CombatStage.Configuration combatCfg = Assert.IsType<CombatStage.Configuration>(list[2]);
		// Early (x 19) comes before late (x 21) although it was created after it: waves are
		// ordered by x.
		Assert.Equal(new[] { 3, 5 }, System.Array.ConvertAll(combatCfg.waves, w => w.monstersMax));
		// The combat marker's x position, 20, becomes its zOrderInQueue.
		Assert.Equal(20f, combatCfg.zOrderInQueue);

		// The exported configuration builds a live entity with the same id and position.
		Spawn entity = Assert.IsType<Spawn>(Factory.CreateEntityByConfiguration(spawnCfg));
		Assert.Equal(spawnCfg.id, entity.id);
		Assert.Equal(spawnCfg.location.position, entity.GetCfg().location.position);
		Assert.IsType<DungeonRoom>(Factory.CreateEntityByConfiguration(list[0]));
	}

	[Fact]
	public void AboutEncounterCheatTappedShowsTheBuildAndTheBattle()
	{
		// as the debug HUD's options panel adds it: a button on the UI camera with CheatUI
		App app = StartGame(a => a.dungeonCtx.started);
		GameObject go = new GameObject("CheatButton");
		// On the UI layer, parented to the UI camera and 100 in front of it, so a tap through that
		// camera lands on its 80 by 80 button.
		go.layer = UIContext.UI_LAYER_ID;
		go.transform.parent = app.uiCamera.transform;
		go.transform.localPosition = new Vector3(0, 0, 100);
		go.AddComponent<UIButton>().width = go.GetComponent<UIButton>().height = 80;
		CheatUI cheat = go.AddComponent<CheatUI>();
		cheat.type = CheatType.ABOUT_ENCOUNTER;
		GameObject options = new GameObject("Options");
		options.AddComponent<UIButton>();
		cheat.optionButton = options.AddComponent<OptionButton>();
		// Two frames so the new components have run before the tap.
		Frames(2);
		Tap(go.transform, 3);

		StandardDialog dialog = Shown<StandardDialog>();
		Assert.Equal("Encounter Info", dialog.titleText.Text);
		// Only the text up to the encounter is fixed, so the rest is not compared.
		Assert.StartsWith("build tag: local DC tag: \nscene: dungeon_tutorial encounter: ", dialog.mainText.Text);
	}
}
