/*
 * Previews item prefabs on a character. Start builds a DummyMgr over this transform and attaches
 * each assigned prefab to its matching dummy slot, and SetModel keeps one instance per slot.
 */
using UnityEngine;
using System.Collections.Generic;

[UnityEngine.AddComponentMenu("EpicHeroes/ItemViewer")]
public class ItemViewer : MonoBehaviour {

    public DummyMgr dummies {
        get;
        private set;
    }

    public GameObject off_hand;
    public GameObject main_hand;
    public GameObject arrow_place;
    public GameObject quiver_place;

    Dictionary<DummyMgr.Type, GameObject> _extraModels = new Dictionary<DummyMgr.Type, GameObject>();

    private void Start() {
        Time.timeScale = 1;
        dummies = new DummyMgr(this.transform);

        if (null != off_hand) {
            SetModel(off_hand, DummyMgr.Type.OFF_HAND);
        }
        if (null != main_hand) {
            SetModel(main_hand, DummyMgr.Type.MAIN_HAND);
        }
        if (null != arrow_place) {
            SetModel(arrow_place, DummyMgr.Type.ARROW);
        }
        if (null != quiver_place) {
            SetModel(quiver_place, DummyMgr.Type.QUIVER);
        }
    }

    /// <summary>
    /// Needs Start to have run, since dummies is null before it. Any existing instance in the slot
    /// is destroyed at once, and the new one is named "Item" plus the enum name, such as
    /// "ItemMAIN_HAND".
    /// </summary>
    public void SetModel(GameObject prefab, DummyMgr.Type type) {
        if (_extraModels.ContainsKey(type) && _extraModels[type] != null) {
            DestroyImmediate(_extraModels[type]);
            _extraModels[type] = null;
        }

        _extraModels[type] = UnityUtils.InstantiatePrefabAsChild(dummies.Get(type).gameObject, prefab, 
                                                                 "Item" + type);
    }


}
