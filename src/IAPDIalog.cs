/*
 * Runs one in-game currency purchase dialog, created once. Initialize loads the prefab under the
 * UI camera, stores the app and shop config, and binds the plates. Show pauses the game, sets the
 * title and arms a product refresh. Each Update polls the store: while no product list exists the
 * plates stay locked; once a list arrives the plates are filled from one config group; after that
 * the purchase started from a plate is watched. RetrivePurchasedProducts credits currency and is
 * reached from the poll, the receipt handlers and the static retry calls. CloseDialog restores the
 * time scale and releases the dialog depth.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Zenmetor.Plugins.AInAppPurchase;
using fsStrings = Zenmetor.Localization.Strings;

[RequireComponent(typeof(Freezer))]
public class IAPDIalog : MonoBehaviour, IShopConfigProvider {
	
	/// <summary>
	/// Set once by Initialize and cleared by Shutdown. The static entry points do nothing while it
	/// is null.
	/// </summary>
	private static IAPDIalog instance = null;
	
	public GameObject modalOverlay = null;
	public Transform globalLoading = null;
	
	/// <summary>
	/// Drives the global loader spin in Update and is kept in step with dialogLocked.
	/// </summary>
	private bool _rotateLoader = false;
	
	/// <summary>
	/// While this is true, Update reloads the plates from the store's product list every frame
	/// until a non-null list arrives. OpenDialog and CloseDialog set it again.
	/// </summary>
	private bool _refreshProducts = true;
	
	/// <summary>
	/// A copy of _hc taken on open. It picks config group 1 when true and group 2 when false when
	/// the plates are filled.
	/// </summary>
	private bool _showHC = true;
	
    private bool _hc = true;
	private bool _dialogLocked = true;

    /// <summary>
    /// The setter acts only on a change, so one assignment starts or stops the loader spin and
    /// shows or hides the modal overlay. The value starts true. OpenDialog and any finished
    /// transaction set it false.
    /// </summary>
    protected bool dialogLocked {
        get {
            return _dialogLocked;
        }
        set 
        {
			if ( _dialogLocked != value )
			{
				_dialogLocked = value;
				_rotateLoader = value;
				modalOverlay.SetActiveRecursively ( value );
			}
        }
    }
	
	/// <summary>
	/// When nonzero, plates are filled from config group 3 in blocks of four instead of from group
	/// 1 or 2.
	/// </summary>
	private int _playhavenGroup;
	
	/// <summary>
	/// The angle is added per frame and not scaled by deltaTime, so the spinners here and on the
	/// plates keep turning while Time.timeScale is 0.
	/// </summary>
	public static float rotationSpeed = 0.1f;
	
	/// <summary>
	/// The time scale saved on open and restored by CloseDialog.
	/// </summary>
	private float timeScale = 1.0f;
	
	
	private Freezer freezer = null;

    public event Action DialogClosed;

    public ShopConfig shopConfig
    {
		get 
		{
			return _shopConfig;
		}
	}
    private ShopConfig _shopConfig;

    /// <summary>
    /// How much the player is short of, used only for the title and reset to 0 on close.
    /// </summary>
    private int _price = 0;

    private App _app;

    /// <summary>
    /// Plate i shows item i of the active group, or item i of the current block of four in group 3.
    /// </summary>
    public List<IAPPlate> iapPlates;

    public ButtonProcessor closeButton;

    public SimpleSprite freeGemsButtonView;

    public SpriteText titleLabel;

    private Vector3 _rotationAxis = new Vector3(0.0f, 0.0f, -1.0f);

    private ICInAppPurchase _icinappPurchase;

    /// <summary>
    /// Repeat calls return early while an instance exists. The config and app are stored before
    /// PostInit because PostInit reads config group 1.
    /// </summary>
    public static void Initialize ( App app, ShopConfig shopConfig )
    {
		if (instance != null)
		{
			return;
		}
		
        GameObject IAPDialogObject = AssetBundlesUtils.LoadAndInstantiatePrefab ( App.uiPath + "IAP/IAPDialog");
        IAPDialogObject.transform.parent = app.uiCamera.transform;
        IAPDialogObject.transform.localPosition = Vector3.zero;

        instance = IAPDialogObject.GetComponent<IAPDIalog>();
		// The time scale is captured here as well, so CloseDialog has a value to restore.
		instance.timeScale = Time.timeScale;
        instance._shopConfig = shopConfig;
        instance._app = app;

        instance.PostInit();
    }

    /// <summary>
    /// Drops the static reference and the app. The dialog object itself stays in the scene.
    /// </summary>
    public static void Shutdown ()
    {
		if (instance != null) 
		{
			instance._app = null;
	        instance = null;
		}
    }

    /// <summary>
    /// Registers this object with the store as its shop config provider, wires the close button,
    /// and binds plate i to item i of config group 1 while subscribing to that plate's buy event.
    /// Items beyond the plate count get no plate. The dialog ends frozen until OpenDialog.
    /// </summary>
    private void PostInit ()
    {
        IAPProcessor proc = gameObject.AddComponent<IAPProcessor>();
        proc.Init ( this, string.Empty );
       
        ICInAppPurchase.GetInstance().InitStore ( this );

        closeButton.OnButtonPressed += CloseDialog;

        Texture2D plateTexture = AssetBundlesUtils.CheckLoadAndInstantiateTexture(App.uiTexturesPath + "emptypic");

        freeGemsButtonView.SetTexture(plateTexture);
		
		freeGemsButtonView.SetUVs(new Rect(0.0f, 0.0f, 1.0f, 1));

        List<string> availableProductId = new List<string>();

        for (int i = 0; i < _shopConfig.groups[1].itemRefs.Count; i++)
        {
            var itemRef = _shopConfig.groups[1].itemRefs[i];
            CurrencyShopItem item = itemRef.item as CurrencyShopItem;
            availableProductId.Add(item.productId);

            if (iapPlates.Count > i)
            {
                IAPPlate iap = iapPlates[i];
                iap.SetCurrencyItem(item);
                iap.BuyPressed += OnBuyPressed;
            }
        }
		
        // The store singleton is cached for the per-frame polling in Update.
        instance._icinappPurchase = ICInAppPurchase.GetInstance();
		instance.freezer = instance.gameObject.GetComponent<Freezer>();
		instance.freezer.freezed = true;
    }

    public static IAPDIalog GetInstance()
    {
        return instance;
    }


    /// <summary>
    /// Remembers the item so Update can poll its transaction and then log or clear it, and starts
    /// the platform purchase.
    /// </summary>
    private void OnBuyPressed ( CurrencyShopItem shopItem )
    {
        Debug.Log("shopItem = " + shopItem.productId.ToString());
        _currentActiveItem = shopItem;
        CGlucnIAPInterface.BuyProduct(shopItem.productId.ToString());
    }

    /// <summary>
    /// Uses a price of 0, which gives the plain "Buy more" title unless the balance is negative.
    /// </summary>
    public static IAPDIalog Show(bool hc)
    {
		return Show( hc, 0 );
    }

    /// <summary>
    /// Returns null before Initialize. The instance is still returned when OpenDialog leaves early
    /// for lack of a connection, in which case the dialog stays closed.
    /// </summary>
    public static IAPDIalog Show(bool hc, int price)
    {
        if (instance == null)
        {
            return null;
        }

        instance.OpenDialog(hc, price);
		
        return instance;
    }
	
	/// <summary>
	/// hc chooses the hard or the soft balance. Example: hc is true and price is 50; holding 20
	/// gems gives "You need 30 more gems", and holding 60 gives "Buy more gems".
	/// </summary>
	private static string GetTitle ( bool hc, int price, PlayerData player )
	{
        if (hc)
        {
            if (player.hard >= price)
            {
                return fsStrings.GetString("Buy more gems");
            }
            else
            {
                return fsStrings.GetString("You need") + " " + (price - player.hard) + " " + fsStrings.GetString("more gems"); 
            }
        }
        else
        {
            if (player.soft >= price)
            {
                return fsStrings.GetString("Buy more coins");
            }
            else
            {
                return fsStrings.GetString("You need") + " " + (price - player.soft) + " " + fsStrings.GetString("more coins");
            }
        }
	}

    private void OpenDialog(bool hc, int price)
    {
        // When the connection check fails, nothing is changed.
        if(!_app.CheckInternetConnection())
        {
            return;
        }

        // The depth comes from the shared dialogs queue, which stacks this dialog among the
        // others. CloseDialog releases it.
        float depth = _app.dialogsQueue.AcquireDepth();
        transform.localPosition = new Vector3(0, 0, depth);
		
		
        freezer.freezed = false;

        _hc = hc;
        _price = price;

        titleLabel.Text = GetTitle(_hc, _price, _app.coreCtx.player);
        timeScale = Time.timeScale;
        // Pausing time leaves Update running, so product polling and the spinners continue while
        // the game is paused.
        Time.timeScale = 0.0f;

        _refreshProducts = true;
		
        _showHC = _hc;

		// Unlocking hides the overlay and stops the spinner.
		dialogLocked = false;
		_app.IAPPopUpShown = true;
		// The bank-start hook runs only when no dungeon has started.
		if ( _app.dungeonCtx == null || !_app.dungeonCtx.started )
		{
			PlayHavenHandler.Handle_BankStart();
		}
    }

    void Update()
    {
        // The Escape check runs first, so a close takes effect in this frame.
        UpdateInput();

        if (_rotateLoader)
        {
            globalLoading.RotateAroundLocal(_rotationAxis, rotationSpeed);
        }
		
		if ( _refreshProducts )
		{
			// Plates are cleared before every query, so a failed attempt leaves no stale content
			// on them.
			foreach ( IAPPlate iap in iapPlates )
	        {
	            iap.ResetContent ();
	        }

	        CInAppPurchaseProduct[] avalableProducs = _icinappPurchase.GetAvailableProducts();

	        // When no list exists yet, every plate shows its locked overlay and the flag stays
	        // set, so the query repeats next frame.
	        if (avalableProducs == null)
	        {
	            foreach (IAPPlate iap in iapPlates)
	            {
	                iap.available = false; 
	            }
	        }
	        else
	        {
				_refreshProducts = false;

	            List<string> avalableProductsId = new List<string>();

	            foreach (CInAppPurchaseProduct product in avalableProducs)
	            {
	                avalableProductsId.Add(product.GetProductIdentifier());
	            }

                if (_playhavenGroup != 0)
                {
                    int shopRefGroup = 3;

                    // Block g covers indices 4g-4 to 4g-1 of group 3. For g = 2, items 4 to 7 go
                    // to plates 0 to 3 through i-(g-1)*4. Indices past the end of the group are
                    // skipped.
                    for (int i = _playhavenGroup * 4 - 4; i < _playhavenGroup * 4; ++i)
                    {
                        if (_shopConfig.groups[shopRefGroup].itemRefs.Count > i)
                        {
                            var itemRef = _shopConfig.groups[shopRefGroup].itemRefs[i];

                            CurrencyShopItem item = itemRef.item as CurrencyShopItem;

                            if (avalableProductsId.Contains(item.productId))
                            {
                                int plateIndex = i - (_playhavenGroup-1)*4;

                                iapPlates[plateIndex].SetCurrencyItem(item);
                                iapPlates[plateIndex].RefreshContent();
                                iapPlates[plateIndex].available = true;
                            }
                        }
                    }
                    
                }
                else
                {
                    // Item i goes to plate i. Plates whose product the store does not offer stay
                    // locked.
                    int shopRefGroup = _showHC ? 1 : 2;

                    for (int i = 0; i < _shopConfig.groups[shopRefGroup].itemRefs.Count; ++i)
                    {
                        var itemRef = _shopConfig.groups[shopRefGroup].itemRefs[i];

                        CurrencyShopItem item = itemRef.item as CurrencyShopItem;

                        if (avalableProductsId.Contains(item.productId))
                        {
                            iapPlates[i].SetCurrencyItem(item);
                            iapPlates[i].RefreshContent();
                            iapPlates[i].available = true;
                        }
                    }
                }	            
	        }
		} 
		else 
		{
	        // Once the products are loaded, the purchase started in OnBuyPressed is polled every
	        // frame until it leaves ACTIVE.
	        if (_currentActiveItem != null)
	        {
	            ICInAppPurchase.TRANSACTION_STATE state = _icinappPurchase.GetPurchaseTransactionStatus();

	            // The last state seen is kept in DEBUG_transactionStatus.
	            if (state != DEBUG_transactionStatus)
	            {
	                DEBUG_transactionStatus = state;
	            }

	            if ( state != ICInAppPurchase.TRANSACTION_STATE.ACTIVE )
	            {
	                if (state == ICInAppPurchase.TRANSACTION_STATE.SUCCESS)
	                {
	                    // On success, crediting is handed to RetrivePurchasedProducts with its
	                    // default id.
	                    RetrivePurchasedProducts();
	                }
	                else if (state == ICInAppPurchase.TRANSACTION_STATE.CANCELLED || state == ICInAppPurchase.TRANSACTION_STATE.FAILED)
	                {

	                    switch (state)
	                    {
	                        case ICInAppPurchase.TRANSACTION_STATE.FAILED:
	                            GameAnalytics.LogFlurry_IAP_FAILED(_currentActiveItem);
	                            break;
	                        case ICInAppPurchase.TRANSACTION_STATE.CANCELLED:
	                            GameAnalytics.LogFlurry_IAP_CANCELED(_currentActiveItem);
	                            break;
	                        default:
	                            break;
	                    }
	                    // Clearing the item stops further polling of this transaction.
	                    _currentActiveItem = null;

	                    StandardDialog dlg = StandardDialog.ShowOkDialog(this._app, fsStrings.GetString("Delivery failed"), fsStrings.GetString("Gems delivered failed for some reason"));
	                    if (state == ICInAppPurchase.TRANSACTION_STATE.CANCELLED)
	                    {
	                        // A cancelled purchase also fires the store-cancel hook once the
	                        // notice is closed.
	                        dlg.DialogClosed += () => { PlayHavenHandler.Handle_IAPCancelledInStore(); };
	                    }
	                }

	                // Any finished state, success included, unlocks the dialog.
	                dialogLocked = false;
	            }
	        }
		}
    }
    
    /// <summary>
    /// True while the store reports queued purchases that are still to be retrieved. False before
    /// Initialize.
    /// </summary>
    public static bool HasUndeliveredIAPs() 
    {
        if (instance != null) 
        {
            return instance._icinappPurchase.GetRetrievalQueueCount() != 0;
        }

        return false;
    }
	
	public static void TryRetriveProducts () 
	{
        if (instance != null) 
        {
            instance.RetrivePurchasedProducts ();
        }
	}

    /// <summary>
    /// The receipt path used by HandlePurchasePending. It returns whether a matching item was
    /// credited, and returns false before Initialize.
    /// </summary>
    public static bool Android_TryRetriveProducts(String RequestedProductId = "")
    {
        Debug.Log("devuser: Android_TryRetriveProducts " + RequestedProductId);
        if (instance != null)
        {
            return instance.RetrivePurchasedProducts(RequestedProductId);
        }
        return false;
    }
    
    /// <summary>
    /// Looks the id up in the shop config. On a match it adds the item's quantity to the hard
    /// balance when its currency is "hard" and to the soft balance otherwise, logs the purchase,
    /// shows the delivered dialog and rebuilds the title. When no item matches, it credits nothing
    /// and returns false.
    /// </summary>
    private bool RetrivePurchasedProducts(String RequestedProductId = "")
    {
        Debug.Log("devuser: RetrivePurchasedProducts " + RequestedProductId);
        int receivedGems = 0;
        bool retSuccess = false;

        Debug.Log("devuser: RequestedProductId " + RequestedProductId);
        CurrencyShopItem currencyitem = GetIAPShopItemByProductId(_shopConfig, RequestedProductId);

        if (currencyitem == null)
        {
            Debug.LogError("devuser: currencyitem is null");
        }
        
        if (currencyitem != null)
        {
            if (currencyitem.currency == "hard") 
            {
                _app.coreCtx.player.hard += currencyitem.quantity;
            }
            else 
            {
                _app.coreCtx.player.soft += currencyitem.quantity;
            }
            
            receivedGems += currencyitem.quantity;
            
            GameAnalytics.LogFlurry_IAP_PURCHASED(currencyitem);
            
            IAPDeliveredDialog.ShowDialog(_app, currencyitem);
            
            // The title is rebuilt from the new balance. Example: a player 30 gems short buys 35
            // gems, and the title switches to "Buy more gems".
            titleLabel.Text = GetTitle(_hc, _price, _app.coreCtx.player);

            retSuccess = true;
        }
        
        return retSuccess;
    }

    /// <summary>
    /// Reverses OpenDialog. It restores the time scale, freezes the dialog, resets hc and price,
    /// releases the depth and clears the plates. Setting _refreshProducts again makes the next open
    /// reload the products. DialogClosed listeners are invoked last.
    /// </summary>
    private void CloseDialog()
    {
        Time.timeScale = timeScale;
		freezer.freezed = true;
	
		_hc = true;
		_price = 0;
		
        _app.dialogsQueue.ReleaseDepth();

		foreach ( IAPPlate iap in iapPlates )
        {
            iap.ResetContent ();
        }

        _refreshProducts = true;
        LangUtils.InvokeEvent(DialogClosed);
    }

    /// <summary>
    /// During the tutorial only a notice is shown. Otherwise the offer wall is launched and the tap
    /// is logged.
    /// </summary>
    private void OpenTapJoy()
    {
        if (this._app.coreCtx.isTutorial)
        {
            StandardDialog.ShowOkDialog(this._app, fsStrings.GetString("TapJoy unavailable"), fsStrings.GetString("TapJoy disabled in tutorial. Please finish tutorial first."));
        }
        else
        {
			AAds.Tapjoy.Launch( true );
            GameAnalytics.LogFlurry_TAPJOY_BUTTON_TAP();
        }
    }

    void OnDestroy()
    {
        _app = null;
    }

    /// <summary>
    /// Searches groups 1, 2 and 3 in that order and returns the first CurrencyShopItem with the id,
    /// or null. Groups 1 and 2 compare ids exactly, and group 3 ignores case through ToLower. Items
    /// that are not currency items are skipped. The config must have at least four groups.
    /// </summary>
    public static CurrencyShopItem GetIAPShopItemByProductId(ShopConfig shopConfig, string productId)
    {
        foreach (var itemRef in shopConfig.groups[1].itemRefs)
        {
            CurrencyShopItem iAPItem = itemRef.item as CurrencyShopItem;

            if (iAPItem == null)
            {
                continue;
            }

            if (iAPItem.productId == productId)
            {
                return iAPItem;
            }
        }

        foreach (var itemRef in shopConfig.groups[2].itemRefs)
        {
            CurrencyShopItem iAPItem = itemRef.item as CurrencyShopItem;

            if (iAPItem == null)
            {
                continue;
            }

            if (iAPItem.productId == productId)
            {
                return iAPItem;
            }
        }

        foreach (var itemRef in shopConfig.groups[3].itemRefs)
        {
            CurrencyShopItem iAPItem = itemRef.item as CurrencyShopItem;

            if (iAPItem == null)
            {
                continue;
            }

            if ( iAPItem.productId.ToLower() == productId.ToLower())
            {
                return iAPItem;
            }
        }

        return null;
    }
	
	public void HandlePurchasePending (object sender, ReceiptReceivedEventArgs e)
    {
        Receipt r = e.Receipt;
        string skey = r.SKU;

        // The receipt is confirmed only when its SKU credited an item, so receipts that match
        // nothing stay unconfirmed.
        if ( Android_TryRetriveProducts ( skey ) == true )
        {
            r.Confirm ();
        }
    }

    public void HandlePurchaseConfirmed (object sender, ReceiptReceivedEventArgs e)
    {
        // Events that come from a query are ignored. A live confirmation only ends tracking of the
        // active item.
        if (!e.IsQueried)
        {
            Receipt r = e.Receipt;
            string skey = r.SKU;

            _currentActiveItem = null;
        }
    }

    public void HandlePurchaseFailed (object sender, ReceiptReceivedEventArgs e)
    {
        // Live failures are handled only on the "google" build type: the active item, if there is
        // one, is logged and cleared, and a failure notice is shown.
        if (!e.IsQueried)
        {
            bool IsGoogle = AJavaTools.Properties.GetBuildType() == "google";
           
            if (IsGoogle)
            {
                if (_currentActiveItem != null)
                {
                    GameAnalytics.LogFlurry_IAP_FAILED(_currentActiveItem);
                    _currentActiveItem = null;
                }
				
                StandardDialog dlg = StandardDialog.ShowOkDialog(this._app, fsStrings.GetString("Delivery failed"), fsStrings.GetString("Gems delivered failed for some reason") );
            }
        }
    }

    public void HandlePurchaseCancelled (object sender, ReceiptReceivedEventArgs e)
    {
        // Follows the failure path and also clears IAPPurchaseFailedShown and fires the
        // store-cancel hook when the notice closes.
        if (!e.IsQueried)
        {
            bool IsGoogle = AJavaTools.Properties.GetBuildType() == "google";
           
            if (IsGoogle)
            {
                if (_currentActiveItem != null)
                {
                    GameAnalytics.LogFlurry_IAP_CANCELED(_currentActiveItem);
                    _currentActiveItem = null;
                }
				
                StandardDialog dlg = StandardDialog.ShowOkDialog(this._app, fsStrings.GetString("Delivery failed"), fsStrings.GetString("Gems delivered failed for some reason"));

                _app.IAPPurchaseFailedShown = false;

                dlg.DialogClosed += () => { PlayHavenHandler.Handle_IAPCancelledInStore(); };
            }
        }
    }


    private CurrencyShopItem _currentActiveItem;

    private ICInAppPurchase.TRANSACTION_STATE DEBUG_transactionStatus;

    /// <summary>
    /// Escape closes the dialog except during the tutorial or while IAPPurchaseFailedShown is set.
    /// CloseDialog leaves IAPPopUpShown untouched, so it is cleared here first.
    /// </summary>
    private void UpdateInput()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !_app.coreCtx.isTutorial && !_app.IAPPurchaseFailedShown)
        {
			_app.IAPPopUpShown = false;
            CloseDialog();
        }

    }
	
	/// <summary>
	/// Credits a fixed amount for each known product id: soft currency for the soft stacks and hard
	/// currency for the hard packs. Any other id changes nothing. Unlike RetrivePurchasedProducts,
	/// it shows no dialog and logs nothing.
	/// </summary>
	public void BuyComplete(string id)
	{
		Debug.Log ("BuyComplete id  = " + id);
		switch(id)
		{
		case "com.zenmetor.epicheroes.medium_soft_stack" : 
			_app.coreCtx.player.soft += 850;
			break;
		case "com.zenmetor.epicheroes.large_soft_stack" : 
			_app.coreCtx.player.soft += 1700;
			break;
		case "com.zenmetor.epicheroes.xl_soft_stack" : 
			_app.coreCtx.player.soft += 3500;
			break;
		case "com.zenmetor.epicheroes.huge_soft_stack" : 
			_app.coreCtx.player.soft += 4500;
			break;
		case "com.zenmetor.epicheroes.medium_hard_pack" : 
			_app.coreCtx.player.hard += 18;
			break;
		case "com.zenmetor.epicheroes.large_hard_pack" : 
			_app.coreCtx.player.hard += 35;
			break;
		case "com.zenmetor.epicheroes.xl_hard_pack" : 
			_app.coreCtx.player.hard += 60;
			break;
		case "com.zenmetor.epicheroes.huge_hard_pack" : 
			_app.coreCtx.player.hard += 90;
			break;
		}
	}
	
	/// <summary>
	/// Shows the generic delivery-failed notice through the static instance's app.
	/// </summary>
	public void BuyFailed(string str) {
        StandardDialog dlg = StandardDialog.ShowOkDialog(instance._app, fsStrings.GetString("Delivery failed"), fsStrings.GetString("Gems delivered failed for some reason") );
	}
}
