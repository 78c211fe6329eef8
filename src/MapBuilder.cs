/*
 * Builds the map's entity list from configuration and merges saved state into it. Configurations
 * load once into the context. Each rebuild creates a fresh entity per configuration, places the
 * hero at its tag-linked token, replaces ctx.entities and calls Handle_MapEntitiesReload. Saving
 * keeps only entities marked shouldSerialize, after copying the hero token's position into the
 * hero. Loading rebuilds the defaults, then applies each saved entity's state to the default
 * entity with the same id and type.
 */
using System.Collections.Generic;
using System.Linq;

public static class MapBuilder
{
    public static void InitializeMapEntities(MapContext ctx)
    {
        SetDefaultMapEntities(ctx);
    }

    public static void SetDefaultMapEntities(MapContext ctx)
    {
        // Replaces ctx.entities outright; ctx.configurations must already be loaded, since
        // iterating a null list throws.
        BuildDefaultMapEntitiesFromConfiguration(ctx.configurations, out ctx.entities);
        ctx.Handle_MapEntitiesReload();
    }

    public static bool ConfigurateEntities(MapContext ctx, List<Entity> entities)
    {
        ApplyMapSave(ctx, entities);
        // Always reports success; ApplyMapSave returns no failure result to pass on.
        return true;
    }

    public static void LoadMapConfiguration(MapContext ctx)
    {
        // Configuration is loaded only once per context; later calls keep the existing list.
        if (ctx.configurations == null)
        {
            LoadMapConfiguration(out ctx.configurations);
        }
    }

    public static void GetMapSave(MapContext ctx, out List<Entity> mapSave)
    {
        BuildMapSerializationEntityList(ctx.entities, out mapSave);
    }

    public static void ApplyMapSave(MapContext ctx, List<Entity> mapSave)
    {
        // Saved state is not applied to the live list. A fresh default list is built and patched,
        // so entities absent from the save keep their configured defaults.
        BuildDefaultMapEntitiesFromConfiguration(ctx.configurations, out ctx.entities);
        CommitDeserializedMapEntitiesToDefaultMapEntities(ctx.entities, mapSave, ctx.configurations);
        ctx.Handle_MapEntitiesReload();
    }

    private static void LoadMapConfiguration(out List<EntityConfiguration> mapConfiguration)
    {
        Factory.LoadEntityConfigurationList(out mapConfiguration, "map");
    }

    private static void BuildDefaultMapEntitiesFromConfiguration(List<EntityConfiguration> mapConfiguration, out EntityList defaultMapEntities)
    {
        defaultMapEntities = new EntityList();

        foreach (var cfg in mapConfiguration)
        {
            defaultMapEntities.Add(Factory.CreateEntityByConfiguration(cfg));
        }

        // The hero's starting position comes from its token, found by the hero id tag.
        MapHero hero = defaultMapEntities.Get<MapHero>();
        Token heroToken = defaultMapEntities.FindEntityByTags<Token>(new string[]{hero.id});
        hero.position = heroToken.position;
    }

    private static void BuildMapSerializationEntityList(EntityList currentMapEntities, out List<Entity> mapEntitiesForSerialization)
    {
        mapEntitiesForSerialization = new List<Entity>();

        foreach (var entity in currentMapEntities.GetAll())
        {
            // Entities whose shouldSerialize flag is false are left out of the save.
            if (!entity.shouldSerialize) continue;

            MapHero hero = entity as MapHero;

            if (hero != null)
            {
                Token heroToken = currentMapEntities.FindEntityByTags<Token>(new string[]{hero.id});
                if (heroToken != null)
                {
                    // Copies the token position into the hero so the saved hero holds where it
                    // stands; Handle_MapEntitiesReload copies it back to the token after loading.
                    hero.position = heroToken.position;
                }
            }

            mapEntitiesForSerialization.Add(entity);
        }
    }

    private static void CommitDeserializedMapEntitiesToDefaultMapEntities(EntityList defaultMapEntities, List<Entity> deserializedMapEntities, List<EntityConfiguration> mapConfiguration)
    {
        Entity deserializedEntity;

        foreach (var anEntity in deserializedMapEntities)
        {
            deserializedEntity = anEntity;

            EntityConfiguration entityConfiguration = FindMapEntityConfiguration(deserializedEntity, mapConfiguration);

            if (entityConfiguration != null)
            {
                // The saved entity is bound to its matching configuration before its state is
                // applied; without a match, it is applied unbound.
                deserializedEntity.BindConfiguration(entityConfiguration);
            }

            // Matches on both id and runtime type, so entities of different types sharing an id
            // stay apart; a saved entity with no match changes nothing.
            var currentEntity = defaultMapEntities.GetAll().FirstOrDefault(i => i.id == deserializedEntity.id && i.GetType() == deserializedEntity.GetType());
            if (currentEntity != null)
            {
                currentEntity.ApplyState(deserializedEntity);
            }
        }
    }

    private static EntityConfiguration FindMapEntityConfiguration(Entity entity, List<EntityConfiguration> mapConfiguration)
    {
        var cfgDict = Factory.ConfigurationsDictionary();
        // The dictionary maps configuration types to entity types; a configuration matches when
        // its id equals the entity's and its mapped type is exactly the entity's type.
        return mapConfiguration.FirstOrDefault(i => i.id == entity.id && cfgDict[i.GetType()] == entity.GetType());
    }
}
