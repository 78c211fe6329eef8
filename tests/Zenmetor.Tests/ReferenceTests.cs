/*
 * Builds the shipped reference before each test through the constructor. Every BattleRef's
 * encounter id must be found among the entities made from its scene's _scene and _encounters
 * lists, and Factory must refuse a bare EntityConfiguration.
 */
using System;
using System.Collections.Generic;
using Xunit;

// The shipped reference data (Assets/Configs/TextAssets/reference*.xml) and the configurations built on it.
public class ReferenceTests : EngineTest
{
	public ReferenceTests()
	{
		BuildReference();
	}

	[Fact]
	public void EveryBattleFindsItsEncounterAmongItsSceneConfigurations()
	{
		foreach (BattleRef battle in Reference.GetList<BattleRef>())
		{
			EntityList entities = new EntityList();
			foreach (string part in new[] { "_scene", "_encounters" })
			{
				List<EntityConfiguration> list;
				Factory.LoadEntityConfigurationList(out list, battle.sceneId + part);
				foreach (EntityConfiguration cfg in list)
					entities.Add(Factory.CreateEntityByConfiguration(cfg));
			}
			Assert.NotNull(entities.Get<DungeonEncounter>(battle.encounterId));
		}
	}

	[Fact]
	public void ConfigurationOfNoEntityClassIsRejected()
	{
		Assert.Throws<Exception>(() => Factory.CreateEntityByConfiguration(new EntityConfiguration()));
	}
}
