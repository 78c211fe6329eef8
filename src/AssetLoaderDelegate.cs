using System;
using UnityEngine;

/// <summary>
/// Loads an asset of the given type from the given path.
/// </summary>
public delegate UnityEngine.Object AssetLoaderDelegate(string path, Type type);
