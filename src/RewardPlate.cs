/*
 * A selectable plate showing one mission difficulty's skull and its rewards. SetContent picks the
 * skull animation and shows a lock when the difficulty is more than one step past the passed one.
 * It then fills the aligner with two item views and a currency item. Presses are forwarded through
 * OnPlatePressed with the plate itself.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

public class RewardPlate : MonoBehaviour
{
    public event Action<RewardPlate> OnPlatePressed;

    public UISpritesAlligner rewardAlligner;
    public PackedSprite skull;
    public GameObject scullLock;
    public GameObject selection;
    public MissionDifficulty selfDifficulty { get; private set; }

    public bool selfIsElite { get; private set; }

    /// <summary>
    /// Starts as true so the first selected = false in SetContent really changes the value and
    /// hides the selection object. The setter ignores assignments equal to the current value.
    /// </summary>
    private bool _selected = true;
    public bool selected
    {
        get { return _selected; }
        set
        {
            if (_selected != value)
            {
                _selected = value;
                UnityUtils.SetVisible(selection, value);
            }
        }
    }

    private static float _itemScale = 0.75f;

    public void SetContent(MissionDifficulty selfDifficulty, MissionDifficulty passedDifficulty, bool isElite, List<string> lootIds, int money, bool isHC)
    {
        selected = false;
        this.selfDifficulty = selfDifficulty;
        this.selfIsElite = isElite;

        // The animation index is the difficulty value, plus 3 for elite, so an elite plate at
        // difficulty 1 plays animation 4.
        int animBaseSetIndex = (int)selfDifficulty + (isElite ? 3 : 0);
        skull.PlayAnim(animBaseSetIndex);

        // The lock shows when the difficulty is two or more above the passed one. With passed 0,
        // difficulty 2 is locked and difficulty 1 is not.
        UnityUtils.SetVisible(scullLock, (int)selfDifficulty - (int)passedDifficulty > 1);

        // Difficulties already passed show two question-mark views. Unpassed ones show a star and
        // the first loot id, so lootIds needs at least one entry in that case.
        if((int)passedDifficulty >= (int)selfDifficulty)
        {
            GameObject itemQuestion = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
            ItemView itemView0 = itemQuestion.GetComponent<ItemView>();
            itemView0.SetSpecialContent(ItemView.SpecialContent.QUESTION);
            itemView0.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
            rewardAlligner.AddObject(itemQuestion);

            GameObject itemQuestion1 = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
            ItemView itemView1 = itemQuestion1.GetComponent<ItemView>();
            itemView1.SetSpecialContent(ItemView.SpecialContent.QUESTION);
            itemView1.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
            rewardAlligner.AddObject(itemQuestion1);
        }
        else
        {
            GameObject itemStar = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
            ItemView itemView0 = itemStar.GetComponent<ItemView>();
            itemView0.SetSpecialContent(ItemView.SpecialContent.STAR);
            itemStar.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
            rewardAlligner.AddObject(itemStar);

            GameObject itemLoot = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "ItemView");
            ItemView itemView1 = itemLoot.GetComponent<ItemView>();
            itemView1.SetItem(lootIds[0]);
            itemView1.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
            rewardAlligner.AddObject(itemLoot);
        }

        GameObject moneyItem = null;
        // isHC chooses the gems prefab over the coin prefab, and either one must carry a MoneyItem
        // component.
        if (isHC)
        {
            moneyItem = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "GemsItem");
        }
        else
        {
            moneyItem = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "MoneyItem");
        }

        MoneyItem item = moneyItem.GetComponent<MoneyItem>();
        item.SetQuantity(money);
        item.transform.localScale = new Vector3(_itemScale, _itemScale, 1);
        rewardAlligner.AddObject(moneyItem);
    }

    private void Awake()
    {
        // The plate's own button is wired in Awake, so presses are forwarded even before
        // SetContent runs.
        GetComponent<ButtonProcessor>().OnButtonPressed += HandlePlatePressing;
    }

    private void HandlePlatePressing()
    {
        LangUtils.InvokeEvent(OnPlatePressed, this);
    }
}
