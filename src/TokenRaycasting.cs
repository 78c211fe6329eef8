using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the token whose collider a screen ray hits first.
/// </summary>
public static class TokenRaycasting
{
    public struct RaycastResult
    {
        public bool hasHit;

        /// <summary>
        /// The nearest token hit, or null.
        /// </summary>
        public Token token;

        /// <summary>
        /// World point where the ray met the token's collider.
        /// </summary>
        public Vector3 tokenPt;
    }

    /// <summary>
    /// Only tokens in the scene, visible and interactive, with a collider, are tested; the nearest
    /// hit along the ray wins.
    /// </summary>
    public static RaycastResult RaycastTokenByScreenPoint(IList<Token> tokens, Ray ray)
    {
        RaycastResult result = new RaycastResult();
        float nearest = float.MaxValue;

        foreach (Token token in tokens)
        {
            if (!token.InScene() || !token.visible || !token.interactive)
                continue;

            Collider collider = token.GetCollider();
            if (collider == null || !collider.enabled)
                continue;

            RaycastHit hit;
            if (collider.Raycast(ray, out hit, float.MaxValue) && hit.distance < nearest)
            {
                nearest = hit.distance;
                result.hasHit = true;
                result.token = token;
                result.tokenPt = hit.point;
            }
        }

        return result;
    }
}
