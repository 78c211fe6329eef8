/*
 * Switches a whole hierarchy off while remembering each object's own active flag. Freez records
 * every child's flag in activityMap and deactivates them all; Unfreez writes the flags back and
 * empties the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class Freezer : MonoBehaviour
{
    private Dictionary<GameObject, bool> activityMap = new Dictionary<GameObject, bool>();
    
    private bool _freezed = true;
    public bool freezed
    {
        get
        {
            return _freezed;
        }
        set
        {
            if (value)
            {
                Freez();
            }
            else
            {
                Unfreez();
            }
        }
    }

    public void Unfreez()
    {
        foreach (var pair in activityMap)
        {
            if (pair.Key != null)
            {
                // Objects destroyed while frozen compare equal to null and are skipped.
                pair.Key.active = pair.Value;
            }
        }
        activityMap.Clear();

        _freezed = false;
    }

    public void Freez()
    {
        // remember state of children and freez them
        var tramsforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (var tm in tramsforms)
        {
            var go = tm.gameObject;
            // Flags are read before the recursive deactivate, so children that were already off
            // stay off after Unfreez.
            activityMap[go] = go.active;
        }
        gameObject.SetActiveRecursively(false);

        _freezed = true;
    }
}
