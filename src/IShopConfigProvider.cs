    /// <summary>
    /// Provides the shop configuration.
    /// </summary>
    public interface IShopConfigProvider
    {
	    ShopConfig shopConfig
	    {
		    // Getter only, so consumers cannot replace the configuration through this interface.
		    get;
	    }
    }
