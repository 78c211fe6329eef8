/*
 * Carries one featured app's amount, display cap, cost, store id, name, description and URLs.
 */
using UnityEngine;


public struct TapjoyFeaturedAppInfo
{
	public int amount;
	public int maxTimesToDisplayThisApp;
	public string cost;
	public string storeId;
	public string name;
	public string description;
	public string iconURL;
	public string redirectURL;
	public string fullScreenAdURL;
}
