/*
 * Base for scene components that turn their inspector settings into an EntityConfiguration for
 * export. Subclasses set the id through SetupEntityId, then tags and outer id through
 * SetupTagsAndOutterEntityId, then fill their own fields. The helpers find property editors inside
 * the gizmo sphere and order them by world x.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ConfigurationEditor : MonoBehaviour {

    /// <summary>
    /// These settings are kept on the component, and SetupEntityId may rewrite id, so the chosen
    /// value stays in the scene.
    /// </summary>
    [Serializable]
    public class EntityId {
        public enum Source {
            UseSpecifiedId,
            UseObjectName,
            RandomizeOnExport
        }
        public string id = "<random>";
        public Source source = Source.RandomizeOnExport;
    }

    // in-editor properties

    public EntityId entityId = new EntityId();

    /// <summary>
    /// UseObjectName takes the object name, passing it to LangUtils.ExtractSubtringInBrackets when
    /// it contains "[", and blanks the stored id.
    /// </summary>
    protected void SetupEntityId(EntityConfiguration cfg, string prefix) {
        if(entityId.source == EntityId.Source.UseObjectName) {
            if(gameObject.name.Contains("[")) {
                cfg.id = LangUtils.ExtractSubtringInBrackets(gameObject.name, "[", "]");
            } else {
                cfg.id = gameObject.name;
            }
            entityId.id = string.Empty;
            return;
        }
        if(entityId.source == EntityId.Source.UseSpecifiedId) {
            // A stored id containing "<", like the default "<random>", is replaced once by the
            // prefix plus a number in 1000000..9999998 and kept, so later exports reuse it.
            if(entityId.id.Contains("<")) {
                entityId.id = prefix + UnityEngine.Random.Range(1000000, 9999999);
            }
            cfg.id = entityId.id;
        }
        if(entityId.source == EntityId.Source.RandomizeOnExport) {
            // Every call draws a new number, so two exports give different ids, each the prefix
            // plus seven digits.
            entityId.id = "<random>";
            cfg.id = prefix + UnityEngine.Random.Range(1000000, 9999999);
        }
    }

    // Support methods

    protected float GetZOrder() {
        return transform.position.x;
    }
    protected float GetZOrder(ConfigurationPropertyEditor prop) {
        return prop.transform.position.x;
    }
    protected void SortPropertiesByZOrder(List<ConfigurationPropertyEditor> list) {
        // Sorts by ascending x; equal x values compare as 0, and List.Sort does not keep their
        // prior order.
        list.Sort(delegate (ConfigurationPropertyEditor i1, ConfigurationPropertyEditor i2) {
            float z1 = GetZOrder(i1);
            float z2 = GetZOrder(i2);
            if(z1 < z2) {
                return -1;
            }
            if(z1 > z2) {
                return 1;
            }
            return 0;
        });
    }
    protected List<ConfigurationPropertyEditor> GetPropertiesInsideGizmoSortedByZOrder() {
        float gizmoR = GetVisibleGizmoRadius();
        Vector3 my = transform.position;

        // Scans every property editor in the scene, not only children, and keeps those strictly
        // nearer than the radius, so overlapping gizmos can share one.
        UnityEngine.Object[] pp = FindSceneObjectsOfType(typeof(ConfigurationPropertyEditor));
        List<ConfigurationPropertyEditor> props = new List<ConfigurationPropertyEditor>();
        foreach(ConfigurationPropertyEditor prop in pp) {
            if(Vector3.Distance(prop.transform.position, my) < gizmoR) {
                props.Add(prop);
            }
        }
        SortPropertiesByZOrder(props);
        return props;
    }
    /// <summary>
    /// Throws if this object has no EntityGizmo; localScale.x 4 and GizmoScale 1 give a radius of
    /// 2.
    /// </summary>
    protected float GetVisibleGizmoRadius() {
        //	radius must be 2 times smaller because specified bounds has dimensions
        return transform.localScale.x * GetComponent<EntityGizmo>().GizmoScale / 2f;
    }

    protected string GetPrefabPath(string assetName) {
        return null;
    }

    protected void SetupTagsAndOutterEntityId(EntityConfiguration cfg) {
        cfg.tags = EditorUtils.GetAllTagsUpward(transform);
        cfg.outterEntityId = EditorUtils.GetOutterEntityId(transform);
    }

    // Configuration

    public abstract EntityConfiguration GetConfigurationForSerialize();
}
