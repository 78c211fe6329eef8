using System;
using UnityEngine;

/// <summary>
/// Returns the asset's unique path given the asset reference, used for saving inspector C# work files.
/// </summary>
public delegate string GetAssetPathDelegate(UnityEngine.Object asset);
