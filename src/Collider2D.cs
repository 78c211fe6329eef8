/*
 * Unity component that projects its transform onto the XZ plane and derives a scaled radius.
 */
using UnityEngine;

public class Collider2D : MonoBehaviour
{
    public float Lift;
    public bool Visible = true;
    public float Size = 1f;
    private float Accuracy = 20f;

    internal Vector2 Get2DPosition()
    {
        return new Vector2(this.transform.position.x, this.transform.position.z);
    }

    // Returns the scaled radius
    internal float GetRadius()
    {
        // Example: localScale.x 2 and Size 1 give radius 1, so Size acts as a diameter.
        return transform.localScale.x*Size/2;
    }
}
