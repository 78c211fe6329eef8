/*
 * Picks a Unity quality level from the Android device tier, then derives feature flags and UI
 * scale from the name of the level that is active afterwards. Init must run SetupQualitySettings
 * before SetupGame, because SetupGame reads the level that was just set. The static helpers test
 * the tier directly and do not depend on the chosen level.
 */
using UnityEngine;
using System;
public class QualitySetter
{
	public bool ShadowsEnabled {get;private set;}
	public bool UIInteractiveShadersEnabled {get;private set;}
	public bool HiFiVFX {get;private set;}
	public int BlurPass {get;private set;}
	public bool FastPathfinding {get;private set;}
	public bool ShowRateMe {get;private set;}
	public float CombatUIScale {get;private set;}
	
	public void Init()
	{
		SetupQualitySettings();
		SetupGame();
	}
	
	private void SetupQualitySettings()
	{
		SetupQualitySettingsAndroid();
	}
	
	/// <summary>
	/// Looks up the active level's name and compares it to each given name with exact,
	/// case-sensitive string equality.
	/// </summary>
	private bool ContainsQuality(params string[] list)
	{
		string curQualitySetName = QualitySettings.names[QualitySettings.GetQualityLevel()];
		foreach(string qualityName in list)
		{
			if(qualityName == curQualitySetName)
			{
				return true;
			}
		}
		return false;
	}
	
	private bool OffForQualities(params string[] list)
	{
		return ! ContainsQuality (list);
	}
	
	private bool OnForQualities(params string[] list)
	{
		return ContainsQuality (list);
	}
	
	private void SetupGame()
	{
		// Each flag is on unless the active level is listed. For example, on "AndroidMedium"
		// shadows are on, while on "AndroidLow" they are off.
		ShadowsEnabled = OffForQualities (new string[] {"AndroidLow", "iPod4"});
		UIInteractiveShadersEnabled = OffForQualities (new string[] {"AndroidLow", "iPod4", "iPhone4"});
		HiFiVFX = OffForQualities (new string[] {"AndroidLow", "iPod4", "iPhone4"});
		FastPathfinding = OffForQualities (new string[] {"AndroidLow", "iPod4", "iPhone4"});
		ShowRateMe = OffForQualities (new string[] {"iPod4" , "iPhone4"});
		
		BlurPass = 0;
		// Only the three Android levels and "PC&Mac" assign CombatUIScale. The two lower Android
		// levels also cap Shader.globalMaximumLOD at 200.
		switch(QualitySettings.names[QualitySettings.GetQualityLevel()])
		{
			case "AndroidLow":
			case "AndroidMedium":
				CombatUIScale = 0.85f;
				Shader.globalMaximumLOD = 200;
				break;
			case "AndroidHigh":
				CombatUIScale = 0.85f;
				break;
			case "PC&Mac":
				CombatUIScale = 1f;
				break;
			default:
				break;
		}
	}
	
	private void SetupQualitySettingsAndroid()
	{
		// Unknown and Tier_0 map to the low level, Tier_1 and Tier_2 map to medium, and any other
		// tier maps to high.
		if(AndroidQualitySettings.Quality == AndroidQuality.Unknown || 
		   AndroidQualitySettings.Quality == AndroidQuality.Tier_0)
		{			
			SetQualitySettingByName("AndroidLow");
		}
		else if(AndroidQualitySettings.Quality == AndroidQuality.Tier_1 || 
		   		AndroidQualitySettings.Quality == AndroidQuality.Tier_2)
		{
			SetQualitySettingByName("AndroidMedium");
		}
		else
		{
			SetQualitySettingByName("AndroidHigh");
		}
	}
	
	/// <summary>
	/// Linear search by name; when nothing matches, the loop leaves the index at names.Length.
	/// </summary>
	private void SetQualitySettingByName(string qualitySettingName)
	{
		int qualitySettingPosition;
		for (qualitySettingPosition = 0; qualitySettingPosition < QualitySettings.names.Length; qualitySettingPosition++) 
		{
			if(QualitySettings.names[qualitySettingPosition].Equals(qualitySettingName))
			{
				break;
			}
		}
		
		// An unknown name falls back to level 0 instead of passing an out-of-range index. The true
		// argument lets Unity apply expensive changes such as anti-aliasing.
		if(qualitySettingPosition >= QualitySettings.names.Length)
		{
			qualitySettingPosition = 0;
		}
		
		QualitySettings.SetQualityLevel (qualitySettingPosition, true);
	}
	
	/// <summary>
	/// Uses the same Unknown/Tier_0 test as the low quality choice, read directly from the tier.
	/// </summary>
	public static bool LowAssetBundles()
	{
		return AndroidQualitySettings.Quality == AndroidQuality.Unknown || 
			AndroidQualitySettings.Quality == AndroidQuality.Tier_0;
	}
	
	public static bool TapjoyVideoEnabled()
	{
		return false;
	}
}
