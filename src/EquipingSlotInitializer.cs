using UnityEngine;


/// <summary>
/// This component initializes an EquipingSlot component.
/// It should has EquipingSlot's prefab as a child to be setted up at child.
/// Attached script: _project/Prefabs/EquipingSlotInitializer
/// </summary>
public class EquipingSlotInitializer : MonoBehaviour
{
    private EquipingSlot _equipingSlot;

    /// <summary>
    /// Type of a GUI slot.
    /// </summary>
    public ItemSlotGUI guiSlot = ItemSlotGUI.NONE;

    /// <summary>
    /// Returns attached EquipingSlot component.
    /// </summary>
    public EquipingSlot GetSlot()
    {
        return _equipingSlot;
    }

    /// <summary>
    /// The slot is created in Awake, so GetSlot returns null until this object has awoken.
    /// </summary>
    void Awake()
    {
        GameObject obj = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "EquipingSlot");
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        _equipingSlot = obj.GetComponent<EquipingSlot>();
        // guiSlot is copied once. Changing it on the initializer afterwards does not update the
        // slot.
        _equipingSlot.guiSlot = guiSlot;
        return;
    }
}
