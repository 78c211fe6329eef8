/*
 * Holds monster class data read from reference XML. After the base deserialization runs, it
 * collects every AbilityMonsterRef whose ownerId matches this id. It also turns the raw spawn and
 * extra model XML elements into parsed values through ActorXmlHelper.
 */
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System;

public class ClassMonsterRef : ClassRef {
	public float dispersion;
	public XmlElement loot; 
	public XmlElement spawn;
	public XmlElement aggroList;
	public XmlElement changePosition;
	public XmlElement abilities;
	public string texture;
	public XmlElement extraModels;
	public string rangeAttackPrefabName;
	public float rangeAttackVelocity;
	// int, 0-mob, 1-projectile, following mouse
	public int prjSelfGuided;
	
	public int mb;

	public List<AbilityMonsterRef> abilitiesRef;
	public List<ExtraModelData> extraModelsParsed;
	public SpawnScenario spawnScenario;
	public bool moveInArea;
	public bool breakMovingToRallyPoint;
	public Actor.State.ChangePositionConf changePositionConf;

	public ClassMonsterRef(string id):base(id) {
	}
	
	public override void OnDeserialized ()
	{
		base.OnDeserialized ();
		// The filter lambda captures this local string rather than reading the field.
		var refId_ = id; // ref to local!
		abilitiesRef = Reference.GetList<AbilityMonsterRef>()
			.Where(x=>x.ownerId == refId_).ToList();
		extraModelsParsed = ActorXmlHelper.ExtraModels(extraModels);
		spawnScenario = ActorXmlHelper.GetSpawnScenario(spawn);
		moveInArea = ActorXmlHelper.MoveInArea(spawn);
		breakMovingToRallyPoint = ActorXmlHelper.BreakMovingToRallyPoint(spawn);
		// disable change position sinse it's buggy
		changePositionConf = null;

		// Only a value of 1 in mb switches the health bar to the mini-boss type; any other value
		// keeps what the base set.
		if (mb == 1) {
			healthBar = HealthBar.Type.MONSTER_MINI_BOSS;
		}
	}
}
