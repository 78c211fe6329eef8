/*
 * Declares the PlayHaven enums and the callback delegate types that report content display,
 * dismissal, requests, errors, badges, rewards and purchases, most of them keyed by an integer
 * request id.
 */
namespace  PlayHaven
{
    /// <summary>
    /// Unknown is the first member, so a default DismissType is Unknown.
    /// </summary>
    public enum DismissType {
        Unknown,
        PHPublisherContentUnitTriggeredDismiss,
        PHPublisherNativeCloseButtonTriggeredDismiss,
        PHPublisherApplicationBackgroundTriggeredDismiss,
        PHPublisherNoContentTriggeredDismiss
    }
    public delegate void WillDisplayContentHandler(int requestId);
    public delegate void DidDisplayContentHandler(int requestId);
    public delegate void DismissHandler(int requestId, DismissType dismissType);
    
    public enum PurchaseResolution {
        Buy,
        Cancel,
        Error
    }
    /// <summary>
    /// Takes no request id, unlike the other handlers here.
    /// </summary>
    public delegate void SimpleDismissHandler(); // Matches signature for Purchase and Reward
    
    public delegate void RequestCompletedHandler(int requestId);
    public delegate void ErrorHandler(int requestId, Error error);
    
    public delegate void BadgeUpdateHandler(int requestId, string badge);
    
    public delegate void SuccessHandler(int requestId);
    
    public delegate void RewardTriggerHandler(int requestId, Reward reward);

    public delegate void PurchasePresentedTriggerHandler(int requestId, Purchase purchase);
}
