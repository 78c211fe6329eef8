using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenmetor.RuntimeDataProtection;

/// <summary>
/// The player's own progress, one entity in the core list and saved with it: the hard and soft
/// money, the other currencies (crafting reagents), where the game starts next time, the sound,
/// music and notification switches and the counters of the dialogs that are shown now and then.
/// </summary>
public class PlayerData : Entity
{
	public enum FirstContext
	{
		MAP,
		UI
	}

	/// <summary>
	/// An amount of a currency named by its CurrencyRef id.
	/// </summary>
	[Serializable]
	[XmlType("PlayerData.Currency")]
	public class Currency
	{
		public string refId;
		public Encrypted<int> amount;

		public CurrencyRef GetReference()
		{
			return Reference.Find<CurrencyRef>(refId);
		}
	}

	/// <summary>
	/// What a new player starts with.
	/// </summary>
	[Serializable]
	[XmlType("PlayerData.Configuration")]
	public class Configuration : EntityConfiguration
	{
		public int hard;
		public int soft;
		public List<Currency> currencies = new List<Currency>();
	}

	/// <summary>
	/// Raised with the old and the new amount whenever the hard money changes.
	/// </summary>
	public event Action<int, int> OnHardChanged;

	/// <summary>
	/// Raised with the old and the new amount whenever the soft money changes.
	/// </summary>
	public event Action<int, int> OnSoftChanged;

	private Encrypted<int> _hard;
	private Encrypted<int> _soft;

	public List<Currency> currencies = new List<Currency>();

	public FirstContext firstContext = FirstContext.MAP;
	/// <summary>
	/// The UI screen opened first when firstContext is UI.
	/// </summary>
	public string firstUIContextScreen = string.Empty;

	public bool isSoundEnabled = true;
	public bool isMusicEnabled = true;
	/// <summary>
	/// Local notifications.
	/// </summary>
	public bool isLNEnabled = true;

	/// <summary>
	/// Index into App.Configuration.player.rateMeMissionIds of the next mission after which the
	/// rate-me dialog is offered; at the list's end it is never offered again.
	/// </summary>
	public int rateMeMissionNumber;
	/// <summary>
	/// Battles started, sent with the analytics events.
	/// </summary>
	public int flurry_encounterAttempts;
	public int lastTimeToUpgradeDialogShownIndex;
	public Encrypted<int> lastItemUpgradeReadyDialogShownIndex;
	/// <summary>
	/// The party level up to which the level-up rewards have been given.
	/// </summary>
	public Encrypted<int> lastRewardedPartyLevel;

	public int hard
	{
		get { return _hard; }
		set { Change(ref _hard, value, OnHardChanged); }
	}

	public int soft
	{
		get { return _soft; }
		set { Change(ref _soft, value, OnSoftChanged); }
	}

	private static void Change(ref Encrypted<int> field, int value, Action<int, int> changed)
	{
		int old = field;
		field = value;
		if (old != value)
			LangUtils.InvokeEvent(changed, old, value);
	}

	public Configuration GetCfg()
	{
		return cfg as Configuration;
	}

	public override void Configure(EntityConfiguration cfg)
	{
		base.Configure(cfg);

		Configuration playerCfg = GetCfg();
		hard = playerCfg.hard;
		soft = playerCfg.soft;
		currencies = new List<Currency>();
		foreach (Currency c in playerCfg.currencies)
		{
			AddCurrency(c);
		}
	}

	/// <summary>
	/// The amount of the currency the player holds, 0 when none.
	/// </summary>
	public int GetCurrency(string refId)
	{
		Currency currency = currencies.Find(c => c.refId == refId);
		return (currency != null) ? (int)currency.amount : 0;
	}

	/// <summary>
	/// Adds the amount, which may be negative to spend, to the currency.
	/// </summary>
	public void AddCurrency(int amount, string refId)
	{
		Currency currency = currencies.Find(c => c.refId == refId);
		if (currency == null)
		{
			currency = new Currency() { refId = refId, amount = 0 };
			currencies.Add(currency);
		}
		currency.amount = currency.amount + amount;
	}

	public void AddCurrency(Currency currency)
	{
		AddCurrency((int)currency.amount, currency.refId);
	}

	/// <summary>
	/// Adds to the money named "hard" or "soft"; any other name is taken as a currency id.
	/// </summary>
	public void AddMoney(string currency, int quantity)
	{
		if (currency == "hard")
			hard += quantity;
		else if (currency == "soft")
			soft += quantity;
		else
			AddCurrency(quantity, currency);
	}

	/// <summary>
	/// Skill points earned and not yet spent, summed over all the player's heroes.
	/// </summary>
	public int GetTotalUnspentSkillPoints(CoreContext core)
	{
		int total = 0;
		foreach (Hero hero in core.heroes)
		{
			total += new SkillsTreeCalculator(hero).GetCurAvailablePoints(core);
		}
		return total;
	}
}
