/*
 * Shows the pre-battle party picker: four party slots on top and a scroll list of hero classes
 * below. Initialize fills the four-entry _party list from the saved slots and builds both rows;
 * the handlers then keep _party, the slot items and the small items' overlays in step. Every exit
 * closes the dialog and reports one Result plus a hero class id to the caller's handler.
 * StartBattle writes the chosen order back into each hero's slot value before the save and the
 * StartMission result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleStartDialog : AbstractClosableButtonsDialog
{
	public enum Result
	{
		Close,
		Back,
		StartMission,
		BuyHero,
		TrainHero,
		SpendPoints,
		FinishTraining
	}

	public SpriteText titleText;

	public SpriteText startButtonLabel;

	public List<Transform> heroesOffsets = new List<Transform>();

	public UIScrollList heroesScroll;

	public UIButton startButton;

	public UIButton backButton;

	/// <summary>
	/// One slot item per party position, in display order; filled once in Initialize and assumed to
	/// hold exactly four entries.
	/// </summary>
	private List<HeroStartItem> _partyItems = new List<HeroStartItem>();

	private string _requiredHeroId;

	private Action<Result, string> _resultHandler;

	private List<HeroStartItemSmall> _heroesItems = new List<HeroStartItemSmall>();

	private HeroStartItem _selectedPartyItem;

	private HeroStartItemSmall _selectedSmallItem;

	/// <summary>
	/// Class refs per party position, parallel to _partyItems; a null entry marks an empty slot.
	/// </summary>
	private List<ClassHeroRef> _party = new List<ClassHeroRef>();

	protected override string GetPrefabName()
	{
		return "BattleStartDialog";
	}

	public static BattleStartDialog ShowDialog(CoreContext ctx, string title, string requiredHeroId, Action<Result, string> resultHandler)
	{
		BattleStartDialog battleStartDialog = ShowDialog(ctx.app, "BattleStartDialog") as BattleStartDialog;
		battleStartDialog.Initialize(ctx, title, requiredHeroId, resultHandler);
		return battleStartDialog;
	}

	private Hero GetBoughtHero(string requiredHeroId)
	{
		List<Hero> list = _app.coreCtx.heroes.Get();
		return list.Find((Hero a) => a.GetHeroRef().id == requiredHeroId);
	}

	private Hero GetPartyHero(string requiredHeroId)
	{
		List<Hero> list = _app.coreCtx.heroesInParty.Get();
		return list.Find((Hero a) => a.GetHeroRef().id == requiredHeroId);
	}

	/// <summary>
	/// Fills the slot with the class (null empties it), passing the owned hero if there is one and
	/// whether it is the required class. It then mirrors the change into _party at the same index,
	/// so CanAssignHero and the overlays see it.
	/// </summary>
	private void SetPartyItem(HeroStartItem item, ClassHeroRef classRef)
	{
		Hero missionHero = null;
		bool required = false;
		if (classRef != null)
		{
			missionHero = GetBoughtHero(classRef.id);
			required = classRef.id == _requiredHeroId;
		}
		item.SetContent(classRef, missionHero, required);
		for (int i = 0; i < 4; i++)
		{
			if (_partyItems[i] == item)
			{
				_party[i] = classRef;
				break;
			}
		}
	}

	private void Initialize(CoreContext ctx, string title, string requiredHeroId, Action<Result, string> resultHandler)
	{
		_resultHandler = resultHandler;
		_requiredHeroId = requiredHeroId;
		startButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnStartButtonPressed;
		backButton.GetComponent<ButtonProcessor>().OnButtonPressed += OnBackButtonPressed;
		// Saved party slots are keyed -1 to -4, so key -1 becomes _party[0] and key -4 becomes
		// _party[3]; StartBattle writes them back the same way.
		for (int i = -1; i >= -4; i--)
		{
			if (ctx.heroesInPartyDictionary.ContainsKey(i))
			{
				Hero hero = ctx.heroesInPartyDictionary[i];
				_party.Add(hero.GetHeroRef());
			}
			else
			{
				_party.Add(null);
			}
		}
		// Moves the required hero to the front while keeping four entries. Its old position is
		// blanked, the first empty entry is removed and the hero is inserted at index 0. For
		// example [A,B,R,D] becomes [A,B,null,D] and then [R,A,B,D]. A full party without R,
		// [A,B,C,D], loses D and becomes [R,A,B,C].
		if (!string.IsNullOrEmpty(_requiredHeroId))
		{
			ClassHeroRef classHeroRef = Reference.Get<ClassHeroRef>(_requiredHeroId);
			if (classHeroRef == null)
			{
				return;
			}
			int requiredIndex = _party.IndexOf(classHeroRef);
			if (requiredIndex != -1)
			{
				_party[requiredIndex] = null;
			}
			int freeIndex = _party.IndexOf(null);
			if (freeIndex == -1)
			{
				freeIndex = 3;
			}
			_party.RemoveAt(freeIndex);
			_party.Insert(0, classHeroRef);
		}
		for (int j = 0; j < 4; j++)
		{
			GameObject gameObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Dialogs/HeroStartItem");
			gameObject.transform.parent = heroesOffsets[j];
			gameObject.transform.localPosition = Vector3.zero;
			HeroStartItem component = gameObject.GetComponent<HeroStartItem>();
			component.Initialize(ctx.app);
			_partyItems.Add(component);
			heroesOffsets[j].localScale = new Vector3(0.85f, 0.85f, 1f);
			component.OnItemPressed += OnPartyPortraitPressed;
			component.OnItemChange += OnPartyChangePressed;
			component.OnItemBuy += OnPartyBuyRequired;
		}
		for (int k = 0; k < 4; k++)
		{
			SetPartyItem(_partyItems[k], _party[k]);
		}
		titleText.Text = title;
		startButtonLabel.Text = Zenmetor.Localization.Strings.GetString("Start Battle");
		ShowAllHeroes();
		// Starts with the first empty slot selected, or the first slot if the party is full.
		foreach (HeroStartItem partyItem in _partyItems)
		{
			if (partyItem.GetClassRef() == null)
			{
				SelectPartyItem(partyItem);
				break;
			}
		}
		if (_selectedPartyItem == null)
		{
			SelectPartyItem(_partyItems[0]);
		}
	}

	/// <summary>
	/// The small item shows as selected when its class is already in the party.
	/// </summary>
	private void SetSmallItem(HeroStartItemSmall item, ClassHeroRef classRef)
	{
		item.SetContent(classRef, GetBoughtHero(classRef.id));
		item.selected = _party.Contains(classRef);
		item.UpdateOverlay();
	}

	/// <summary>
	/// The class counts when a hero of it is owned or the "heroes" shop group lists it under the
	/// class id plus "_ref", so "x" looks for "x_ref".
	/// </summary>
	private bool IsHeroOwnedOrAvailableInShop(ClassHeroRef classRef)
	{
		ShopConfigGroup shopConfigGroup = _app.uiCtx.shopConfig.FindGroup("heroes");
		ShopConfigGroup.Reference reference = shopConfigGroup.itemRefs.Find((ShopConfigGroup.Reference a) => a.id == classRef.id + "_ref");
		List<Hero> list = _app.coreCtx.heroes.Get();
		Hero hero = list.Find((Hero a) => a.GetHeroRef().id == classRef.id);
		return hero != null || reference != null;
	}

	/// <summary>
	/// Keeps the scroll ordered by owned heroes first, by level from high to low, and unowned
	/// classes after them in reference order. An owned hero goes before the first unowned item or
	/// the first item of lower level. Equal levels keep arrival order because the comparison is
	/// strict. With levels [5, 3, unowned], a level-4 hero gets index 1. Unowned classes always go
	/// to the end.
	/// </summary>
	private int GetHeroInsertIndex(ClassHeroRef heroClass)
	{
		int count = _heroesItems.Count;
		Hero boughtHero = GetBoughtHero(heroClass.id);
		if (boughtHero != null)
		{
			for (int i = 0; i < count; i++)
			{
				Hero boughtHero2 = GetBoughtHero(_heroesItems[i].GetClassRef().id);
				if (boughtHero2 == null)
				{
					return i;
				}
				if (boughtHero.level > boughtHero2.level)
				{
					return i;
				}
			}
		}
		return count;
	}

	private void ShowAllHeroes()
	{
		List<ClassHeroRef> list = Reference.GetList<ClassHeroRef>();
		// Width counts every class ref, shown or not: 235 per item, spacing before, between and
		// after items, and both end spacings. With 3 refs, spacing 10 and end spacing 5 that is
		// 705 + 40 + 10 + 0.5 = 755.5. The viewable area is only ever narrowed to it, never
		// widened.
		float scrollWidth = list.Count * 235f;
		scrollWidth += heroesScroll.itemSpacing * (list.Count + 1);
		scrollWidth += heroesScroll.extraEndSpacing * 2f + 0.5f;
		if (scrollWidth < heroesScroll.viewableArea.x)
		{
			heroesScroll.viewableArea.x = scrollWidth;
		}
		foreach (ClassHeroRef item in list)
		{
			if (IsHeroOwnedOrAvailableInShop(item))
			{
				GameObject gameObject = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Dialogs/HeroStartItemSmall");
				HeroStartItemSmall component = gameObject.GetComponent<HeroStartItemSmall>();
				component.Initialize(_app, heroesScroll);
				component.OnBuyPressed += OnSmallItemBuyPressed;
				component.OnItemPressed += OnSmallPortraitPressed;
				component.OnExtraPressed += OnSmallItemExtraPressed;
				SetSmallItem(component, item);
				int heroInsertIndex = GetHeroInsertIndex(item);
				_heroesItems.Insert(heroInsertIndex, component);
			}
		}
		// Items are added to the scroll only after sorting, so the scroll shows the order
		// GetHeroInsertIndex built.
		foreach (HeroStartItemSmall heroesItem in _heroesItems)
		{
			heroesScroll.AddItem(heroesItem.gameObject);
		}
	}

	/// <summary>
	/// Recomputes every small item's selected overlay from party membership and clears
	/// _selectedSmallItem.
	/// </summary>
	private void SelectSmallItem(HeroStartItemSmall item)
	{
		_selectedSmallItem = null;
		foreach (HeroStartItemSmall heroesItem in _heroesItems)
		{
			heroesItem.selected = _party.Contains(heroesItem.GetClassRef());
			heroesItem.UpdateOverlay();
		}
	}

	/// <summary>
	/// A class can go into a slot only if it is not already in the party, a hero of it is owned,
	/// and that hero's training state is not UNDER.
	/// </summary>
	private bool CanAssignHero(ClassHeroRef classRef)
	{
		if (_party.Contains(classRef))
		{
			return false;
		}
		Hero boughtHero = GetBoughtHero(classRef.id);
		if (boughtHero != null)
		{
			if (boughtHero.training == Hero.TrainingState.UNDER)
			{
				return false;
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The required hero's slot cannot be replaced by picking another hero.
	/// </summary>
	private bool CanRemoveHero(ClassHeroRef classRef)
	{
		if (classRef != null && classRef.id == _requiredHeroId)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Calls the base close so the overridden Handle_CloseButton's flags and Close result are
	/// skipped. Then it reports at most one result: TrainHero first, then SpendPoints, then
	/// FinishTraining. If none applies, the dialog just closes.
	/// </summary>
	private void OnSmallItemExtraPressed(HeroStartItemSmall item)
	{
		base.Handle_CloseButton();
		if (item.NeedTraining())
		{
			LangUtils.InvokeEvent(_resultHandler, Result.TrainHero, item.GetClassRef().id);
		}
		else if (item.SpendPoints())
		{
			LangUtils.InvokeEvent(_resultHandler, Result.SpendPoints, item.GetClassRef().id);
		}
		else if (item.IsTraining())
		{
			LangUtils.InvokeEvent(_resultHandler, Result.FinishTraining, item.GetClassRef().id);
		}
	}

	private void OnSmallItemBuyPressed(HeroStartItemSmall item)
	{
		base.Handle_CloseButton();
		LangUtils.InvokeEvent(_resultHandler, Result.BuyHero, item.GetClassRef().id);
	}

	/// <summary>
	/// Searches for an empty slot after the current one, then wraps to the start. If no slot is
	/// empty, the selection stays where it is. For example, with the current slot at index 3 and
	/// index 1 empty, the wrap selects index 1.
	/// </summary>
	private void SelectNextEmptyPartyItem(HeroStartItem current)
	{
		bool passedCurrent = false;
		foreach (HeroStartItem partyItem in _partyItems)
		{
			if (!passedCurrent)
			{
				passedCurrent = partyItem == current;
			}
			else if (partyItem.GetClassRef() == null)
			{
				SelectPartyItem(partyItem);
				return;
			}
		}
		foreach (HeroStartItem partyItem2 in _partyItems)
		{
			if (partyItem2.GetClassRef() == null)
			{
				SelectPartyItem(partyItem2);
				break;
			}
		}
	}

	/// <summary>
	/// Only acts with a slot selected. The slot's current hero must be removable and the picked
	/// class assignable. After filling, selection moves on so repeated taps fill the party in
	/// order.
	/// </summary>
	private void OnSmallPortraitPressed(HeroStartItemSmall item)
	{
		if (!(_selectedPartyItem != null))
		{
			return;
		}
		bool canRemove = CanRemoveHero(_selectedPartyItem.GetClassRef());
		bool canAssign = CanAssignHero(item.GetClassRef());
		if (canRemove && canAssign)
		{
			SetPartyItem(_selectedPartyItem, item.GetClassRef());
			SelectPartyItem(_selectedPartyItem);
			_selectedPartyItem.Flash();
			SelectSmallItem(item);
			SelectNextEmptyPartyItem(_selectedPartyItem);
		}
	}

	/// <summary>
	/// Leaves exactly one slot marked selected, or none if the item is not one of the party slots.
	/// </summary>
	private void SelectPartyItem(HeroStartItem item)
	{
		_selectedPartyItem = null;
		foreach (HeroStartItem partyItem in _partyItems)
		{
			if (item == partyItem)
			{
				partyItem.selected = true;
				_selectedPartyItem = partyItem;
			}
			else
			{
				partyItem.selected = false;
			}
		}
	}

	private void OnPartyPortraitPressed(HeroStartItem item)
	{
		if (_selectedSmallItem != null && item.GetClassRef() == null && CanAssignHero(_selectedSmallItem.GetClassRef()))
		{
			SetPartyItem(item, _selectedSmallItem.GetClassRef());
			SelectSmallItem(_selectedSmallItem);
		}
		SelectPartyItem(item);
		FlashSmallItems();
	}

	/// <summary>
	/// Highlights the small items that could still be placed: not training and not already in the
	/// party.
	/// </summary>
	private void FlashSmallItems()
	{
		foreach (HeroStartItemSmall heroesItem in _heroesItems)
		{
			if (!heroesItem.IsTraining() && !_party.Contains(heroesItem.GetClassRef()))
			{
				heroesItem.Flash();
			}
		}
	}

	/// <summary>
	/// Empties the slot, keeps it selected for the next pick and refreshes the overlays.
	/// </summary>
	private void OnPartyChangePressed(HeroStartItem item)
	{
		SetPartyItem(item, null);
		SelectPartyItem(item);
		SelectSmallItem(null);
	}

	private void OnPartyBuyRequired(HeroStartItem item)
	{
		base.Handle_CloseButton();
		LangUtils.InvokeEvent(_resultHandler, Result.BuyHero, item.GetClassRef().id);
	}

	/// <summary>
	/// Checks in order: an empty party, then any unowned hero, then heroes that need training. The
	/// unowned message names the last unowned slot found. The training case asks for confirmation
	/// and returns false, so the battle then starts only from the dialog's "ok" callback.
	/// </summary>
	private bool CheckParty()
	{
		int heroCount = 0;
		int needTrainingCount = 0;
		int notBoughtCount = 0;
		ClassHeroRef classHeroRef = null;
		foreach (HeroStartItem partyItem in _partyItems)
		{
			if (partyItem.GetClassRef() != null)
			{
				heroCount++;
				if (partyItem.NeedTraining())
				{
					needTrainingCount++;
				}
				if (GetBoughtHero(partyItem.GetClassRef().id) == null)
				{
					classHeroRef = partyItem.GetClassRef();
					notBoughtCount++;
				}
			}
		}
		if (heroCount < 1)
		{
			StandardDialog.ShowOkDialog(_app, Zenmetor.Localization.Strings.GetString("IDS_NO_HEROES_IN_PARTY_TITLE"), Zenmetor.Localization.Strings.GetString("IDS_NO_HEROES_IN_PARTY_TEXT"));
			return false;
		}
		if (notBoughtCount > 0)
		{
			StandardDialog.ShowOkDialog(_app, Zenmetor.Localization.Strings.GetString("IDS_NOT_BOUGHT_HEROES_IN_PARTY_TITLE"), string.Format(Zenmetor.Localization.Strings.GetString("IDS_NOT_BOUGHT_HEROES_IN_PARTY_TEXT"), classHeroRef.name));
			return false;
		}
		if (needTrainingCount > 0)
		{
			List<DialogButtonData> list = new List<DialogButtonData>();
			list.Add(new DialogButtonData("cancel", Zenmetor.Localization.Strings.GetString("Cancel"), CustomButton.Colour.SEA, CustomButton.Size.large));
			list.Add(new DialogButtonData("ok", Zenmetor.Localization.Strings.GetString("Ok"), CustomButton.Colour.GREEN, CustomButton.Size.large));
			StandardDialog standardDialog = StandardDialog.ShowDialog(_app, list, Zenmetor.Localization.Strings.GetString("IDS_START_BATTLE_WITH_NON_XP_HEROES_TITLE"), Zenmetor.Localization.Strings.GetString("IDS_START_BATTLE_WITH_NON_XP_HEROES_TEXT"), false);
			// Set while the confirmation is open so that Escape in Update closes it instead of
			// leaving through Back.
			_app.noExperienceShown = true;
			standardDialog.ButtonPressed += delegate(string id)
			{
				if (id == "ok")
				{
					StartBattle();
					_app.noExperienceShown = false;
				}
				else if (id == "cancel")
				{
					_app.noExperienceShown = false;
				}
			};
			return false;
		}
		return true;
	}

	private void OnStartButtonPressed()
	{
		if (CheckParty())
		{
			StartBattle();
		}
	}

	private void StartBattle()
	{
		// Clears the slot value of every hero currently in the party before assigning the new
		// ones. Heroes taken out of the party therefore end with slot 0.
		List<Hero> list = new List<Hero>(_app.coreCtx.heroesInParty);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].slot = 0;
		}
		for (int j = 0; j < 4; j++)
		{
			ClassHeroRef classRef = _partyItems[j].GetClassRef();
			if (classRef != null)
			{
				Hero boughtHero = GetBoughtHero(classRef.id);
				// Position j is stored as -j-1, matching the keys read in Initialize; for example,
				// j = 2 gives slot -3.
				boughtHero.slot = -j - 1;
			}
		}
		_app.saveFlags.Set(SaveManager.SaveType.All);
		base.Handle_CloseButton();
		LangUtils.InvokeEvent(_resultHandler, Result.StartMission, string.Empty);
	}

	private void OnBackButtonPressed()
	{
		_app.startBattleShown = false;
		base.Handle_CloseButton();
		LangUtils.InvokeEvent(_resultHandler, Result.Back, string.Empty);
	}

	/// <summary>
	/// Overrides the plain close: it marks difficulty selection as shown and reports Close. The
	/// other exits call the base version to avoid this.
	/// </summary>
	protected override void Handle_CloseButton()
	{
		_app.difficultySelectionShown = true;
		_app.startBattleShown = false;
		base.Handle_CloseButton();
		LangUtils.InvokeEvent(_resultHandler, Result.Close, string.Empty);
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (_app.noExperienceShown)
			{
				_app.noExperienceShown = false;
				CloseDialog();
			}
			else
			{
				OnBackButtonPressed();
			}
		}
	}
}
