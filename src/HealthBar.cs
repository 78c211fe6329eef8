/*
 * Creates a pooled health bar for a character, picks its prefab by bar type, binds it to the
 * dungeon and UI cameras, and feeds it the character's health as a ratio of its maximum.
 */
using UnityEngine;

public class HealthBar
{
    public enum Type
    {
        HERO,
        MONSTER,
        MONSTER_BOSS,
        MONSTER_MINI_BOSS
    }

    public enum ForcingMode
    {
        FORCE_SHOW,
        FORCE_HIDE,
        DONT_FORCE
    }

    private HealthBarController _barController;
    private GameObject _prefab;

    public HealthBar(DungeonContext ctx, GameObject parent, Type type)
    {
        DungeonCameraController camController = ctx.processes.Get<DungeonCameraController>();

        string prefabName = PrefabNameByType(type);
        _prefab = AssetBundlesUtils.LoadPrefab(App.dungeonPath + prefabName);

        GameObject barObj = GameObjectCache.Instantiate(_prefab);
        _barController = barObj.GetComponent<HealthBarController>();
        _barController.target = parent.transform;
        _barController.SetCameras(camController.mainCamera, ctx.app.uiCamera);
    }

    /// <summary>
    /// MONSTER and any type not listed here use the plain enemy bar.
    /// </summary>
    public static string PrefabNameByType(Type type)
    {
        switch (type)
        {
            case Type.HERO:
                return "FXs/Common/HB";
            case Type.MONSTER_BOSS:
                return "FXs/Common/HB_Boss";
            case Type.MONSTER_MINI_BOSS:
                return "FXs/Common/HB_Mini_Boss";
            default:
                return "FXs/Common/HB_Enemy";
        }
    }

    public void SetCharacterOffset(Vector3 offset)
    {
        _barController.offset = offset;
    }

    public void SetCharacterScale(float scaleFactor)
    {
        _barController.SetScale(scaleFactor);
    }

    public void Update(Actor.State st, Transform transform)
    {
        // The bar's value is hp divided by maxHP.
        float amount = st.hp / st.conf.maxHP;
        _barController.SetValue(amount);
    }

    public void ForceShow(ForcingMode mode)
    {
        _barController.ForceShow(mode);
    }

    /// <summary>
    /// Cameras are detached before the object goes back to the cache under its prefab, and both
    /// fields are nulled so a second call does nothing.
    /// </summary>
    public void Destroy()
    {
        if (null != _barController)
        {
            _barController.SetCameras(null, null);
            if (null != _prefab)
            {
                GameObjectCache.Destroy(_prefab, _barController.gameObject);
            }
        }
        _barController = null;
        _prefab = null;
    }
}
