/*
 * Thin helpers that load assets by name through AssetBundles.Load, appending the file extension
 * for each asset kind and casting the result; the casts with as yield null when the loaded object
 * is of another type.
 */
using System;
using System.IO;
using Zenmetor.AssetBundles;
using Zenmetor.UnityBuildSystem;
using UnityEngine;

public static class AssetBundlesUtils
{
	public static GameObject LoadAndInstantiate(string resourceName)
	{
		return GameObject.Instantiate(Load(resourceName)) as GameObject;
	}
	
	public static UnityEngine.Object Load(string resourceName)
	{
		return AssetBundles.Load(resourceName);
	}
	
	public static GameObject LoadAndInstantiatePrefab(string resourceName)
	{
		return LoadAndInstantiate(resourceName + ".prefab");
	}
	
	public static GameObject LoadPrefab(string resourceName)
	{
		return Load(resourceName + ".prefab") as GameObject;
	}
	
	public static TextAsset LoadTextAsset(string resourceName)
	{
		return Load(resourceName + ".txt") as TextAsset;
	}
	
	public static TextAsset LoadXmlTextAsset(string resourceName)
	{
		return Load(resourceName + ".xml") as TextAsset;
	}

	public static byte[] LoadXmlTextBytes(string resourcePath, string resourceName)
	{
		try
		{
			// Prefers a cached copy in the temporary cache path named after the resource and the
			// build tag; any exception falls back to the bundled asset.
			return StorageManager.ReadFromLocation(Path.Combine(StorageManager.TemporaryCachePath, resourceName + "_" + BuildInfo.buildTag + ".xml"));
		}
		catch
		{
			// resourcePath is joined by plain concatenation, so it must carry its own trailing
			// separator.
			return (Load(resourcePath + resourceName + ".xml") as TextAsset).bytes;
		}
	}

	public static Material LoadMaterial(string resourceName)
	{
		return Load(resourceName + ".mat") as Material;
	}
	
	public static Texture LoadTexture(string resourceName)
	{
		return Load(resourceName + ".png") as Texture;
	}
	
	public static Texture2D CheckLoadAndInstantiateTexture(string resourceName)
	{
		UnityEngine.Object obj = AssetBundles.Load(resourceName + ".png");
		if (obj != null)
		{
			return obj as Texture2D;
		}
		else
		{
			return null;
		}
	}
	
	public static GameObject CheckLoadAndInstantiatePrefab(string resourceName)
	{
		// Unlike LoadAndInstantiatePrefab, a missing asset returns null here without reaching
		// Instantiate.
		UnityEngine.Object obj = Load(resourceName + ".prefab");
		if (obj != null)
		{
			return GameObject.Instantiate(obj) as GameObject;
		}
		else
		{
			return null;
		}
	}
}
