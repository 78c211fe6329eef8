/*
 * Builds and shows the generic StandardDialog prefab and offers static helpers for common cases.
 * ShowDialog localizes the title and text and creates one CustomButton per DialogButtonData. It
 * lays the buttons out through the aligner, registers them with the dialog, then calls Initialize
 * with the same data. The OK, OK/Cancel, sell and leave/stay helpers each build a button list and
 * pass it through ShowDialog. CanBuyDialog instead charges the player's currency, or opens the
 * purchase dialog when funds fall short.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StandardDialog : AbstractClosableButtonsDialog
{
	public UISpritesAlligner buttonsAlligner;
	public SpriteText titleText;
	public SpriteText mainText;
	
	protected override string GetPrefabName()
	{
		return "StandardDialog";
	}
	
	public static StandardDialog ShowDialog(
		App app,
		List<DialogButtonData> buttonsData,
		string title,
		string text,
		bool showCloseButton)
	{
		StandardDialog dialog = (StandardDialog)AbstractDialog.ShowDialog(app, "StandardDialog");
		
		// The close button is toggled by its layer: the UI layer when requested, the default layer
		// 0 otherwise.
		if (showCloseButton)
		{
			dialog.closeButton.gameObject.layer = UIContext.UI_LAYER_ID;
		}
		else
		{
			dialog.closeButton.gameObject.layer = 0;
		}

		dialog.titleText.Text = Zenmetor.Localization.Strings.GetString(title);
		dialog.mainText.Text = Zenmetor.Localization.Strings.GetString(text);
		
		// Each button goes both to the aligner and to the dialog's buttons list, in buttonsData
		// order, before Initialize receives the same list.
		foreach (var buttonData in buttonsData)
		{
			CustomButton button = CustomButton.CreateButton(buttonData.buttonSize, buttonData.buttonColour, buttonData.buttonTitle, buttonData.buttonID);
			
			DialogButton dialogButton = button.AddDialogButton();
			
			dialog.buttonsAlligner.AddSprite(button.uiButton);
			
			dialog.buttons.Add(dialogButton);
		}
		
		dialog.Initialize(buttonsData);
		
		return dialog;
	}
	
	public static StandardDialog ShowServerTimeNotAvailableDialog(App app)
	{
		return ShowOkDialog(app, Zenmetor.Localization.Strings.GetString("IDS_NO_SERVER_TIME_AVAILABLE_TITLE"), Zenmetor.Localization.Strings.GetString("IDS_NO_SERVER_TIME_AVAILABLE_TEXT"));
	}
	
	/// OK
	public static StandardDialog ShowOkDialog(
		App app,
		string title,
		string text)
	{
		List<DialogButtonData> dialogButtonsData = new List<DialogButtonData>();
		dialogButtonsData.Add(new DialogButtonData("ok", Zenmetor.Localization.Strings.GetString("Ok"), CustomButton.Colour.GREEN, CustomButton.Size.large));
		
		StandardDialog standardDialog = StandardDialog.ShowDialog(app, dialogButtonsData, title, text, false);
		
		return standardDialog;
	}
	/// <summary>
	/// Only owned items open a dialog; for any other item the call does nothing.
	/// </summary>
	public static void SellAttemptDialog(CoreContext _coreCtx, MetaItem metaItem, Action postSellHandler)
	{
		if (metaItem.state.Has(MetaItem.State.OWNED))
		{
			var itemToSell = metaItem.item;
			Debug.Log("ItemPrice = " + metaItem.itemRef.price);
			float sellPrice = 0;
			// Hard-currency prices are first converted by hardToSoftMultiplyer. The result is then
			// scaled by softSellPriceMultiplyer and rounded up. Example: soft price 15 with a sell
			// multiplier of 0.5 gives 7.5, which becomes 8.
			if (metaItem.itemRef.currency == "hard")
			{
				sellPrice = metaItem.itemRef.price * _coreCtx.app.conf.shopConfig.hardToSoftMultiplyer;
			}
			else 
			{
				sellPrice = metaItem.itemRef.price;
			}
			sellPrice = Mathf.Ceil(sellPrice * _coreCtx.app.conf.shopConfig.softSellPriceMultiplyer);
			ShowDialog(
				_coreCtx.app, 
				new List<DialogButtonData>()
				{
					new DialogButtonData(
						"BtnSell", 
						Zenmetor.Localization.Strings.GetString("Sell"), 
						()=>{
							// On Sell, the player is credited in soft coins, the sale is logged
							// and the item is cleared from metaItem. The entity captured earlier
							// as itemToSell is removed, then postSellHandler runs if one was
							// given.
							_coreCtx.player.soft += (int)sellPrice;
							GameAnalytics.LogFlurry_ITEM_SOLD(metaItem.item.refId, metaItem.item.ownerId, (int)sellPrice);
							metaItem.item = null;
							
							_coreCtx.entities.Remove(itemToSell);
							
							if (postSellHandler != null)
							{
								postSellHandler();
							}
						}),
					new DialogButtonData(
						"BtnCancel", 
						Zenmetor.Localization.Strings.GetString("Cancel"), 
						()=>{})
				}, 
				Zenmetor.Localization.Strings.GetString("Sell This Item?"), 
				string.Format(Zenmetor.Localization.Strings.GetString("Would you like to sell {0}{1}[#] for RGBA(1,1,0,1){2}[#] Coins?"), itemToSell.GetEZColorCode(_coreCtx.app), new ItemProperties(itemToSell, _coreCtx).GetFullItemNameLocalized(false),sellPrice), 
				true);
		}
	}
	/// <summary>
	/// Both handlers run through LangUtils.InvokeEvent, and this dialog shows its close button.
	/// </summary>
	public static void OkCancelDialog(
		App app,
		string caption,
		string message,
		Action okHandler,
		Action cancelHandler)
	{
		ShowDialog(	app,
		new List<DialogButtonData>()
		{
		new DialogButtonData("BtnOk", Zenmetor.Localization.Strings.GetString("Ok"),
		             () => {
						LangUtils.InvokeEvent(okHandler);
		}),
		new DialogButtonData("BtnCancel",Zenmetor.Localization.Strings.GetString("Cancel"), () => {
						LangUtils.InvokeEvent(cancelHandler);})
		},
		caption,
		message,
		true);
	}
	/// <summary>
	/// Returns true and deducts the price when the balance covers it. Otherwise the balance stays
	/// unchanged, IAPDIalog opens for that currency with the price, and the result is false.
	/// Example: 50 soft and price 80 gives false; price 30 leaves 20 and returns true. A price
	/// equal to the balance is affordable.
	/// </summary>
	public static bool CanBuyDialog(App app, bool hard, int price, string purchase_info)
	{
		var player = app.coreCtx.player;
		var dialogShown = false;
		
		if (hard && (price > player.hard))
			dialogShown = true;
		else if (!hard && (price > player.soft))
			dialogShown = true;
		
		if (hard && !dialogShown)
		{
			player.hard -= price;
		}
		else if (!hard && !dialogShown)
		{
			player.soft -= price;
		}
		
		if (dialogShown)
		{
			if (hard)
			{
				IAPDIalog.Show(true, price);
			}
			else
			{
				IAPDIalog.Show(false, price);
			}
		}
		
		return !dialogShown;
	}
	
	public static StandardDialog ShowStayLeaveDialog(App app)
	{
		// The flag on app is set before the dialog appears, and the close button is hidden, so the
		// player picks either Leave Now or Stay.
		app.stayOrLeaveDialogShown = true;

		var buttonsData = new List<DialogButtonData>();
		buttonsData.Add(new DialogButtonData("leave", Zenmetor.Localization.Strings.GetString("Leave Now"), CustomButton.Colour.SEA, CustomButton.Size.wide));
		buttonsData.Add(new DialogButtonData("stay", Zenmetor.Localization.Strings.GetString("Stay"), CustomButton.Colour.GREEN, CustomButton.Size.wide));

		var dlg = ShowDialog(app, buttonsData, 
			Zenmetor.Localization.Strings.GetString("Are you sure?"),
			Zenmetor.Localization.Strings.GetString("If you leave now, you will lose all of the items and coins you've collected!"),
			false);

		return dlg;
	}
}
