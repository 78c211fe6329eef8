using System;
using System.Collections.Generic;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// The game's store over the in-app purchase plugin: the products the store lists, the state of the
/// last transaction, and the receipts of paid purchases waiting to be delivered. A receipt leaves the
/// retrieval queue when the game confirms it, after delivery. The dialog given to InitStore receives
/// the receipt events.
/// </summary>
public class ICInAppPurchase
{
    public enum TRANSACTION_STATE
    {
        NONE,
        ACTIVE,
        SUCCESS,
        FAILED,
        CANCELLED
    }

    private static ICInAppPurchase _instance;

    public static ICInAppPurchase GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ICInAppPurchase();
        }
        return _instance;
    }

    public event EventHandler<ReceiptReceivedEventArgs> PurchasePending;
    public event EventHandler<ReceiptReceivedEventArgs> PurchaseConfirmed;
    public event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
    public event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;

    /// <summary>
    /// Null until the store has listed its products.
    /// </summary>
    private CInAppPurchaseProduct[] _products;
    private TRANSACTION_STATE _state = TRANSACTION_STATE.NONE;
    private List<Receipt> _retrievalQueue = new List<Receipt>();
    private IAPDIalog _dialog;

    private ICInAppPurchase()
    {
        AInAppPurchase.StoreItemsReceived += Handle_StoreItemsReceived;
        AInAppPurchase.PurchaseSucceeded += Handle_PurchaseSucceeded;
        AInAppPurchase.PurchaseCancelled += Handle_PurchaseCancelled;
        AInAppPurchase.PurchaseFailed += Handle_PurchaseFailed;
        AInAppPurchase.PurchaseConsumed += Handle_PurchaseConsumed;
    }

    /// <summary>
    /// The dialog's handlers replace those of the dialog before it.
    /// </summary>
    public void InitStore(IAPDIalog dialog)
    {
        // A reference test, so the handlers of a destroyed dialog are removed too.
        if ((object)_dialog != null)
        {
            PurchasePending -= _dialog.HandlePurchasePending;
            PurchaseConfirmed -= _dialog.HandlePurchaseConfirmed;
            PurchaseFailed -= _dialog.HandlePurchaseFailed;
            PurchaseCancelled -= _dialog.HandlePurchaseCancelled;
        }
        _dialog = dialog;
        PurchasePending += dialog.HandlePurchasePending;
        PurchaseConfirmed += dialog.HandlePurchaseConfirmed;
        PurchaseFailed += dialog.HandlePurchaseFailed;
        PurchaseCancelled += dialog.HandlePurchaseCancelled;
    }

    public bool IsAvailable()
    {
        return AInAppPurchase.IsInitialized;
    }

    public CInAppPurchaseProduct[] GetAvailableProducts()
    {
        return _products;
    }

    /// <summary>
    /// ACTIVE while the store has not answered a purchase, then the answer to the last one.
    /// </summary>
    public TRANSACTION_STATE GetPurchaseTransactionStatus()
    {
        return AInAppPurchase.IsPurchaseInProgress ? TRANSACTION_STATE.ACTIVE : _state;
    }

    public int GetRetrievalQueueCount()
    {
        return _retrievalQueue.Count;
    }

    /// <summary>
    /// Finishes the purchase of a delivered receipt with the store.
    /// </summary>
    public void ConfirmReceipt(Receipt receipt)
    {
        if (receipt.item != null && _retrievalQueue.Contains(receipt))
        {
            AInAppPurchase.Consume(receipt.item);
        }
    }

    /// <summary>
    /// Nothing is raised while no dialog is there to take it; paid receipts wait in the queue.
    /// </summary>
    private void Raise(EventHandler<ReceiptReceivedEventArgs> handler, Receipt receipt)
    {
        if (_dialog != null && handler != null)
        {
            handler(this, new ReceiptReceivedEventArgs(receipt, receipt.isQueried));
        }
    }

    private void Handle_StoreItemsReceived(IList<string> skus)
    {
        List<CInAppPurchaseProduct> products = new List<CInAppPurchaseProduct>();
        foreach (string sku in skus)
        {
            products.Add(new CInAppPurchaseProduct(sku));
        }
        _products = products.ToArray();
    }

    private void Handle_PurchaseSucceeded(PurchasedItem item, bool queried)
    {
        // A purchase found again by a later query keeps its one receipt, which is offered again for
        // delivery.
        Receipt waiting = _retrievalQueue.Find(r => r.item.orderId == item.orderId);
        if (waiting != null)
        {
            Raise(PurchasePending, waiting);
            return;
        }
        if (!queried)
        {
            _state = TRANSACTION_STATE.SUCCESS;
        }
        Receipt receipt = new Receipt(this, item.sku, item, queried);
        _retrievalQueue.Add(receipt);
        Raise(PurchasePending, receipt);
    }

    private void Handle_PurchaseCancelled(string sku)
    {
        _state = TRANSACTION_STATE.CANCELLED;
        Raise(PurchaseCancelled, new Receipt(this, sku, null, false));
    }

    private void Handle_PurchaseFailed(string sku)
    {
        _state = TRANSACTION_STATE.FAILED;
        Raise(PurchaseFailed, new Receipt(this, sku, null, false));
    }

    private void Handle_PurchaseConsumed(PurchasedItem item)
    {
        Receipt receipt = _retrievalQueue.Find(r => r.item.orderId == item.orderId);
        if (receipt != null)
        {
            _retrievalQueue.Remove(receipt);
            Raise(PurchaseConfirmed, receipt);
        }
    }
}
