using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A fight in the current room: pre-spawned monsters, waves one after another, custom waves for the
/// scripted combats, and an optional boss.
/// </summary>
public class CombatStage : DungeonStage
{
    [System.Serializable]
    [XmlType("CombatStage.Configuration")]
    public new class Configuration : DungeonStage.Configuration
    {
        [UnityEngine.HideInInspector]
        public Spawn[] preSpawns = new Spawn[0];
        [UnityEngine.HideInInspector]
        public Spawn[] waves = new Spawn[0];
        [UnityEngine.HideInInspector]
        public Spawn[] customWaves = new Spawn[0];
        [UnityEngine.HideInInspector]
        public Boss boss;
        [UnityEngine.HideInInspector]
        public Loot loot;
        [UnityEngine.HideInInspector]
        public DungeonTutorial tutorial;

        /// <summary>
        /// Pre-spawned monsters stay in place until one of them is hurt.
        /// </summary>
        public bool prespawnedMonstersWaitInjuring;
    }

    /// <summary>
    /// A group of monsters: monstersMin to monstersMax-1 of them, taken in turn from the
    /// comma-separated monstersEssential ids, at the room's spawn points tagged spawnPoint.
    /// </summary>
    [System.Serializable]
    [XmlType("CombatStage.Spawn")]
    public class Spawn
    {
        public enum Objective
        {
            ClearRoom,
            TimeLimit
        }

        /// <summary>
        /// Names a custom wave, for example "prespawn".
        /// </summary>
        public List<string> tags = new List<string>();

        public string monstersEssential = string.Empty;
        public int monstersMin = 1;
        public int monstersMax = 2;

        /// <summary>
        /// Spawn point tag in the room: "Default", "Random" or a tag of the room's spawns.
        /// </summary>
        public string spawnPoint = "Default";

        public Objective objective = Objective.ClearRoom;

        /// <summary>
        /// Seconds for TimeLimit.
        /// </summary>
        public string objectiveParam = string.Empty;

        public float delayBeforeSec;
        public float minDelaySec;
        public float maxDelaySec;

        /// <summary>
        /// Rolled once per dungeon from monstersEssential and the amount range.
        /// </summary>
        [XmlIgnore]
        [System.NonSerialized]
        public string[] monsterIds = new string[0];
    }

    [System.Serializable]
    [XmlType("CombatStage.Boss")]
    public class Boss
    {
        public string bossId = string.Empty;
        public bool preSpawn;

        /// <summary>
        /// Ability ids the scripted combats cast, in the order each combat expects.
        /// </summary>
        public string[] customAbilities = new string[0];

        /// <summary>
        /// Seconds of each boss phase, in the order each combat expects.
        /// </summary>
        public float[] stageDurations = new float[0];
        public int enragePeriod;
    }

    [System.Serializable]
    [XmlType("CombatStage.Loot")]
    public class Loot
    {
    }

    /// <summary>
    /// Marks the combat as the scripted tutorial combat of the given tutorial stage.
    /// </summary>
    [System.Serializable]
    [XmlType("CombatStage.DungeonTutorial")]
    public class DungeonTutorial
    {
        public Tutorial.Stage stage;
        public Tutorial.DungeonStage dungeonStage;
    }

    public new Configuration GetCfg()
    {
        return this.cfg as Configuration;
    }
}
