/*
 * Base type for the markers that CombatStageEditor finds by their distance from its gizmo.
 */
using UnityEngine;

public class ConfigurationPropertyEditor : MonoBehaviour {

}
