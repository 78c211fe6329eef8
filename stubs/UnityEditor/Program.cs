// Stands in for the Unity editor, the host that runs the level-design markers: it does a designer's part in a scene
// (places a region with a city, an encounter with its trigger, and a dungeon room with an area and a combat with two
// waves, each a marker with its *Editor component), presses export (ConfigurationExporter.Export) to FILE, then loads
// FILE back with the game's Factory and prints each entity the game makes from it. Nothing is played.
//   UnityEditor FILE.xml
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length != 1 || !args[0].EndsWith(".xml"))
		{
			Console.Error.WriteLine("usage: UnityEditor FILE.xml");
			return 2;
		}
		string file = Path.GetFullPath(args[0]);
		Directory.CreateDirectory(Path.GetDirectoryName(file));

		// the scene: the exporter on its root object, the markers below it, ids in "[...]" as designers name them
		ConfigurationExporter exporter = new GameObject("demo_scene").AddComponent<ConfigurationExporter>();
		MapRegionEditor region = Marker<MapRegionEditor>("Region [north]", exporter.transform, Vector3.zero, 0);
		region.entityCfg = new MapRegion.Configuration();
		MapCityEditor city = Marker<MapCityEditor>("City [north_city]", region.transform, Vector3.zero, 0);
		city.entityCfg = new MapCity.Configuration();
		city.entityCfg.cityCaption = new Zenmetor.Localization.LocalizedString() { key = "IDS_CITY_1" };
		MapEncounterEditor encounter = Marker<MapEncounterEditor>("Encounter [wolves]", exporter.transform, Vector3.zero, 0);
		encounter.entityCfg = new MapEncounter.Configuration() { battleId = "tutorial_battle_2" };
		TriggerEditor trigger = Marker<TriggerEditor>("Trigger [wolves_trigger]", encounter.transform, new Vector3(10, 0, 5), 3);
		trigger.entityCfg = new Trigger.Configuration();
		DungeonRoomEditor room = Marker<DungeonRoomEditor>("Room [hall]", exporter.transform, Vector3.zero, 0);
		room.entityCfg = new DungeonRoom.Configuration();
		AreaEditor area = Marker<AreaEditor>("Area [exit]", room.transform, new Vector3(30, 0, 0), 2);
		area.entityCfg = new Area.Configuration();
		CombatStageEditor combat = Marker<CombatStageEditor>("Combat [hall_fight]", room.transform, new Vector3(20, 0, 0), 4);
		combat.entityCfg = new CombatStage.Configuration();
		// two waves inside the combat marker's gizmo (radius 2), which takes them in x order
		Wave(21, 4);
		Wave(19, 2);

		exporter.targetAssetPath = file;
		exporter.Export();

		// the game reads a configuration list by its name under App.configsPath; this file's name is its path from there
		string configs = Path.Combine(EngineHost.AssetsRoot, App.configsPath);
		string name = Path.GetRelativePath(configs, file.Substring(0, file.Length - ".xml".Length));
		List<EntityConfiguration> list;
		Factory.LoadEntityConfigurationList(out list, name);
		Console.Out.WriteLine("loaded " + list.Count + " configurations from " + file);
		foreach (EntityConfiguration cfg in list)
		{
			Entity entity = Factory.CreateEntityByConfiguration(cfg);
			string line = entity.GetType().Name + " \"" + entity.id + "\"";
			if (!string.IsNullOrEmpty(entity.outterEntityId)) line += " in \"" + entity.outterEntityId + "\"";
			line += ", tags: " + string.Join(", ", entity.tags);
			Area.Configuration areaCfg = entity.cfg as Area.Configuration;
			if (areaCfg != null) line += ", at " + areaCfg.location.position + " radius " + areaCfg.location.scale;
			CombatStage.Configuration combatCfg = entity.cfg as CombatStage.Configuration;
			if (combatCfg != null)
				line += ", order " + combatCfg.zOrderInQueue + ", waves' monstersMax: " + string.Join(", ", Array.ConvertAll(combatCfg.waves, w => w.monstersMax));
			Console.Out.WriteLine("  " + line);
		}
		return 0;
	}

	// a marker as the editor places one: an object under its parent, with a gizmo when it has a radius, and its editor
	static T Marker<T>(string name, Transform parent, Vector3 position, float gizmo) where T : ConfigurationEditor
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		if (gizmo > 0) go.AddComponent<EntityGizmo>().GizmoScale = gizmo;
		T editor = go.AddComponent<T>();
		editor.entityId.source = ConfigurationEditor.EntityId.Source.UseObjectName;
		return editor;
	}

	static void Wave(float x, int monstersMax)
	{
		GameObject go = new GameObject("Wave");
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<CombatStage_WaveEditor>().cfg = new CombatStage.Spawn() { monstersMax = monstersMax };
	}
}
