/// <summary>
/// A product the store lists.
/// </summary>
public class CInAppPurchaseProduct
{
    private string _productIdentifier;

    public CInAppPurchaseProduct(string productIdentifier)
    {
        _productIdentifier = productIdentifier;
    }

    public string GetProductIdentifier()
    {
        return _productIdentifier;
    }
}
