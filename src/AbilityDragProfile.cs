/*
 * Immutable pair of a drag prefab and a radius, both set once through the constructor.
 */
using UnityEngine;

public class AbilityDragProfile
{
    public AbilityDragProfile(GameObject dragPrefab, float radius)
    {
        this.dragPrefab = dragPrefab;
        this.radius = radius;
    }
    
    public GameObject dragPrefab { get; private set; }
    public float radius { get; private set; }
}
