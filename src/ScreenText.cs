/*
 * Declares an empty UIFloating subclass that adds no members of its own.
 */
using UnityEngine;

public class ScreenText : UIFloating
{
}
