/*
 * A component with empty Start and Update methods, so it has no behaviour.
 */
using UnityEngine;

public class SellItemDialog : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
