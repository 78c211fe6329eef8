/*
 * Starts a purchase for a currency shop item and watches its transaction until it leaves the
 * active state. StartVGPPurchase goes ahead only for an item available for purchase while no
 * transaction is active, then starts the Processor coroutine by name so StopVGPProcessor can stop
 * it. Initialize must supply the App first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

public class VGPProcessor : MonoBehaviour
{
    App _app;
    public void Initialize(App app)
    {
        _app = app;
    }

    public bool StartVGPPurchase(string productId)
    {
        CurrencyShopItem item = IAPDIalog.GetIAPShopItemByProductId(_app.uiCtx.shopConfig, productId);
        if(item != null && item.state == IAPShopConfigItem.State.AvailableForPurchase && ICInAppPurchase.GetInstance().GetPurchaseTransactionStatus() != ICInAppPurchase.TRANSACTION_STATE.ACTIVE)
        {
            item.Buy();
            StartCoroutine("Processor", item);
            PlayHavenHandler.SetSuspendBecauseIAP();
            return true;
        }
        return false;
    }

    public void StopVGPProcessor()
    {
        StopCoroutine("Processor");
    }

    IEnumerator Processor(CurrencyShopItem item)
    {
        while(true)
        {
            // Polls once per frame. Once the transaction is no longer active, it logs and shows a
            // dialog for failure or cancellation, sends tracking for every outcome, and ends.
            ICInAppPurchase.TRANSACTION_STATE status = ICInAppPurchase.GetInstance().GetPurchaseTransactionStatus();
            if(status != ICInAppPurchase.TRANSACTION_STATE.ACTIVE)
            {
                if(status == ICInAppPurchase.TRANSACTION_STATE.FAILED)
                    GameAnalytics.LogFlurry_IAP_FAILED(item);
                else if(status == ICInAppPurchase.TRANSACTION_STATE.CANCELLED)
                    GameAnalytics.LogFlurry_IAP_CANCELED(item);

                if(status == ICInAppPurchase.TRANSACTION_STATE.FAILED || status == ICInAppPurchase.TRANSACTION_STATE.CANCELLED)
                    StandardDialog.ShowOkDialog(_app, Strings.GetString("Delivery failed"), Strings.GetString("Gems delivered failed for some reason"));

                PlayHavenHandler.Handle_SendVGPTracking(status);
                PlayHavenHandler.Handle_SendIAPTracking(item.productId, status);
                yield break;
            }
            
            yield return null;
        }
    }
}
