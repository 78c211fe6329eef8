/*
 * Collects the configuration of every ConfigurationEditor on this object and its active
 * descendants, in hierarchy order, and saves the list to targetAssetPath through Factory.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigurationExporter : MonoBehaviour {

    public string targetAssetPath;

    public void Export() {
        Debug.Log(string.Format("EXPORTING {0} to {1}...", gameObject.name, targetAssetPath));

        Transform[] tt = transform.GetComponentsInChildren<Transform>();
        List<EntityConfiguration> cfgList = new List<EntityConfiguration>();
        foreach(Transform node in tt) {
            ConfigurationEditor ed = node.gameObject.GetComponent<ConfigurationEditor>();
            if(ed!=null) {
                // Each call may rewrite randomized ids, so repeated exports can produce different
                // ids.
                cfgList.Add(ed.GetConfigurationForSerialize());
            }
        }
        Factory.SaveEntityConfigurationList(cfgList, targetAssetPath);
    }
}
