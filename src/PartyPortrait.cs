/*
 * Puts the portrait prefab for a hero reference id under this object at its origin, scaled to 80%,
 * and falls back to the "None" portrait when Reference.Find returns null.
 */
using UnityEngine;

public class PartyPortrait : MonoBehaviour
{
    public int slot = 0;

    public void Init(string refID)
    {
        string texture = "None";

		ClassHeroRef heroRef = Reference.Find<ClassHeroRef>(refID);

		if (heroRef != null)
		{
        	texture = heroRef.texturePortrait;
		}
		
        GameObject go = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "HeroesPortraits/HeroPortrait" + texture);

        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
    }
}
