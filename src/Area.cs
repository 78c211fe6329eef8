/*
 * Entity describing a circular area on the XZ plane, whose centre and radius come from the
 * location in its Area.Configuration.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class Area : Entity
{
    public Area()
    {
    }

    public Area.Configuration GetCfg()
    {
        // Returns null when cfg is unset or is not an Area.Configuration.
        return this.cfg as Area.Configuration;
    }

    /// <summary>
    /// Gets a random point within the area
    /// </summary>
    public Vector3 GetRandomPointInAreaV3()
    {
        Vector3 areaPos = GetCfg().location.position;
        float areaSize = GetCfg().location.scale;
        // Example: position (10, 2, 5), scale 3 and unit-circle sample (0.5, -0.2) give (11.5, 2,
        // 4.4); y stays at the area's height.
        var randomInRange = UnityEngine.Random.insideUnitCircle * areaSize;
        return new Vector3(areaPos.x + randomInRange.x, areaPos.y, areaPos.z + randomInRange.y);
    }

    public Vector2 GetRandomPointInAreaV2()
    {
        var pos = GetRandomPointInAreaV3();
        // Keeps x and z, so the 2D point lies on the ground plane.
        return new Vector2(pos.x, pos.z);
    }

    [Serializable]
    [XmlType("Area.Configuration")]
    public class Configuration : EntityConfiguration
    {
        [HideInInspector]
        public Location location;

        public Configuration()
        {
        }
    }

}
