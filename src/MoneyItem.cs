/*
 * Sets a money widget's count text and spawns money or gems widgets from the "MoneyItem" and
 * "GemsItem" UI prefabs.
 */
using UnityEngine;

public class MoneyItem : MonoBehaviour
{
	public SpriteText quantityText;
	
	public void SetQuantity(int quantity)
	{
		quantityText.Text = quantity.ToString();
	}
	
	//////////////////////////////////////////////////
	// Static methods
	//////////////////////////////////////////////////
	
	public static GameObject CreateSC()
	{
		return AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "MoneyItem");
	}
	
	public static GameObject CreateHC()
	{
		return AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "GemsItem");
	}
}
