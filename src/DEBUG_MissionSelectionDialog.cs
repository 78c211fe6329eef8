/*
 * Debug dialog with one button per mission in a scroll list. ShowDialog opens the dialog by prefab
 * name and parents it under the UI camera. For each mission it wraps a button prefab in a list
 * item container, moves it to the UI layer, ties it to the scroll list and adds it to buttons. It
 * then builds one DialogButtonData per mission, in the same order, from the mission id and its
 * Easy battles title, and passes them to Initialize.
 */
using System.Collections.Generic;

using UnityEngine;

public class DEBUG_MissionSelectionDialog : AbstractClosableButtonsDialog
{
    private UIScrollList _scrollList;

    public UIScrollList ScrollList { get { return _scrollList; } }

    protected override string GetPrefabName() { return "DEBUG_MissionSelectionDialog"; }

    protected override void Awake()
    {
        base.Awake();
        // Found in Awake, before ShowDialog's loop adds items to it.
        this._scrollList = this.GetComponentInChildren<UIScrollList>();
    }

    public static DEBUG_MissionSelectionDialog ShowDialog(App app, IList<Mission> missions)
    {
        DEBUG_MissionSelectionDialog result = AbstractDialog.ShowDialog(app, "DEBUG_MissionSelectionDialog") as DEBUG_MissionSelectionDialog;
        result.transform.parent = app.uiCamera.transform;

        for (int missionId = 0; missionId < missions.Count; missionId++)
        {
            GameObject dialogButtonObj = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "DEBUG_DialogButton");
            GameObject listItemContainer = new GameObject("missionButtonContainer");
            UIListItemContainer scrollItem = listItemContainer.AddComponent<UIListItemContainer>();
            dialogButtonObj.transform.parent = scrollItem.transform;
            // Each button is shifted sideways by a random whole number from -50 to 49.
            dialogButtonObj.transform.localPosition = new Vector3(UnityEngine.Random.Range(-50, 50), 0, 0);
            scrollItem.ScanChildren();
            result._scrollList.AddItem(scrollItem);

            result.buttons.Add(dialogButtonObj.GetComponent<DialogButton>());

            dialogButtonObj.layer = UIContext.UI_LAYER_ID;
            dialogButtonObj.GetComponentInChildren<SpriteText>().gameObject.layer = UIContext.UI_LAYER_ID;

            dialogButtonObj.GetComponent<ButtonProcessor>().SetScrollList(result.ScrollList);
            
        }
        // Run once, after all items have been added.
        result._scrollList.UpdateCamera();

        List<DialogButtonData> dialogButtonDatas = new List<DialogButtonData>();
        foreach (var mission in missions)
        {
            dialogButtonDatas.Add(new DialogButtonData(mission.reference.id, mission.Battles(MissionDifficulty.Easy, false).title));
        }

        result.Initialize(dialogButtonDatas);

        return result;
    }
}
