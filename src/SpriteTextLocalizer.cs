/*
 * In Awake, replaces the attached SpriteText's authored text, used as the key, with its localized
 * string.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class SpriteTextLocalizer : MonoBehaviour
{
	void Awake()
	{
		SpriteText sp = this.GetComponent<SpriteText>();
		string str = sp.Text;
		
		sp.Text = Zenmetor.Localization.Strings.GetString(str);
	}
}
