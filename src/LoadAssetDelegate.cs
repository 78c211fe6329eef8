using System;
using UnityEngine;

/// <summary>
/// Delegate Load from Asset maps
/// </summary>
/// <param name="path">asset path resolved relative to AssetMap</param>
/// <param name="type">expected type</param>
/// <returns>corresponding asset</returns>
public delegate	UnityEngine.Object LoadAssetDelegate(string path, System.Type type);
