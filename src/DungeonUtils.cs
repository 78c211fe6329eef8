/*
 * Loads dungeon effect prefabs and sound clips by path, and measures point-to-line distances.
 */
using UnityEngine;

public static class DungeonUtils
{
	public static GameObject LoadFXPrefab(VFXRef vfxRef)
	{
		if (vfxRef != null)
		{
			return AssetBundlesUtils.LoadPrefab(App.dungeonPath + vfxRef.prefabNameHF);
		}
		return null;
	}

	public static GameObject LoadFXPrefab(string FXID)
	{
		// An empty id skips the lookup, so null is returned.
		return LoadFXPrefab((0 < FXID.Length) ? Reference.Find<VFXRef>(FXID) : null);
	}

	public static AudioClip LoadAudioClip(string clipName)
	{
		return AssetBundlesUtils.Load(App.sfxPath + clipName) as AudioClip;
	}

	public static float LinePointDist(Vector3 A, Vector3 B, Vector3 C)
	{
		// |(B−A)×(C−A)| divided by |B−A|. For example, A=(0,0,0), B=(2,0,0) and C=(0,3,0) give
		// 6/2=3.
		return Vector3.Cross(B - A, C - A).magnitude / Mathf.Sqrt(Vector3.Dot(B - A, B - A));
	}

	public static float LinePointDist2D(Vector2 A, Vector2 B, Vector2 C)
	{
		return (new Segment2(A, B).GetLine().ProjectPoint(C) - C).magnitude;
	}
}
