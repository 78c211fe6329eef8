/*
 * Places an arrow token and a pointer trigger above a target token. Both are created on first use
 * and found again later by the tag equal to the pointer's id. Remove takes the arrow off the scene
 * and deletes both from the entity collection.
 */
using System.Xml.Serialization;
using UnityEngine;

public class MapPointer : MapEntity
{
    [System.Serializable]
    [XmlType("MapPointer.Configuration")]
    public new class Configuration : EntityConfiguration
    {
    }

    public void PutOnSpecifiedToken(MapContext ctx, Token targetToken)
    {
        // Both created entities carry this id as a tag and as their outer entity id, which is what
        // the lookups here and in Remove match on.
        var arrowToken = ctx.entities.FindEntityByTags<Token>(id);
        if (arrowToken == null)
        {
            arrowToken = new Token();
            arrowToken.Configure(new Token.Configuration()
            {
                id            = this.id + "_token",
                tags          = new string[] { this.id },
                outterEntityId = this.id,
                type          = Token.TokenType.SpawnedFromPrefab,
                prefabPath    = "Entities/Map/Items/ptp2_Arrow",
                location      = new Location()
                {
                    scale = 30.0f
                }
            });
            arrowToken.BindToScene();
            ctx.entities.Add(arrowToken);
        }

        // The arrow sits 1.5 times the target's radius above it; for example, radius 2 at y 10
        // gives y 13. It keeps the target's x, z and rotation.
        arrowToken.position = new Vector3(targetToken.position.x, targetToken.position.y + 3.0f * targetToken.GetRadius() / 2.0f, targetToken.position.z);
        arrowToken.rotation = targetToken.rotation;
        arrowToken.visible  = true;

        var pointerTrigger  = ctx.entities.FindEntityByTags<Trigger>(id);
        if (pointerTrigger == null)
        {
            pointerTrigger  = new Trigger();
            pointerTrigger.Configure(new Trigger.Configuration()
            {
                id              = this.id + "_trigger",
                tags            = new string[] { this.id, "Pointer" },
                outterEntityId  = this.id,
                location        = new Location()
            });
            ctx.entities.Add(pointerTrigger);
        }

        // The trigger's location is copied from the arrow after positioning, so the trigger
        // follows each move.
        pointerTrigger.GetCfg().location = new Location(arrowToken.GetLocation());
        pointerTrigger.enabled = true;
    }

    public void Remove(MapContext ctx)
    {
        var arrowToken = ctx.entities.FindEntityByTags<Token>(id);
        arrowToken.RemoveFromScene();
        ctx.entities.Remove(arrowToken);

        var pointerTrigger = ctx.entities.FindEntityByTags<Trigger>(id);
        pointerTrigger.enabled = false;
        ctx.entities.Remove(pointerTrigger);
    }
}
