using UnityEngine;

/// <summary>
/// The selection marker under the selected actor; its size follows the actor's selection size.
/// </summary>
public class CombatSelectionItem : MonoBehaviour
{
    private Vector3 _baseScale = Vector3.one;
    private bool _baseScaleTaken;

    /// <summary>
    /// Scales the marker from its prefab scale; a size of 2 makes it twice as large.
    /// </summary>
    public void SetScale(float size)
    {
        // The prefab scale is taken once, so markers reused from the cache do not grow on each
        // selection.
        if (!_baseScaleTaken)
        {
            _baseScale = transform.localScale;
            _baseScaleTaken = true;
        }
        transform.localScale = _baseScale * size;
    }
}
